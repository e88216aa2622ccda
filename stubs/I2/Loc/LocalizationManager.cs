// Stand-in for I2 Localization's LocalizationManager (I2.Loc): only what src/ uses, plus LoadTerms for the host.
// Terms file (JSON, UTF-8): { "languages": ["English", "Russian"], "terms": { "Menu/Play": ["Play", "Играть"] } }
// Each term holds one translation per language, in the order of "languages"; null, "" or a missing entry is an
// untranslated term. Language names are matched ignoring case.
// Like I2, the chosen language is kept in PlayerPrefs ("I2 Language") and chosen again when the terms load.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        // Raised after the current language changes (and by LocalizeAll) so texts refresh.
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static LanguageSourceData Source = new LanguageSourceData();
        private static string Current = string.Empty;
        private const string SavedLanguageKey = "I2 Language";

        /// <summary>Stand-in API: replaces the loaded languages and terms with those of a terms file and takes the
        /// saved language, else the file's first language.</summary>
        public static void LoadTerms(string jsonPath)
        {
            var source = JsonConvert.DeserializeObject<LanguageSourceData>(File.ReadAllText(jsonPath))
                ?? new LanguageSourceData();
            source.Languages ??= new List<string>();
            source.Terms ??= new Dictionary<string, string[]>();
            Source = source;

            var saved = Source.FindLanguage(UnityEngine.PlayerPrefs.GetString(SavedLanguageKey, null));
            Current = saved ?? (Source.Languages.Count > 0 ? Source.Languages[0] : string.Empty);
            LocalizeAll();
        }

        public static string CurrentLanguage
        {
            get => Current;
            set
            {
                // Unknown languages are ignored, as is setting the current one again.
                var language = Source.FindLanguage(value);
                if (language == null || language == Current)
                {
                    return;
                }
                Current = language;
                UnityEngine.PlayerPrefs.SetString(SavedLanguageKey, Current);
                LocalizeAll();
            }
        }

        public static List<string> GetAllLanguages()
        {
            return new List<string>(Source.Languages);
        }

        public static bool HasLanguage(string language)
        {
            return Source.FindLanguage(language) != null;
        }

        /// <summary>The term's text in the current language; null when the term is missing or untranslated.</summary>
        public static string GetTranslation(string term)
        {
            TryGetTranslation(term, out var translation);
            return translation;
        }

        public static bool TryGetTranslation(string term, out string translation)
        {
            translation = Source.GetTranslation(term, Current);
            return translation != null;
        }

        public static void LocalizeAll()
        {
            OnLocalizeEvent?.Invoke();
        }
    }
}
