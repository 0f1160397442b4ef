using System.IO;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartupAsksForTheStartGameScene()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-start"));
            Assert.Equal(Host.Scenes.First, SceneManager.GetActiveScene().name);

            Engine.Step();

            Assert.Equal("StartGame", SceneManager.GetActiveScene().name);
        }
    }
}
