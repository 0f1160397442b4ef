/*
 * Boots the game into a fresh data folder, resolves services from the project-wide Zenject
 * container and checks the economy rules. These cover how achievements are registered and loaded
 * from saves that lack or add entries, how a region's completed quests are handled at load, how
 * blessings raise their drop chances, and whether talent presets survive a save and a restart.
 * Each test boots on its own. The talent test boots twice on one folder, so the second boot reads
 * what the first one wrote.
 */
using System.IO;
using System.Linq;
using Achievements;
using Architecture;
using Managers;
using Models.Memento;
using Blessings;
using Player;
using StandIn;
using UniRx;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The rules of improvements, economy, quests and achievements, through the booted game's classes.</summary>
    public class EconomyRulesTests
    {
        /// <summary>
        /// With no folder given, each boot gets a new random temp folder, so saves from other tests
        /// never leak in. The two steps let the booted game run its first frames before a test
        /// resolves anything.
        /// </summary>
        private static void Start(string dataFolder = null)
        {
            Host.Program.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
        }

        /// <summary>
        /// Returns whatever the current ProjectContext has bound for the type, so it must only be
        /// called after a boot.
        /// </summary>
        private static T Project<T>() => ProjectContext.Instance.Container.Resolve<T>();

        [Fact]
        public void TheAchievementStorageHoldsEachAchievementClassAndTheManagerStaysOpen()
        {
            Start();
            // Counts the concrete IAchievement classes in their own assembly. Both the storage
            // settings and the manager's list must match this count.
            var classes = typeof(IAchievement).Assembly.GetTypes()
                .Count(t => !t.IsAbstract && typeof(IAchievement).IsAssignableFrom(t));
            var manager = Project<AchievementManager>();
            var closed = false;
            // The second handler runs only if the stream completes, so closed records whether the
            // manager ended its completion stream.
            manager.OnAchievementCompleted.Subscribe(_ => { }, () => closed = true);

            Assert.Equal(classes, Project<AchievementStorage>().Settings.Count);
            // Null entries are left out, so a slot with no achievement does not count as tracked.
            Assert.Equal(classes, manager.Achievements.Count(a => a != null));
            Assert.False(closed);
        }

        [Fact]
        public void AnAchievementMissingFromAnOlderSaveIsTrackedAfterTheLoad()
        {
            Start();
            var manager = Project<AchievementManager>();
            var count = manager.Achievements.Count;
            // Type.ToString gives the full type name, which the save data keeps in its Type field.
            var older = typeof(BarrelHitAchievement).ToString(); // an achievement that the older save didn't know yet

            // The achievement is dropped from both the resettable and the permanent data, as if
            // the save came from before the achievement existed.
            manager.Load(manager.SaveResetable().Where(d => d.Type != older).ToArray(),
                manager.SavePermanent().Where(d => d.Type != older).ToArray(), false);

            // The non-null count equals the count before the load, so the load recreated the
            // filtered achievement instead of leaving a gap.
            Assert.Equal(count, manager.Achievements.Count(a => a != null));
            Assert.Contains(manager.Achievements, a => a is BarrelHitAchievement);
        }

        [Fact]
        public void AnAchievementThatTheGameNoLongerHasIsLeftOutOfTheLoadOfAnOlderSave()
        {
            Start();
            var manager = Project<AchievementManager>();
            var count = manager.Achievements.Count;
            // A type name that no class in the game carries.
            const string removed = "Achievements.RemovedAchievement";

            // The unknown entry goes into both lists. The manager must skip it, so the list length
            // stays unchanged.
            manager.Load(manager.SaveResetable().Append(new AchievementResetableData { Type = removed }).ToArray(),
                manager.SavePermanent().Append(new AchievementPermanentData { Type = removed }).ToArray(), false);

            Assert.Equal(count, manager.Achievements.Count);
        }

        [Fact]
        public void ARegionsQuestsAllCompletedGiveOneBackAtTheLoadEvenWithTheQuestPanelUpBeforeIt()
        {
            Start();
            var quests = Project<Quests.QuestManager>();
            var storage = Project<Quests.QuestFactory>().Storage;
            // Single throws unless exactly one quest asset lists Forest2 among its stages.
            var region = storage.QuestSettingAssets.Single(a => a.AvaliableStages.Contains(GameStage.Forest2));
            region.CompleteScene = "ForestBase"; // as the asset names the base where its quests are counted
            var ids = region.Quests.Select(q => storage.GetSettings(q.Type).ID).ToList();
            // The location and the panel signal are both set before the load, which is the order
            // the test name describes.
            Project<LocationManager>().CurrentGenerationType = "ForestBase";
            quests.OnUILoaded.OnNext(Unit.Default); // as a scene's quest panel signals at its start

            // Every quest id of the region is passed as completed in both the normal and the
            // permanent list.
            quests.Load(new Quests.QuestManager.PermanentQuestData { CompletedQuests = ids, CompletedQuestsPermanent = ids }, null);

            // Exactly one of the ids comes back as not completed, and it is recorded once under
            // ForestBase in deletedQuests.
            Assert.Single(ids, id => !quests.QuestIsCompleted(id));
            Assert.Single(quests.deletedQuests["ForestBase"]);
        }

        [Fact]
        public void EachDropChanceBlessingRaisesItsOwnChance()
        {
            Start();
            var project = ProjectContext.Instance.Container;
            // The player as its installer joins it: its blessings manager, which the blessings read from the player.
            var player = Project<PlayersSettings>().DefaultPlayer;
            // A child container of the project container, with the default player bound, lets
            // BlessingsManager be instantiated with that player injected.
            var scope = new DiContainer(project);
            scope.Bind<PlayerStateBehaviour>().FromInstance(player);
            var blessings = scope.Instantiate<BlessingsManager>();
            // The manager is set on the player's property through reflection, so blessings that
            // read it from the player find this instance.
            typeof(PlayerStateBehaviour).GetProperty(nameof(PlayerStateBehaviour.BlessingsManager)).SetValue(player, blessings);
            var storage = Project<BlessingStorage>();
            ((HealDropChenceBlessing.Settings)storage.GetSettings(typeof(HealDropChenceBlessing))).DropChence = 5;
            ((ArtifactFromMonsterChenceBlessing.Settings)storage.GetSettings(typeof(ArtifactFromMonsterChenceBlessing))).DropChence = 5;
            ((DoubleArtifactChenceBlessing.Settings)storage.GetSettings(typeof(DoubleArtifactChenceBlessing))).DropChence = 5;
            ((DoubleMoneyDropChenceBlessing.Settings)storage.GetSettings(typeof(DoubleMoneyDropChenceBlessing))).DropChence = 5;

            // Each of the four blessings is created by the factory after its DropChence was set to
            // 5.
            foreach (var type in new[] { typeof(HealDropChenceBlessing), typeof(ArtifactFromMonsterChenceBlessing), typeof(DoubleArtifactChenceBlessing), typeof(DoubleMoneyDropChenceBlessing) })
                blessings.Add(Project<BlessingFactory>().Create(type));

            // Artifact, double artifact and double money each equal their blessing's 5. Heal and
            // positive potion show 13 and 3, so each chance moves only with its own blessing.
            Assert.Equal(3, blessings.PositivePotionChence.Value);
            Assert.Equal(13, blessings.HealDropChence.Value);
            Assert.Equal(5, blessings.ArtifactFromMonsterChence.Value);
            Assert.Equal(5, blessings.DoubleArtifactChence.Value);
            Assert.Equal(5, blessings.DoubleMoneyDropChence.Value);
        }

        [Fact]
        public void TheTalentsPresetsKeyedByTheirPlayerTypeSurviveASaveAndARestart()
        {
            // One folder is kept for both boots, so the restart reads the file written here.
            var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            Start(data);
            var talents = Project<TalentManager>();
            talents.SavePreset(typeof(Warrior), new[] { "AxeTalent" });
            // Slot 1 carries only the talent data from talents.Save(). The other fields are zeros
            // and nulls.
            var game = new GameData(1,
                new ResettableGameData(1, 0, 0, "ForestBase", false, false, null, null, null, null),
                new PermanentGameData(0, null, -1, false, false, 0, talents.Save(), null, null, null, null, null, null, null, null, new StoryData()),
                UnityEngine.Application.version);
            Project<SaveManager>().SaveGameDataAsync(new SaveManager.SaveSettings(game, SaveManager.SaveType.Main));
            // Three steps give the asynchronous save time to reach the folder before the second
            // boot.
            Engine.Step(3);

            // The second boot on the same folder builds a new project container, so the data can
            // only come back from the file.
            Start(data);
            var loaded = Project<SaveManager>().LoadData();

            Assert.True(loaded.isDataOk);
            // The preset is read back under the Warrior type key, so the Type-keyed dictionary
            // survives the round trip.
            Assert.Equal(new[] { "AxeTalent" }, loaded.saveData.GameData[1].PermanentGameData.TalentData.CharactersPresets[typeof(Warrior)]);
        }
    }
}
