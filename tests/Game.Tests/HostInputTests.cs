using System.Collections.Generic;
using System.IO;
using Architecture;
using Host;
using Modifiers;
using StandIn;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The host's keyboard and screen: a script's lines reach the game's own actions and UI; the screen line reads the game's objects.</summary>
    public class HostInputTests
    {
        public HostInputTests()
        {
            Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
        }

        [Fact]
        public void AScriptsPressAndClickReachTheGameWhichStartsANewGameInTheSlotClicked()
        {
            var requested = new List<string>();
            Engine.SceneRequested += (name, mode) => requested.Add(name);
            int closes = 0;
            ProjectContext.Instance.Container.Resolve<WindowInputManager>().Close.Where(x => x).Subscribe(_ => closes++);
            var keys = Keyboard.Parse(new[] { "# the menu's start, then the saves window", "2 click menuWindow/startGame", "8 click savesWindow/SaveSlot[2]/Button", "10 UI/Close press" });

            for (int i = 0; i < 12; i++) { keys.Act(Time.frameCount + 1); Engine.Step(); }

            Assert.Equal(1, closes);
            Assert.Equal(2, ProjectContext.Instance.Container.Resolve<SaveManager>().SaveSlot);
            Assert.Equal(new[] { "BeachLocation" }, requested);
        }

        [Fact]
        public void TheScreenShowsTheSceneAndTheOpenMenu()
        {
            Engine.Step(3);

            Assert.Equal($"[f {Time.frameCount}] scene=StartGame windows=[MenuWindow] player=- enemies=[]", Host.Screen.Line());
        }
    }
}
