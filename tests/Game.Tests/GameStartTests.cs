/*
 * Boots the game as the host does and checks the StartGame menu. It covers the menu appearing,
 * settings and save slots persisting across boots on a shared folder, deleting a slot through
 * scripted input, handling a broken save file, and starting a new game from an empty slot.
 * Scripted input comes from Host.Keyboard.Parse lines. Each line has a number, an action and a
 * target path, and Act is called with the coming frame's number before every engine step. The
 * assembly attribute turns off parallel runs because the tests share static state:
 * ProjectContext.Instance, SettingsManager.Instance and the Engine's exception list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Architecture;
using FMODUnity;
using Models.Memento;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game as the host starts it: the project context's installer, then the StartGame scene's menu; the settings and
    /// the saves kept between starts; a save slot chosen in the menu starts the game.
    /// </summary>
    public class GameStartTests
    {
        private static void Start(string dataFolder = null)
        {
            Host.Program.Boot(dataFolder ?? NewDataFolder());
            Engine.Step(2);
        }

        private static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());

        private static T Project<T>() => ProjectContext.Instance.Container.Resolve<T>();

        [Fact]
        public void TheGameBootsThroughItsProjectContextIntoTheStartGameMenu()
        {
            Start();
            // One step beyond the boot's two before the active scene is checked.
            Engine.Step();

            Assert.Equal("StartGame", SceneManager.GetActiveScene().name);
            // Any exception the engine caught during the boot would fail the test.
            Assert.Empty(Engine.Exceptions);
            Assert.NotNull(Object.FindObjectOfType<StartGame>());
            Assert.NotNull(Project<GameManager>().GameData);
        }

        [Fact]
        public void SavedSettingsComeBackAtTheNextStartAndReachTheMusicBus()
        {
            var data = NewDataFolder();
            Start(data);
            SettingsManager.Instance.MusicVolume.Value = 0.25f;
            // The settings are saved explicitly. The next boot on the same folder must read them
            // back.
            Project<SaveManager>().SaveSettingsData(SettingsManager.Instance.GetSettingsData());

            Start(data);

            Assert.Equal(0.25f, SettingsManager.Instance.MusicVolume.Value);
            // The FMOD music bus is read as well, so the loaded volume is shown to be applied and
            // not only stored.
            RuntimeManager.GetBus("bus:/MUSIC").getVolume(out var volume);
            Assert.Equal(0.25f, volume);
        }

        [Fact]
        public void ASavedSlotComesBackAtTheNextStartAndADeletedOneIsGone()
        {
            var data = NewDataFolder();
            Start(data);
            // Slot 2 holds a Warrior game whose current scene is ForestBase.
            var game = new GameData(2,
                new ResettableGameData(1, 0, 0, "ForestBase", false, false, null, null, null, null),
                new PermanentGameData(0, "Warrior", -1, false, false, 0, null, null, null, null, null, null, null, null, null, new Managers.StoryData()),
                Application.version);
            Project<SaveManager>().SaveGameDataAsync(new SaveManager.SaveSettings(game, SaveManager.SaveType.Main));
            Engine.Step(3);

            Start(data);
            var saves = Project<SaveManager>();
            var loaded = saves.LoadData();

            Assert.True(loaded.isDataOk);
            Assert.Equal("ForestBase", loaded.saveData.GameData[2].ResettableGameData.CurrentScene);
            // In the menu (open once the saves are loaded): the saves, the slot selected, its second action asks the delete window, whose delete button deletes it.
            var keys = Host.Keyboard.Parse(new[] { "6 click menuWindow/startGame", "11 select savesWindow/SaveSlot[2]/Button", "13 UI/Additional press", "19 click deleteButton" });
            // Twenty steps, each preceded by Act with the next frame's number, so every scripted
            // line gets its frame.
            for (int i = 0; i < 20; i++) { keys.Act(Time.frameCount + 1); Engine.Step(); }
            // The cache is cleared before the reload, so LoadData has to reflect the deletion.
            saves.ClearCache();
            Assert.Null(saves.LoadData().saveData.GameData[2]);
        }

        /// <summary>
        /// Runs a script over 24 steps in the same way as the delete test.
        /// </summary>
        private static void Play(params string[] lines)
        {
            var keys = Host.Keyboard.Parse(lines);
            for (int i = 0; i < 24; i++) { keys.Act(Time.frameCount + 1); Engine.Step(); }
        }

        [Fact]
        public void BackFromTheSettingsWindowOpensTheMenuAgainAndItsStartOpensTheSaves()
        {
            Start();
            Play("6 click menuWindow/settings", "12 click settingsWindow/backButton", "20 click menuWindow/startGame");

            Assert.True(Object.FindObjectOfType<SavesWindow>().IsOpened);
        }

        [Fact]
        public void TheMenuHiddenByTheStartGameIsClosed()
        {
            Start();
            // Twelve steps, so the menu is open before it gets hidden.
            Engine.Step(12);
            var menu = Object.FindObjectOfType<MenuWindow>();
            Assert.True(menu.IsOpened);

            Object.FindObjectOfType<StartGame>().HideMenuWindow();
            Engine.Step(3);

            Assert.False(menu.IsOpened);
        }

        [Fact]
        public void TheSecondActionOnAnEmptySlotAsksNoDeletion()
        {
            Start();
            // Slot 1 is empty in a fresh folder. Its second action must leave the saves window
            // open and raise no exception.
            Play("6 click menuWindow/startGame", "11 select savesWindow/SaveSlot[1]/Button", "13 UI/Additional press");

            Assert.True(Object.FindObjectOfType<SavesWindow>().IsOpened);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BrokenSavesHideTheMenuUntilContinueDeletesThemAndCancelQuits()
        {
            var data = NewDataFolder();
            // The save file the game reads. Writing "garbage" into it makes the load fail.
            var save = Path.Combine(data, "gameData.sv");
            Directory.CreateDirectory(data);
            File.WriteAllText(save, "garbage");
            Start(data);
            Engine.Step(3);
            var broken = Object.FindObjectOfType<BrokenSavesWindow>();

            // While the broken-saves window is shown, no menu exists.
            Assert.Null(Object.FindObjectOfType<MenuWindow>());
            Ui.Click(broken.ContinueButton.gameObject);
            Engine.Step(3);
            Assert.True(Object.FindObjectOfType<MenuWindow>().IsOpened);
            // Continue deletes the broken file and opens the menu.
            Assert.False(File.Exists(save));

            // A second round on the same folder with a new broken file, this time choosing Cancel.
            File.WriteAllText(save, "garbage");
            Start(data);
            Engine.Step(3);
            Ui.Click(Object.FindObjectOfType<BrokenSavesWindow>().CancelButton.gameObject);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ChoosingAnEmptySlotStartsANewGameOnTheBeach()
        {
            var requested = new List<string>();
            Start();
            // Subscribed after the boot, so only scene requests caused by the slot click are
            // recorded.
            Engine.SceneRequested += (name, mode) => requested.Add(name);
            // The saves window is opened through its presenter from the scene's container, without
            // clicking through the menu.
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SavesWindowPresenter>().Open();
            var slots = Object.FindObjectsOfType<SaveSlotUI>();

            Ui.Click(slots.Single(s => s.SlotId == 2).Button.gameObject);
            Engine.Step(5);

            // Four slots are shown. Clicking the empty slot 2 selects it and asks only for
            // BeachLocation.
            Assert.Equal(4, slots.Length);
            Assert.Equal(2, Project<SaveManager>().SaveSlot);
            Assert.Equal(new[] { "BeachLocation" }, requested);
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }
    }
}
