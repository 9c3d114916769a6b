// Stand-in for the vendor's language system: one language and its file.
namespace LordaNia
{
    public class Language
    {
        /// <summary>The name of the language, which is also its file's name, e.g. "English".</summary>
        public string LanguageName { get; set; }

        public string FilePath { get; set; }
    }
}
