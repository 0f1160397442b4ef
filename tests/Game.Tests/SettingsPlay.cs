using System.IO;
using System.Linq;
using Architecture;
using Lean.Localization;
using Managers;
using StandIn;
using TMPro;
using UI.Elements;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The settings window's panels played from the menu as the host makes them: display, input rebinding, gamepad
    /// scheme and language; what the window saves comes back at the next start.</summary>
    public class SettingsPlay
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test has its own folder, kept for all
        /// its starts.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());

        private static T Project<T>() => ProjectContext.Instance.Container.Resolve<T>();

        /// <summary>The game started (again) on the test's data folder, the menu shown.</summary>
        private void Start()
        {
            // A second Start on the same folder reads what the window saved.
            Host.Program.Boot(data);
            Engine.Step(5); // the menu opens once the saves are loaded
        }

        /// <summary>The game started, the menu's settings window opened.</summary>
        private global::PlayerInput OpenSettings()
        {
            Start();
            var input = Project<global::PlayerInput>();
            Object.FindObjectOfType<MenuWindow>().Settings();
            Engine.Step(3);
            return input;
        }

        /// <summary>A click on the live object of that name; the window acts on its buttons 3 frames later.</summary>
        private static void Click(string name)
        {
            // First matching name among the active objects only; FindObjectsOfType passes over
            // inactive ones.
            Ui.Click(Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(g => g.name == name));
            // One frame more than the window's 3.
            Engine.Step(4);
        }

        [Fact]
        public void AResolutionFullScreenAndVSyncChosenInTheDisplayPanelAreKeptAfterARestart()
        {
            var input = OpenSettings();
            Click("displaySettingsButton");
            // The resolution element is found by its label's text.
            Ui.Click(Object.FindObjectsOfType<UIResolutionElement>().Single(e => e.GetComponentInChildren<TMP_Text>().text == "1280 X 720 60 Hz").gameObject);
            Click("fullScreenToggle");
            Click("vSyncToggle");
            // The settings are saved only as the panel closes, before the restart.
            StandIn.Input.Tap(input.UI.Close); // the panel closes: the settings are saved
            Engine.Step(2);

            Start();

            Assert.Equal((1280, 720), (Screen.currentResolution.width, Screen.currentResolution.height));
            Assert.False(Screen.fullScreen);
            // A vSyncCount of 0: the toggle turned vSync off.
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void AReboundActionKeepsItsBindingAfterARestartAndResetAllBringsTheDefaultBack()
        {
            var input = OpenSettings();
            Click("inputSettingsButton");
            // The binding path is given straight to the Dash row.
            Object.FindObjectsOfType<RebindActionUI>().Single(r => r.name == "Dash").Rebind("<Keyboard>/k"); // K pressed in the Dash row's rebind
            StandIn.Input.Tap(input.UI.Close);
            Engine.Step(2);

            // The restart loads the rebinding from the saves.
            input = OpenSettings();
            Assert.Equal("K", input.Player.Dash.GetBindingDisplayString(group: "Keyboard and mouse"));
            Click("inputSettingsButton");
            Click("resetAllButton");

            // Space is Dash's default keyboard binding.
            Assert.Equal("Space", input.Player.Dash.GetBindingDisplayString(group: "Keyboard and mouse"));
        }

        [Fact]
        public void AGamepadSchemeChosenInItsPanelIsKeptAfterARestart()
        {
            OpenSettings();
            // One step past the default scheme gives PlayStation.
            Click("nextGamepad");
            Click("backButton");

            Start();

            Assert.Equal("PlayStation", Project<DeviceManager>().GamepadInputScheme.Value);
        }

        [Fact]
        public void TheLanguageChosenInItsPanelIsTheLanguageOfTheGamesTexts()
        {
            OpenSettings();
            // The phrases are set here, so the test does not rest on the project's own
            // translations.
            LeanLocalization.AddPhrase("Menu/Settings", "English", "Settings");
            LeanLocalization.AddPhrase("Menu/Settings", "Russian", "Настройки");
            Assert.Equal("Settings", LocalizationManager.GetText("Menu/Settings"));

            // One step past English gives Russian.
            Click("nextLanguage");

            Assert.Equal("Настройки", LocalizationManager.GetText("Menu/Settings"));
        }
    }
}
