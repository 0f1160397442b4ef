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
