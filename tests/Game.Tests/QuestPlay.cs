using System.Linq;
using Architecture;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The quests, dialogues and saves, played as the host starts the game.</summary>
    public class QuestPlay
    {
        private static DiContainer Project => ProjectContext.Instance.Container;

        [Fact]
        public void ARegionsMainQuestStartsInItsGenerationAndIsShownByTheQuestPanel()
        {
            PlayerPlay.ToForest("Warrior");
            // IsType fails if the main quest is another type, and gives it back cast.
            var quest = Assert.IsType<Quests.ForestQuest>(Project.Resolve<Quests.QuestManager>().MainQuest.Value);
            Assert.True(quest.ResettableQuestData.IsStarted, string.Join("\n", Engine.Exceptions));
            // Exactly one active panel; inactive ones are not counted.
            var panel = Object.FindObjectsOfType<QuestUIPanel>().Single(p => p.gameObject.activeInHierarchy);
            // Exactly one element shows under the panel's "Main Quest" child.
            var shown = Assert.Single(panel.transform.Find("Main Quest").GetComponentsInChildren<QuestUIElement>());
            Assert.Equal(quest.QuestTitle.Value, shown.GetComponentInChildren<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void ASideQuestStartsInItsRoomAndIsCompletedForAmber()
        {
            PlayerPlay.ToForest("Warrior");
            var quests = Project.Resolve<Quests.QuestManager>();
            var game = Project.Resolve<GameManager>();
            var quest = Assert.IsType<FindSilvanQuest>(quests.CurrentQuest.Value);
            var map = Project.Resolve<InsaneScatterbrain.MapGraph.MapData>();
            // The map holds exactly one quest room.
            var room = map.Rooms.Single(r => r.IsQuestRoom);
            if (map.CurrentRoom != room)
            {
                // through a door into the quest's room, as a location exit takes the player (each room holds its own player)
                game.StartPoint.Value = room.Exits.First().ExitRoom.Exits.First(e => e.ExitRoom == room);
                // The current room is set before the level changes.
                map.CurrentRoom = room;
                game.ChangeLevel(room);
                Engine.Step(200);
            }
            var player = PlayerPlay.Player;
            TrapPlay.PutAway();
            player.transform.position = new Vector3(10f, 10f); // off the door the player came in by
            Assert.True(quest.ResettableQuestData.IsStarted, string.Join("\n", Engine.Exceptions));
            var silvan = Object.FindObjectsOfType<QuestableSilvan>().Single(s => s.gameObject.activeInHierarchy);
            // The active scene context is the one used; other rooms keep their own, inactive.
            var scene = Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.activeInHierarchy).Container;

            // Silvan asks for the artifact that the player brings, thanks and drops an amber.
            EconomyPlay.ActOn(scene.Resolve<ArtifactItem.Factory>().Create(quest.QuestSettings.ArtifactSettings));
            EconomyPlay.ActOn(silvan);
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply);
            // 600 frames, or 10 s at 60 frames a second, cover the 8.8 s of writing and reading.
            Engine.Step(10 * 60); // the thanks is written (2.8 s) and read (6 s)

            Assert.True(quests.QuestIsCompleted(nameof(FindSilvanQuest)), string.Join("\n", Engine.Exceptions));
            // The artifact went to Silvan: none stays with the player.
            Assert.Empty(player.ArtifactManager.Improvements);
            // Progress is read before the amber, which must raise it by exactly one.
            var progress = game.Progress.Value;
            player.transform.position += Vector3.right * 3f; // off Silvan, who can still be spoken to
            Engine.Step(3);
            EconomyPlay.ActOn(Object.FindObjectOfType<AmberObject>());
            Assert.Equal(progress + 1, game.Progress.Value);
        }

        [Fact]
        public void ARunsPlayerStateIsSavedAndContinuedFromTheSlotAtTheNextStart()
        {
            // The folder is kept so that the second start reads the same saves.
            var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.IO.Path.GetRandomFileName());
            var player = PlayerPlay.ToForest("Warrior", data);
            var scene = Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.activeInHierarchy).Container;
            EconomyPlay.ActOn(scene.Resolve<ArtifactItem.Factory>().Create(Project.Resolve<Managers.ResourcesManager>().Artifacts[nameof(Buffs.DamageByMaxHealthBuff)]));
            player.StatsManagerPlayer.Score.Value = 123;
            player.StatsManagerPlayer.Health.ChangeAt(-30, true);
            // Health is read after the change and compared after the restart.
            var health = player.StatsManagerPlayer.Health.Value;
            Project.Resolve<Managers.LocationManager>().RestartTo("ForestBase"); // as a stage's end takes the run to its base
            Engine.Step(300);
            Project.Resolve<GameManager>().SaveAsync(); // as the auto-save does there
            Engine.Step(5);

            // The same folder: the second start continues from what was saved here.
            EconomyPlay.Hub(data); // slot 1 continues the saved run
            player = PlayerPlay.Player;
            Assert.Equal("ForestBase", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(123, player.StatsManagerPlayer.Score.Value);
            Assert.Equal(health, player.StatsManagerPlayer.Health.Value);
            Assert.Contains(player.ArtifactManager.Improvements, a => a.ResourceId == nameof(Buffs.DamageByMaxHealthBuff));
        }
    }
}
