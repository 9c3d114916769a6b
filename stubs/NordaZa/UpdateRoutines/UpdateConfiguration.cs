// Stand-in for the vendor's launcher: the configuration it hands to an update plug-in.
namespace NordaZa.UpdateRoutines.Plugin.Base.Configuration
{
    public class UpdateConfiguration
    {
        /// <summary>The installed program's executable, which must not be running during the update.</summary>
        public string ExecutablePath { get; set; }
        public string ProgramFolder { get; set; }
        public string BackupFolder { get; set; }
        public string DownloadFolder { get; set; }
        /// <summary>The file name of the program's executable, looked for in the download.</summary>
        public string LaunchingExecutable { get; set; }
    }
}
