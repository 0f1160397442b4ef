/*
 * Checks LocalizationManager's text and key lookups against phrases that Lean Localization holds
 * for two languages. The constructor resets the engine and registers three phrases; xUnit creates
 * a new instance for each test, so every test starts from the same set. GetText returns the
 * current language's phrase with some symbols replaced, or a fallback when there is no phrase.
 * GetKeys lists the keys that start with a prefix.
 */
using Architecture;
using Lean.Localization;
using StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's texts: the current language's phrase with its special symbols replaced, the key as the fallback.</summary>
    public class LocalizationTests
    {
        public LocalizationTests()
        {
            Engine.Reset();
            LeanLocalization.AddPhrase("Menu/Start", "Russian", "Начать — ещё раз");
            LeanLocalization.AddPhrase("Menu/Start", "English", "Start");
            LeanLocalization.AddPhrase("Menu/Exit", "English", "Exit");
        }

        [Fact]
        public void TheTextFollowsTheCurrentLanguage()
        {
            LeanLocalization.SetCurrentLanguageAll("Russian");
            // The Russian phrase comes back with the dash replaced by a hyphen and ё replaced by
            // е.
            Assert.Equal("Начать - еще раз", LocalizationManager.GetText("Menu/Start"));

            LeanLocalization.SetCurrentLanguageAll("English");
            Assert.Equal("Start", LocalizationManager.GetText("Menu/Start"));
            // Both keys under "Menu/" are listed, in the order they were added.
            Assert.Equal(new[] { "Menu/Start", "Menu/Exit" }, LocalizationManager.GetKeys("Menu/"));
        }

        [Fact]
        public void AMissingPhraseFallsBackToItsKey()
        {
            LeanLocalization.SetCurrentLanguageAll("English");
            Assert.Equal("Menu/Options", LocalizationManager.GetText("Menu/Options"));
            // An empty key does not fall back to itself but gives a fixed message.
            Assert.Equal("Пустой ключ!", LocalizationManager.GetText(""));
            // A prefix that matches nothing gives a single marker entry, not an empty list.
            Assert.Equal(new[] { "KEYS NOT FOUND" }, LocalizationManager.GetKeys("Shop/"));
        }
    }
}
