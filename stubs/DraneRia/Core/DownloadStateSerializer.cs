// Stand-in for the vendor's download manager: the XML state file of a download.
using System;
using System.IO;
using System.Xml.Linq;
using DraneRia.Data;

namespace DraneRia.Core
{
    public static class DownloadStateSerializer
    {
        public static void Serialize(IDownloadItem item, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var data = item.DownloadData;
            new XElement("Download",
                new XElement("Url", data.DownloadLocation),
                new XElement("Directory", data.FileDirectory),
                new XElement("FileName", data.FileName),
                new XElement("Overwrite", data.Overwrite),
                new XElement("State", item.State.State)).Save(path);
        }

        public static IDownloadItem Deserialize(string path)
        {
            var xml = XElement.Load(path);
            var data = new DownloadItemData(new Uri((string)xml.Element("Url")), (string)xml.Element("Directory"),
                (string)xml.Element("FileName"), (bool)xml.Element("Overwrite"));
            return new DownloadItem(data, (DownloadState)Enum.Parse(typeof(DownloadState), (string)xml.Element("State")));
        }
    }
}
