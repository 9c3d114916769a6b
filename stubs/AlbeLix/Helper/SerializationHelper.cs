// Stand-in for the vendor's common library: JSON files.
using System.IO;
using Newtonsoft.Json;

namespace AlbeLix.Helper
{
    public static class SerializationHelper
    {
        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        public static void JsonSerializeToFile(object value, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
