// Stand-in for the vendor's ransomware detection engine: a ransomware template, read from a
// *Definition.json file.
using System.Collections.Generic;

namespace Monitor.Model.DataTransferObjects
{
    public class GuardingTemplate
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>The extensions the ransomware gives the files it encrypts.</summary>
        public List<string> Extensions { get; set; } = new List<string>();
    }
}
