// Stand-in for I2 Localization (I2.Loc): language sources hold translations of terms per language;
// the manager looks a term up in the current language through the sources it was given.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>Translations by term, then by language.</summary>
    public class LanguageSource : MonoBehaviour
    {
        public Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>();
    }

    public static class LocalizationManager
    {
        private static readonly List<LanguageSource> sources = new List<LanguageSource>();

        public static string CurrentLanguage { get; set; }

        public static void AddSource(LanguageSource source)
        {
            if (!sources.Contains(source)) sources.Add(source);
        }

        /// <summary>The term in the current language; empty when no source has it.</summary>
        public static string GetTermTranslation(string term)
        {
            foreach (LanguageSource source in sources)
            {
                Dictionary<string, string> translations;
                string text;
                if (source.Terms.TryGetValue(term, out translations) && CurrentLanguage != null && translations.TryGetValue(CurrentLanguage, out text)) return text;
            }
            return string.Empty;
        }
    }
}
