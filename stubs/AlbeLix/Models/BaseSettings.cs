// Stand-in for the vendor's common library: the settings every application stores as JSON.
using AlbeLix.Helper;

namespace AlbeLix.Models
{
    public class BaseSettings
    {
        /// <summary>The name of the user's language, e.g. "English".</summary>
        public string Language { get; set; }

        public bool IsAutomaticUpdateEnabled { get; set; }

        public void Save(string path)
        {
            SerializationHelper.JsonSerializeToFile(this, path);
        }
    }
}
