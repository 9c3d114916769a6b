// Stand-in for the vendor's common library: what an application tells about itself.
namespace AlbeLix.Models
{
    public class AppInformation
    {
        public string AppName { get; set; }
        public string CompanyName { get; set; }
        public string Version { get; set; }
        public string Year { get; set; }
        public string BuildNumber { get; set; }
        /// <summary>The name shown to the user.</summary>
        public string Title { get; set; }
        /// <summary>The launcher's id of the application.</summary>
        public string AppId { get; set; }
        public bool DebugMode { get; set; }
    }
}
