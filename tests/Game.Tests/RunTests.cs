/*
 * Plays whole runs frame by frame. Play feeds a Keyboard script the number of the next frame and
 * steps the engine once, so each script line is keyed by an absolute frame count. The first test
 * boots a fresh data folder and scripts the menu, the save slot, the skipped cutscene and the hub,
 * then checks the scene after fixed frame totals. The second starts in the forest and drives the
 * pause and exit windows. Both tests fail if Engine.Exceptions holds anything.
 */
using System.IO;
using System.Linq;
using Host;
using Managers;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The whole path of a run as the host plays it: a new game, the hub, the location chosen, a room, the next room, death.</summary>
    public class RunTests
    {
        private static void Play(Keyboard keys, int frames)
        {
            // Frames is a count, not an end frame; each pass hands the script the frame about to
            // be stepped, so a line tagged N acts just before frame N.
            for (int i = 0; i < frames; i++) { keys.Act(Time.frameCount + 1); Engine.Step(); }
        }

        [Fact]
        public void ANewGameGoesFromTheHubThroughTheForestsRoomsAndBackToTheHubAtDeath()
        {
            Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            // Each line is a frame number and then an action: a click by object path, a press, or
            // an axis value. For example, Right 1 at 200 and 0 at 228 holds right for 28 frames.
            var keys = Keyboard.Parse(new[]
            {
                "20 click menuWindow/startGame", "40 click savesWindow/SaveSlot[1]/Button", "120 UI/Apply press", "160 UI/Apply press", // the opening cutscene skipped
                "200 Player/Right 1", "228 Player/Right 0", "240 Player/Action press", "300 click applyButton",
            });
            // These 200 frames cover the menu, slot, cutscene and first move lines; the lines at
            // 240 and 300 fall in the next Play.
            Play(keys, 200);
            var player = ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;
            Assert.Equal("BeachLocation", SceneManager.GetActiveScene().name);
            Assert.Equal(ProjectContext.Instance.Container.Resolve<Player.PlayersSettings>().DefaultPlayer.GetType(), player.GetType());

            // The same script continues here: the action at 240 and the apply click at 300 take
            // the run from the beach into ForestGeneration.
            Play(keys, 300);
            var room = Object.FindObjectOfType<MapGraphManager>();
            Assert.Equal("ForestGeneration", SceneManager.GetActiveScene().name);
            Assert.NotEmpty(room.ExitPrefabs);
            Assert.NotEmpty(room.Enemies);

            // The room cleared, the player stands in the first exit, which shows its side, and acts: the next room is laid out in its own scene.
            player = ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;
            // ToList copies the enemies first, so the loop does not walk the live collection while
            // the 1000 damage is dealt.
            foreach (var enemy in room.Enemies.ToList())
                enemy.DealDamage(new DamageData(1000f, 0f, 1f, Color.white, player.transform.position, owner: player, source: Models.DamageSource.FirstSkill));
            // An empty script only steps five frames, with no input.
            Play(Keyboard.Parse(new string[0]), 5);

            player.transform.position = room.ExitPrefabs.First().transform.position;
            // The press is tagged 90 frames past the current frame, well inside the 200 stepped.
            Play(Keyboard.Parse(new[] { $"{Time.frameCount + 90} Player/Action press" }), 200);
            // Single over active managers requires exactly one laid-out room to be active.
            var next = Object.FindObjectsOfType<MapGraphManager>().Single(m => m.gameObject.activeInHierarchy);
            Assert.NotSame(room, next);
            Assert.NotEmpty(next.ExitPrefabs);

            // Death: the UI's death screen, then the game restarts on the beach.
            player.DealDamage(new DamageData(1000f, 0f, 1f, Color.white, player.transform.position + Vector3.right, owner: next.Enemies.First()));
            // Health is checked at once, before any frame is stepped.
            Assert.True(player.StatsManagerPlayer.Health.Value <= 0);
            Play(Keyboard.Parse(new string[0]), 400);
            Assert.Equal("BeachLocation", SceneManager.GetActiveScene().name);
            Assert.NotNull(ProjectContext.Instance.Container.Resolve<PlayersManager>().Player);
            // The failure message lists each exception's type name joined to the first line of its
            // stack trace.
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions.Select(e => e.GetType().Name + e.StackTrace?.Split("\n").FirstOrDefault())));
        }

        [Fact]
        public void InARoomThePauseWindowContinuesPlayAndReturnsToTheHubWhenTheExitWindowAgrees()
        {
            PlayerPlay.ToForest("Warrior");
            var input = ProjectContext.Instance.Container.Resolve<PlayerInput>();
            StandIn.Input.Tap(input.UI.Pause);
            Engine.Step(3);
            var pause = Object.FindObjectOfType<UI.Windows.PauseWindow>();
            Assert.True(pause.IsOpened);
            // The scale is 0 while paused and returns to 1 once the window closes.
            Assert.Equal(0f, Time.timeScale);

            StandIn.Input.Tap(input.UI.Apply); // on its selected button, continue
            Engine.Step(3);
            Assert.False(pause.IsOpened);
            Assert.Equal(1f, Time.timeScale);

            StandIn.Input.Tap(input.UI.Pause);
            // Both click frames are computed from the frame count when the script is parsed, 5 and
            // 10 frames on, inside the 40 stepped after the pause tap.
            Play(Keyboard.Parse(new[] { $"{Time.frameCount + 5} click pauseWindow/hubButton", $"{Time.frameCount + 10} click exitWindow/exitButton" }), 40);
            Assert.Equal("BeachLocation", SceneManager.GetActiveScene().name);
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }
    }
}
