/*
 * Turns localization keys into display text. Found translations have dash variants normalized to
 * '-' and ё folded to е. Missing translations fall back to a message for the two listed special
 * keys, or to the key itself.
 */
using System;
using System.Linq;
using Lean.Localization;
using UnityEngine;

namespace Architecture
{
    public static class LocalizationManager
    {
        private const string NonExistentKey = "Случаи для некорректных ключей";
        private const string EmptyKey = "";

        public static string GetText(string key)
        {
            var translation = LeanLocalization.GetTranslationText(key);
            // An empty or missing translation never reaches the symbol replacement. For an unknown
            // key, the raw key is shown.
            translation = translation.IsNullOrEmpty() ? GetFallbackFor(key) : ReplaceSpecialSymbols(translation);

            return translation;
        }

        public static string[] GetKeys(string key)
        {
            var translationKeys = LeanLocalization.CurrentTranslations.Keys;
            // Matches by case-sensitive substring: "Item_" matches "Item_Sword". If nothing
            // matches, the result is a one-element placeholder array, never an empty one.
            var rightKeys = translationKeys.Any(x => x.Contains(key))
                ? translationKeys.Where(x => x.Contains(key)).ToArray()
                : new[] { "KEYS NOT FOUND" };
            
            return rightKeys.ToArray();
        }

        private static string ReplaceSpecialSymbols(string translation)
        {
            // For example, "A—B" becomes "A-B". The other dash variants map to '-' the same way.
            return translation
                .Replace('‒', '-')
                .Replace('–', '-')
                .Replace('—', '-')
                .Replace('―', '-')
                .Replace('⸺', '-')
                .Replace('⸻', '-')
                .Replace('ё', 'е')
                .Replace('Ё', 'Е');
        }

        private static string GetFallbackFor(string key)
        {
            // Keys other than the two constants come back unchanged.
            return key switch
            {
                NonExistentKey => "Всегда можно Обработать!",
                EmptyKey => "Пустой ключ!",
                _ => key
            };
        }

    }
}
