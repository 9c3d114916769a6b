// Stand-in for the vendor's language system. A language file is plain JSON named after its
// language, "<folder>/English.json", holding { "group": { "key": "text" } }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LordaNia
{
    /// <summary>
    /// Reads the files of one language from every folder registered with it and translates from them.
    /// </summary>
    public class LanguageHelper
    {
        public const string DefaultLanguage = "English";

        private readonly object _sync = new object();
        private readonly Dictionary<Assembly, string> _folders = new Dictionary<Assembly, string>();
        private Dictionary<string, Dictionary<string, string>> _translations = new Dictionary<string, Dictionary<string, string>>();

        public static LanguageHelper Instance { get; } = new LanguageHelper();

        /// <summary>
        /// The loaded language, with the first of its files.
        /// </summary>
        public Language SelectedLanguage { get; private set; } = new Language { LanguageName = DefaultLanguage };

        /// <summary>
        /// Registers the program's own folder, Assets/Languages beside it, and loads the language.
        /// </summary>
        public Task Init(string language)
        {
            AddDynamicAssembly(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Languages"));
            return SetLanguage(language);
        }

        /// <summary>
        /// Registers the language folder of an assembly; it is read from the next SetLanguage on.
        /// </summary>
        public void AddDynamicAssembly(Assembly assembly, string folder)
        {
            lock (_sync)
                _folders[assembly] = folder;
        }

        /// <summary>
        /// Loads the language (English when none is given) from every registered folder.
        /// </summary>
        public Task SetLanguage(string language)
        {
            return Task.Run(() => Load(string.IsNullOrEmpty(language) ? DefaultLanguage : language));
        }

        /// <summary>
        /// The text of a key of a group in the loaded language, or null when there is none.
        /// </summary>
        public string GetTranslation(string group, string key)
        {
            lock (_sync)
                return _translations.TryGetValue(group, out var texts) && texts.TryGetValue(key, out var text) ? text : null;
        }

        private void Load(string language)
        {
            var translations = new Dictionary<string, Dictionary<string, string>>();
            var selected = new Language { LanguageName = language };
            string[] folders;
            lock (_sync)
                folders = new List<string>(_folders.Values).ToArray();
            foreach (var folder in folders)
            {
                var file = Path.Combine(folder, language + ".json");
                if (!File.Exists(file))
                    continue;
                selected.FilePath = selected.FilePath ?? file;
                var groups = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
                foreach (var group in groups)
                {
                    if (!translations.TryGetValue(group.Key, out var texts))
                        translations[group.Key] = texts = new Dictionary<string, string>();
                    foreach (var text in group.Value)
                        texts[text.Key] = text.Value;
                }
            }
            lock (_sync)
            {
                _translations = translations;
                SelectedLanguage = selected;
            }
        }
    }
}
