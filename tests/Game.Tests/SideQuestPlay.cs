using System.Linq;
using Architecture;
using InsaneScatterbrain.MapGraph;
using Managers;
using Quests;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The side quests of the stages after the forest's first, each started in its rooms and completed by its own rule.</summary>
    public class SideQuestPlay
    {
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>A run at the stage and in the generation given whose side quest is T: the stage's other quests were completed
        /// before (the save carries them), so the quest manager offers T.</summary>
        private static T SideQuest<T>(GameStage stage, string scene) where T : class, IMission
        {
            EconomyPlay.Hub();
            var storage = Project.Resolve<QuestFactory>().Storage;
            // Single: exactly one quest asset may list the stage.
            foreach (var other in storage.QuestSettingAssets.Single(a => a.AvaliableStages.Contains(stage)).Quests.Where(q => q.Type != typeof(T)))
                Project.Resolve<QuestManager>().AddQuestToCompleted(storage.GetSettings(other.Type).ID);
            // The stage is set before the restart, so the generation uses it.
            Project.Resolve<GameManager>().GameStage = stage;
            Project.Resolve<LocationManager>().RestartTo(scene); // as the hub's exit or a stage's end takes the run there
            Engine.Step(200);
            // IsType fails if any other quest is offered.
            return Assert.IsType<T>(Project.Resolve<QuestManager>().CurrentQuest.Value);
        }

        /// <summary>
        /// Tests take the rooms in this order: the first is where the quest starts.
        /// </summary>
        private static MapRoom[] QuestRooms => Project.Resolve<MapData>().Rooms.Where(r => r.IsQuestRoom).ToArray();

        /// <summary>The player goes into the room through a door, as a location exit takes it; the room's enemies and traps are put
        /// away (the quests' own enemies stay), and the player stands off the door a second.</summary>
        private static PlayerStateBehaviour Enter(MapRoom room)
        {
            var map = Project.Resolve<MapData>();
            var game = Project.Resolve<GameManager>();
            if (map.CurrentRoom != room)
            {
                // The start point is the door in a neighbouring room that leads into this one.
                game.StartPoint.Value = room.Exits.First().ExitRoom.Exits.First(e => e.ExitRoom == room);
                map.CurrentRoom = room;
                game.ChangeLevel(room);
                // 200 frames for the room's scene to come up.
                Engine.Step(200);
            }
            // Tugarin's ghosts are the quest's own enemies, so they stay active.
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>().Where(e => !e.GetComponent<TugarinsPechenegGhost>()))
                enemy.gameObject.SetActive(false);
            TrapPlay.PutAway();
            PlayerPlay.Player.transform.position = new Vector3(10f, 10f);
            Engine.Step(60); // a blow taken as the room came up wears off
            PlayerPlay.Player.StatsManagerPlayer.Health.ChangeAt(PlayerPlay.Player.StatsManagerPlayer.Health.MaxValue.Value, true); // and is healed
            return PlayerPlay.Player;
        }

        /// <summary>
        /// Each room keeps its own objects; only the active one counts, and there must be exactly
        /// one.
        /// </summary>
        private static T Laid<T>() where T : Component => Object.FindObjectsOfType<T>().Single(c => c.gameObject.activeInHierarchy);

        /// <summary>A fire rune picked up and set into the weapon.</summary>
        private static void FireRune()
        {
            var scene = Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.activeInHierarchy).Container;
            // The rune comes from the active scene's factory.
            EconomyPlay.ActOn(scene.Resolve<Modifiers.Runes.RuneView.Factory>().CreateConcreteRune(typeof(Effects.Concrete.FireEffect)));
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);
        }

        private static void AssertCompletedForAmber<T>()
        {
            Assert.True(Project.Resolve<QuestManager>().QuestIsCompleted(typeof(T)), string.Join("\n", Engine.Exceptions));
            Assert.NotNull(Object.FindObjectOfType<AmberObject>());
        }

        [Fact]
        public void TheBrowniesAreCaughtOneInEachOfTheQuestsRooms()
        {
            var quest = SideQuest<CatchBrowniesQuest>(GameStage.Forest2, "ForestGeneration");
            var rooms = QuestRooms;
            // One brownie a room: progress grows by one with each room.
            for (int i = 0; i < rooms.Length; i++)
            {
                var player = Enter(rooms[i]);
                var brownie = Laid<QuestableBrownie>();
                // 2 units to its right, so it sees the player and runs.
                player.transform.position = brownie.transform.position + Vector3.right * 2f; // it sees the player and runs
                Engine.Step(20);
                // Its position is read again after it ran.
                player.transform.position = brownie.transform.position;
                Engine.Step(10 * 60); // caught: its words are written and read
                Assert.Equal(i + 1, quest.ResettableQuestData.Progress);
            }
            AssertCompletedForAmber<CatchBrowniesQuest>();
        }

        [Fact]
        public void TheForgesStonesAreLitByAFireRunesBlowInEachOfTheQuestsRooms()
        {
            var quest = SideQuest<IgniteForgeQuest>(GameStage.Forest2, "ForestGeneration");
            var rooms = QuestRooms;
            for (int i = 0; i < rooms.Length; i++)
            {
                var player = Enter(rooms[i]);
                // The rune stays in the weapon from room to room, so it is set only once.
                if (i == 0) FireRune();
                // The stone stands one unit ahead along the aim; the cast to Vector2 drops the z.
                Laid<QuestableStone>().transform.position = player.transform.position + (Vector3)(Vector2)player.TargetManager.Direction.Value.normalized;
                PlayerPlay.Hold("Player/Attack", 2);
                Engine.Step(20);
                Assert.Equal(i + 1, quest.ResettableQuestData.Progress);
            }
            AssertCompletedForAmber<IgniteForgeQuest>();
        }

        [Fact]
        public void TheFirebirdsGrainsAreCaughtWhereTheyLand()
        {
            var quest = SideQuest<CatchGrainsQuest>(GameStage.Wasteland1, "WastelandGeneration");
            var player = Enter(QuestRooms.Single());
            EconomyPlay.ActOn(Laid<QuestableSirinWasteland>());
            Engine.Step(9 * 60); // its words are written and read: it throws the first grain
            // Three grains, each thrown after the one before is caught.
            for (int grain = 0; grain < 3; grain++)
            {
                // The player stands where the grain will land, before it lands.
                player.transform.position = Laid<QuestableGrain>().TargetPosition;
                Engine.Step(10 * 60); // the grain lands in 1 s, the bird's words on the catch
            }
            Assert.Equal(3, quest.ResettableQuestData.Progress);
            Engine.Step(10 * 60); // its thanks
            AssertCompletedForAmber<CatchGrainsQuest>();
        }

        [Fact]
        public void ViysLeverIsPulledInTheNextQuestRoomBeforeHisTimeRunsOut()
        {
            // The first quest room holds Viy and the second his lever.
            SideQuest<HelpViyQuest>(GameStage.Wasteland1, "WastelandGeneration");
            var rooms = QuestRooms;
            Enter(rooms[0]);
            EconomyPlay.ActOn(Laid<QuestableViy>());
            Engine.Step(9 * 60); // his words: the time starts
            Enter(rooms[1]);
            EconomyPlay.ActOn(Laid<QuestableLever>());
            Engine.Step(10 * 60);
            AssertCompletedForAmber<HelpViyQuest>();
        }

        [Fact]
        public void ViysLeverPulledWithoutHisTimeStartedDoesNotCompleteTheQuest()
        {
            SideQuest<HelpViyQuest>(GameStage.Wasteland1, "WastelandGeneration");
            var rooms = QuestRooms;
            // No talk with Viy, so his time never starts.
            Enter(rooms[0]); // Viy is there, but not talked to
            Enter(rooms[1]);
            EconomyPlay.ActOn(Laid<QuestableLever>());
            Engine.Step(10 * 60);
            Assert.False(Project.Resolve<QuestManager>().QuestIsCompleted(typeof(HelpViyQuest)));
        }

        [Fact]
        public void TugarinsGhostBurntAndKilledAndTugarinToldInHisRoom()
        {
            var quest = SideQuest<HelpTugarinQuest>(GameStage.Wasteland1, "WastelandGeneration");
            var rooms = QuestRooms;
            Enter(rooms[0]);
            FireRune();
            EconomyPlay.ActOn(Laid<QuestableTugarin>());
            Engine.Step(9 * 60); // his words
            var player = Enter(rooms[1]);
            var ghost = Laid<TugarinsPechenegGhost>();
            // At most 10 blows, stopping once a ghost is counted.
            for (int blow = 0; blow < 10 && quest.ResettableQuestData.GhostCount == 0; blow++)
            {
                // The ghost stands half a unit ahead along the aim.
                ghost.transform.position = player.transform.position + (Vector3)(Vector2)player.TargetManager.Direction.Value.normalized * 0.5f;
                PlayerPlay.Hold("Player/Attack", 2);
                Engine.Step(60); // the blow lights it; it burns
            }
            Assert.Equal(1, quest.ResettableQuestData.GhostCount);
            Enter(rooms[0]); // back to him
            EconomyPlay.ActOn(Laid<QuestableTugarin>());
            Engine.Step(10 * 60); // his thanks
            AssertCompletedForAmber<HelpTugarinQuest>();
        }

        [Fact]
        public void PolkansWavesAreKilledAroundHimAndHeIsFree()
        {
            SideQuest<DefendPolkanQuest>(GameStage.Swamp1, "SwampGeneration");
            var player = Enter(QuestRooms.Single());
            var polkan = Laid<QuestablePolkan>();
            EconomyPlay.ActOn(polkan);
            Engine.Step(9 * 60); // his plea; the first wave comes a second later
            // Two waves of two enemies each.
            for (int wave = 0; wave < 2; wave++)
            {
                Engine.Step(90);
                // The wave's enemies are Polkan's children; only living ones count.
                var enemies = polkan.GetComponentsInChildren<EnemyStateBehaviour>().Where(e => e.StatsManager.Health.Value > 0).ToArray();
                Assert.Equal(2, enemies.Length);
                // Each stands between 2 and 6 units from him.
                Assert.All(enemies, e => Assert.InRange(Vector3.Distance(e.transform.position, polkan.transform.position), 2f, 6f));
                foreach (var enemy in enemies) EnemyPlay.Hit(player, enemy, 0f);
            }
            Engine.Step(10 * 60); // his thanks
            AssertCompletedForAmber<DefendPolkanQuest>();
        }

        [Fact]
        public void KikimoraExchangesThePlayersTwoArtifactsForTwoOthers()
        {
            SideQuest<ExchangeWithKikimoraQuest>(GameStage.Swamp1, "SwampGeneration");
            var player = Enter(QuestRooms.Single());
            var scene = Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.activeInHierarchy).Container;
            var given = new[] { nameof(Buffs.DamageByMaxHealthBuff), nameof(HealOnChangeRoomBuff) };
            foreach (var id in given) EconomyPlay.ActOn(scene.Resolve<ArtifactItem.Factory>().Create(Project.Resolve<ResourcesManager>().Artifacts[id]));
            EconomyPlay.ActOn(Laid<QuestableKikimora>());
            Engine.Step(9 * 60); // her words: the ask window opens
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply); // yes
            Engine.Step(10 * 60); // her thanks
            // Two artifacts in, two others out: the count stays 2.
            Assert.Equal(2, player.ArtifactManager.Improvements.Count);
            Assert.DoesNotContain(player.ArtifactManager.Improvements, a => given.Contains(a.ResourceId));
            AssertCompletedForAmber<ExchangeWithKikimoraQuest>();
        }

        [Fact]
        public void SirinsCageOpensWithTheKeysThatTheOtherQuestRoomsHumanEnemiesDrop()
        {
            var quest = SideQuest<RescueSirinQuest>(GameStage.Forest2, "ForestGeneration");
            var rooms = QuestRooms;
            Enter(rooms[0]);
            EconomyPlay.ActOn(Laid<SirinGate>());
            Engine.Step(9 * 60); // her plea
            // Each quest room after the cage's holds a key.
            foreach (var room in rooms.Skip(1))
            {
                var player = Enter(room);
                var humans = player.MapGraphManager.HumanEnemies.ToArray();
                Assert.NotEmpty(humans);
                // Enter switched off every enemy but the ghosts, the human ones too, so they are
                // switched back on before the blow.
                foreach (var enemy in humans) { enemy.gameObject.SetActive(true); EnemyPlay.Hit(player, enemy, 0f); }
                // 30 frames for the key to drop.
                Engine.Step(30);
                EconomyPlay.ActOn(Laid<QuestableKey>());
            }
            // One key from each of the two rooms after the cage's.
            Assert.Equal(2, quest.ResettableQuestData.FoundKeys);
            Enter(rooms[0]); // back to her cage
            EconomyPlay.ActOn(Laid<SirinGate>());
            Engine.Step(10 * 60); // her thanks
            AssertCompletedForAmber<RescueSirinQuest>();
        }
    }
}
