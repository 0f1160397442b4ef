// Stand-in for Lean Localization (Lean.Localization): a small working replacement. Languages and phrases are held in
// memory (a test or the host registers them with AddLanguage / AddPhrase); CurrentLanguage picks the translations,
// GetTranslationText answers the phrase in the current language or the fallback, and a language change raises
// OnLocalizationChanged, which every enabled LeanLocalizedBehaviour answers with UpdateTranslation. An instance enabled (its
// scene shown again) compiles the translations again at its next update, as the library's delayed update does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    /// <summary>Marks a string field as naming a phrase; plain.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class LeanTranslationNameAttribute : Attribute { }

    [Serializable]
    public class LeanLanguage
    {
        public string Name;
    }

    /// <summary>A phrase compiled for the current language: its name and its data (the text, or an object).</summary>
    public class LeanTranslation
    {
        public string Name;
        public object Data;

        public LeanTranslation(string name) => Name = name;

        /// <summary>The text to show; this stand-in keeps no tokens, so it is the raw text.</summary>
        public static string FormatText(string rawText, string currentText = null, object handler = null, GameObject root = null) =>
            rawText ?? currentText ?? string.Empty;
    }

    public class LeanLocalization : MonoBehaviour
    {
        public const string HelpUrlPrefix = "https://carloswilkes.com/Documentation/LeanLocalization#";
        public const string ComponentPathPrefix = "Lean/Localization/Lean ";

        public static readonly List<LeanLocalization> Instances = new List<LeanLocalization>();
        public static readonly Dictionary<string, LeanTranslation> CurrentTranslations = new Dictionary<string, LeanTranslation>();
        public static event Action OnLocalizationChanged;

        // phrase name -> language name -> data
        private static readonly Dictionary<string, Dictionary<string, object>> phrases = new Dictionary<string, Dictionary<string, object>>();
        private static string currentLanguage;
        private static bool pendingUpdate;

        public List<LeanLanguage> Languages = new List<LeanLanguage>();
        public string DefaultLanguage;

        static LeanLocalization() => StandIn.Engine.Resetting += () =>
        {
            Instances.Clear(); CurrentTranslations.Clear(); phrases.Clear();
            currentLanguage = null; OnLocalizationChanged = null; pendingUpdate = false;
        };

        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                if (currentLanguage == value) return;
                currentLanguage = value;
                UpdateTranslations();
            }
        }

        public LeanLanguage AddLanguage(string name)
        {
            var language = Languages.Find(l => l.Name == name);
            if (language == null) Languages.Add(language = new LeanLanguage { Name = name });
            return language;
        }

        /// <summary>Registers the phrase's text (or object) in a language; the current translations follow.</summary>
        public static void AddPhrase(string name, string language, object data)
        {
            if (!phrases.TryGetValue(name, out var entries)) phrases[name] = entries = new Dictionary<string, object>();
            entries[language] = data;
            UpdateTranslations();
        }

        public void SetCurrentLanguage(int index) => CurrentLanguage = Languages[index].Name;
        public static void SetCurrentLanguageAll(string name) => CurrentLanguage = name;

        public static LeanTranslation GetTranslation(string name) =>
            name != null && CurrentTranslations.TryGetValue(name, out var translation) ? translation : null;

        public static string GetTranslationText(string name, string fallback = null, bool replaceTokens = true) =>
            GetTranslation(name)?.Data is string text ? text : fallback;

        /// <summary>Compiles every phrase for the current language and tells the listeners.</summary>
        public static void UpdateTranslations()
        {
            pendingUpdate = false;
            CurrentTranslations.Clear();
            if (currentLanguage != null)
                foreach (var phrase in phrases)
                    if (phrase.Value.TryGetValue(currentLanguage, out var data))
                        CurrentTranslations[phrase.Key] = new LeanTranslation(phrase.Key) { Data = data };
            OnLocalizationChanged?.Invoke();
        }

        protected virtual void OnEnable()
        {
            Instances.Add(this);
            pendingUpdate = true;
            if (currentLanguage == null && Languages.Count > 0)
                CurrentLanguage = string.IsNullOrEmpty(DefaultLanguage) ? Languages[0].Name : DefaultLanguage;
        }

        protected virtual void Update()
        {
            if (pendingUpdate) UpdateTranslations();
        }

        protected virtual void OnDisable() => Instances.Remove(this);
    }

    /// <summary>A component that shows one phrase: UpdateTranslation is called on enable and on each language change.</summary>
    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        [SerializeField, LeanTranslationName] private string translationName;

        public abstract void UpdateTranslation(LeanTranslation translation);

        public void UpdateLocalization() => UpdateTranslation(LeanLocalization.GetTranslation(translationName));

        protected virtual void OnEnable()
        {
            LeanLocalization.OnLocalizationChanged += UpdateLocalization;
            UpdateLocalization();
        }

        protected virtual void OnDisable() => LeanLocalization.OnLocalizationChanged -= UpdateLocalization;
    }
}

// Named only in a `using` by the game's files (their copy of Lean's scripts); nothing of it is used.
namespace External.LeanLocalization.Scripts { internal static class Placeholder { } }
