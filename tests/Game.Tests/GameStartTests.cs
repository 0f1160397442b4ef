using System.IO;
using Architecture;
using FMODUnity;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The game as the host starts it: the project context's installer, then the StartGame scene's menu; settings kept between starts.</summary>
    public class GameStartTests
    {
        private static string NewDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TheGameBootsThroughItsProjectContextIntoTheStartGameMenu()
        {
            Host.Program.Boot(NewDataFolder());
            Engine.Step(3);

            Assert.Equal("StartGame", SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Exceptions);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartGame>());
            Assert.NotNull(ProjectContext.Instance.Container.Resolve<GameManager>().GameData);
        }

        [Fact]
        public void SavedSettingsComeBackAtTheNextStartAndReachTheMusicBus()
        {
            var data = NewDataFolder();
            Host.Program.Boot(data);
            Engine.Step(2);
            SettingsManager.Instance.MusicVolume.Value = 0.25f;
            ProjectContext.Instance.Container.Resolve<SaveManager>().SaveSettingsData(SettingsManager.Instance.GetSettingsData());

            Host.Program.Boot(data);
            Engine.Step(2);

            Assert.Equal(0.25f, SettingsManager.Instance.MusicVolume.Value);
            RuntimeManager.GetBus("bus:/MUSIC").getVolume(out var volume);
            Assert.Equal(0.25f, volume);
        }
    }
}

namespace Game.Tests
{
    /// <summary>The saves: a game saved in its slot is on disk at the next start, and a deleted slot is gone.</summary>
    public class SaveTests
    {
        [Fact]
        public void ASavedSlotComesBackAtTheNextStartAndADeletedOneIsGone()
        {
            var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.IO.Path.GetRandomFileName());
            Host.Program.Boot(data);
            Engine.Step(2);
            var game = new Models.Memento.GameData(2,
                new Models.Memento.ResettableGameData(1, 0, 0, "ForestBase", false, false, null, null, null, null),
                new Models.Memento.PermanentGameData(0, null, -1, false, false, 0, null, null, null, null, null, null, null, null, null, new Managers.StoryData()),
                UnityEngine.Application.version);
            ProjectContext.Instance.Container.Resolve<SaveManager>()
                .SaveGameDataAsync(new SaveManager.SaveSettings(game, SaveManager.SaveType.Main));
            Engine.Step(3);

            Host.Program.Boot(data);
            Engine.Step(2);
            var saves = ProjectContext.Instance.Container.Resolve<SaveManager>();
            var loaded = saves.LoadData();

            Assert.True(loaded.isDataOk);
            Assert.Equal("ForestBase", loaded.saveData.GameData[2].ResettableGameData.CurrentScene);
            saves.DeleteGameData(2);
            saves.ClearCache();
            Assert.Null(saves.LoadData().saveData.GameData[2]);
        }
    }
}
