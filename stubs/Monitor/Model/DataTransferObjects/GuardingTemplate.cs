// Stand-in for the vendor's ransomware detection engine: a ransomware template, read from a
// *Definition.json file.
namespace Monitor.Model.DataTransferObjects
{
    public class GuardingTemplate
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
