// Stand-in for the vendor's WPF framework: stores a model as XML in the application's folder.
using System.IO;
using System.Xml.Serialization;
using AlbeLix.Helper;
using AlbeLix.Models;

namespace KKCore.Model
{
    public static class XmlModelStorer
    {
        /// <summary>Settings.xml in the application's local application data folder.</summary>
        public static string GetPath(AppInformation appInfo) =>
            Path.Combine(ApplicationHelper.GetApplicationLocalAppDataPath(appInfo), "Settings.xml");

        /// <summary>Replaces the model with the stored one, when one is stored.</summary>
        public static bool FetchModel(ref object model, AppInformation appInfo)
        {
            var path = GetPath(appInfo);
            if (!File.Exists(path))
                return false;
            using (var stream = File.OpenRead(path))
                model = new XmlSerializer(model.GetType()).Deserialize(stream);
            return true;
        }

        public static void StoreModel(ref object model, AppInformation appInfo)
        {
            var path = GetPath(appInfo);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                new XmlSerializer(model.GetType()).Serialize(stream, model);
        }
    }
}
