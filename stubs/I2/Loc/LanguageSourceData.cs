// Stand-in for I2 Localization's LanguageSourceData (I2.Loc): the languages and terms of one terms file
// (see LocalizationManager for the file format).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        [JsonProperty("languages")]
        public List<string> Languages = new List<string>();

        [JsonProperty("terms")]
        public Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();

        /// <summary>The language's name as listed, matched ignoring case; null when absent.</summary>
        public string FindLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            return Languages.Find(x => string.Equals(x, language, StringComparison.OrdinalIgnoreCase));
        }

        public string GetTranslation(string term, string language)
        {
            var index = Languages.IndexOf(FindLanguage(language));
            if (term == null || index < 0 || !Terms.TryGetValue(term, out var translations)
                || index >= translations.Length || string.IsNullOrEmpty(translations[index]))
            {
                return null;
            }
            return translations[index];
        }
    }
}
