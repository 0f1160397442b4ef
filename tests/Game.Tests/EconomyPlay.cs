/*
 * Boots the host into a new save, walks into the hub or the forest, and plays the economy through
 * simulated input: picking up artifacts, buying from the trader, upgrading at blacksmiths, buying
 * blessings and talents, setting runes, opening chests and drinking potions. Hub gives each call a
 * fresh data folder unless one is passed, so passing the same folder twice continues the saved
 * game. ActOn moves a target onto the player and then presses the action button. Apply taps the UI
 * Apply instead, for open windows. Prefabs from Host.Economy are instantiated through a Zenject
 * container so that their injected fields get filled, and Engine.Exceptions is joined into
 * assertion messages so that a failure shows what threw.
 */
using System.IO;
using System.Linq;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The economy's jobs played in the hub as the host starts it: items picked up, bought and achievements completed.</summary>
    public class EconomyPlay
    {
        /// <summary>A new game in save slot 1, in the hub: the hub's scene container.</summary>
        internal static DiContainer Hub(string dataFolder = null)
        {
            // Without a dataFolder, each call gets its own random temporary folder, so every test
            // starts a new game; the restart tests pass the same folder again to reopen their
            // save.
            Host.Program.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(90); // the menu shown a moment (1.5 s) before a slot is chosen, as a player does
            // This resolves from the menu's scene context; the three steps that follow let the
            // saves window show before slot 1 is chosen.
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SavesWindowPresenter>().Open();
            Engine.Step(3);
            PlayerPlay.ChooseSlot1();
            // The scene context is looked up again after the slot is chosen because the scene is
            // now the hub, so the returned container is the hub's and not the menu's.
            return Object.FindObjectOfType<SceneContext>().Container;
        }

        /// <summary>
        /// This is resolved on every read, so after a second Hub boot it returns the new player and
        /// not the old one.
        /// </summary>
        private static PlayerStateBehaviour Player => ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;

        /// <summary>The player acts on what it stands on, as a press of the action button does.</summary>
        internal static void ActOn(Component item)
        {
            // Items and actionables are 1 x 1 triggers, so placing the target on the player makes
            // them overlap; the three steps let the overlap register before the press.
            item.transform.position = Player.transform.position;
            Engine.Step(3);
            var action = ProjectContext.Instance.Container.Resolve<global::PlayerInput>().FindAction("Player/Action");
            // Press, one step, then release, so the action is seen across separate frames; the
            // last two steps let its result, such as a destroyed item or an open window, take
            // effect.
            StandIn.Input.Press(action);
            Engine.Step();
            StandIn.Input.Release(action);
            Engine.Step(2);
        }

        [Fact]
        public void AnArtifactPickedUpChangesItsStat()
        {
            var hub = Hub();
            // The artifact is looked up by the buff's class name, since Economy.Make gives each
            // artifact its buff's name as its id.
            var settings = ProjectContext.Instance.Container.Resolve<ResourcesManager>().Artifacts[nameof(Buffs.DamageByMaxHealthBuff)];
            var damage = Player.StatsManagerPlayer.Damage.Value;

            var item = hub.Resolve<ArtifactItem.Factory>().Create(settings);
            ActOn(item);

            // Unity's overloaded equality makes a destroyed object equal null, so this checks that
            // the pickup consumed the item.
            Assert.True(item == null, string.Join("\n", Engine.Exceptions));
            Assert.Contains(Player.ArtifactManager.Improvements, a => a.ResourceId == nameof(Buffs.DamageByMaxHealthBuff));
            // The comparison is to 3 decimal places, so float rounding in damage times 1.2 does
            // not fail it.
            Assert.Equal(damage * 1.2f, Player.StatsManagerPlayer.Damage.Value, 3);
        }
    

        [Fact]
        public void AnAchievementCompletedShowsItsPopupAndGivesItsReward()
        {
            var hub = Hub();
            var game = ProjectContext.Instance.Container.Resolve<Architecture.GameManager>();
            var reputation = game.Exp.Value;

            // Picking up an artifact is what completes the achievement; the 30 steps give its
            // popup time to show.
            ActOn(hub.Resolve<ArtifactItem.Factory>().Create(ProjectContext.Instance.Container.Resolve<ResourcesManager>().Artifacts[nameof(Buffs.DamageByMaxHealthBuff)]));
            Engine.Step(30);

            // Single fails if no popup is active or more than one is.
            var popup = Object.FindObjectsOfType<UI.Elements.UIAchievementPopup>().Single(p => p.gameObject.activeInHierarchy);
            // The id has no number because Economy.Make names an achievement's first output after
            // its declaring class alone.
            Assert.Equal(nameof(Achievements.ArtifactAchievement), popup.Output.Id);
            // This is the 10 reputation that Economy.Make gives every output, read here as
            // game.Exp.
            Assert.Equal(reputation + 10, game.Exp.Value);
        }
    

        [Fact]
        public void AnItemIsBoughtFromTheTraderForCoinsAndRefusedWithoutEnough()
        {
            // Hub() runs before Trader() because it is the call's receiver, so the player exists
            // when the slot's locker reads it on injection.
            var slot = Hub().InstantiatePrefab(Host.Economy.Trader()).GetComponent<Assets.Scripts.Shop.ShopSlotArtifact>();
            Engine.Step(2);
            // This keeps the Score value itself, so setting coins.Value later changes the player's
            // coins.
            var coins = Player.StatsManagerPlayer.Score;
            var price = slot.GetComponent<Assets.Scripts.Shop.ShopSlotLocker>().Price; // a new game's difficulty and stage add nothing

            ActOn(slot);
            // A new game's coins don't cover the price, so the first press buys nothing and the
            // slot stays unpurchased.
            Assert.Empty(Player.ArtifactManager.Improvements);
            Assert.False(slot.Purchased);

            coins.Value = 1000;
            ActOn(slot);

            Assert.True(slot.Purchased, string.Join("\n", Engine.Exceptions));
            // Only the price is taken: 1000 minus price.
            Assert.Equal(1000 - price, coins.Value);
            Assert.Single(Player.ArtifactManager.Improvements);
        }

        [Fact]
        public void TheTradersArtifactsAreAllTheUnlockedOnesEachOnce()
        {
            var factory = Hub().Resolve<ArtifactItem.Factory>();
            var unlocked = ProjectContext.Instance.Container.Resolve<UnlockManager>().UnlockedData;
            // Union drops keys that are both started and unlocked, so count is the number of
            // distinct artifacts on offer.
            var count = unlocked.StartedArtifactsKeys.Union(unlocked.UnlockedArtifactsKeys).Count();

            // CreateUnique runs count times; if any artifact came twice before the set was used
            // up, the distinct count below would fall short.
            var sold = Enumerable.Range(0, count).Select(_ => factory.CreateUnique().Artifact.ResourceId).ToList();

            Assert.Equal(count, sold.Distinct().Count());
        }

        /// <summary>A blacksmith's prefab laid in the forest's first room, as a point of interest lays it.</summary>
        private static T Blacksmith<T>() where T : Component =>
            Object.FindObjectOfType<SceneContext>().Container.InstantiatePrefab(Host.Economy.Upgrader(typeof(T))).GetComponent<T>();

        internal static void Apply()
        {
            // This taps the UI map's Apply for an open window, unlike ActOn, which presses the
            // player's action in the world.
            StandIn.Input.Tap(ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);
        }

        [Fact]
        public void AWeaponIsUpgradedForCoinsAtTheBlacksmithsWindowAndRefusedWithoutEnough()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var weapon = player.Inventory.PrimaryWeaponView.Value;
            var coins = player.StatsManagerPlayer.Score;
            // 50 is below the 100 that level 2 costs, so the first Apply must be refused.
            coins.Value = 50;

            ActOn(Blacksmith<Blessings.WeaponUpgrader>()); // the window opens on the primary hand; its level 2 costs 100
            var window = Object.FindObjectOfType<UI.Windows.UpgradeWeaponWindow>();
            Apply();
            // A refused purchase leaves the window open, with coins and level unchanged.
            Assert.True(window.IsOpened, string.Join("\n", Engine.Exceptions));
            Assert.Equal(50, coins.Value);
            Assert.Equal(1, weapon.Level);

            // With 150 coins, level 2 is bought: 150 - 100 = 50 left, and a successful upgrade
            // closes the window.
            coins.Value = 150;
            Apply();
            Assert.Equal(50, coins.Value);
            Assert.Equal(2, weapon.Level);
            Assert.False(window.IsOpened);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnUltimateIsUpgradedForCoinsAtTheBlacksmithsWindowAndRefusedWithoutEnough()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var coins = player.StatsManagerPlayer.Score;
            coins.Value = 50;

            ActOn(Blacksmith<Blessings.UltimateUpgrader>()); // the window offers upgrades of the ultimate's values; level 2 costs 100
            var window = Object.FindObjectOfType<UI.Windows.UpgradeUltimateWindow>();
            Apply();
            Assert.True(window.IsOpened, string.Join("\n", Engine.Exceptions));
            Assert.Equal(50, coins.Value);
            // The ultimate's level is read from the UltimateManager, not from the weapon.
            Assert.Equal(1, player.UltimateManager.Level);

            coins.Value = 150;
            Apply();
            Assert.Equal(50, coins.Value);
            Assert.Equal(2, player.UltimateManager.Level);
            Assert.False(window.IsOpened);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AHandIsUpgradedForCoinsAtTheHandUpgraderAgainAndAgainAndRefusedWithoutEnough()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var weapon = player.Inventory.PrimaryWeaponView.Value;
            var coins = player.StatsManagerPlayer.Score;
            // Only the player's own context binds the inventory that the upgrader asks for, so that context makes it, in the room.
            var upgrader = player.GetComponent<GameObjectContext>().Container.InstantiatePrefab(Host.Economy.Upgrader(typeof(Assets.Scripts.Shop.HandUpgrager)),
                GameObject.Find("Main").transform).GetComponent<Assets.Scripts.Shop.HandUpgrager>();
            coins.Value = 50;

            ActOn(upgrader); // 100 a level: level 2 costs 100, level 3 costs 200
            Assert.Equal(50, coins.Value);
            Assert.Equal(1, weapon.Level);

            // 350 covers levels 2 and 3 (100 + 200 = 300), leaving 50; acting twice works because
            // Economy.Upgrader sets isOneTimeActive to false for this upgrader.
            coins.Value = 350;
            ActOn(upgrader);
            ActOn(upgrader);
            Assert.Equal(50, coins.Value);
            Assert.Equal(3, weapon.Level);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ABlessingBoughtForAmberAtTheStoneRaisesItsOwnChance()
        {
            Hub();
            var game = ProjectContext.Instance.Container.Resolve<Architecture.GameManager>();
            // Progress is the currency the stone spends; the asserts expect it to go from 1 to 0
            // for one blessing.
            game.Progress.Value = 1;
            var heal = Player.BlessingsManager.HealDropChence.Value;

            ActOn(Object.FindObjectOfType<Blessings.BlessingStone>());
            var offered = Object.FindObjectsOfType<UI.Elements.UIBlessingElement>();
            // The asserts expect the first element found to be the heal blessing, the first of the
            // four types that Economy.Hub gives the stone.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(offered.First().gameObject);
            StandIn.Input.Tap(ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);

            // Four is the number of blessing types in the stone's offer built by Economy.Hub.
            Assert.Equal(4, offered.Length);
            Assert.Equal(0, game.Progress.Value);
            // The chance rises by the 5 that Economy.Make sets on each DropChence field; the money
            // chance staying 0 shows that only the chosen blessing rose.
            Assert.Equal(heal + 5, Player.BlessingsManager.HealDropChence.Value);
            Assert.Equal(0, Player.BlessingsManager.DoubleMoneyDropChence.Value);
        }

        [Fact]
        public void TheCallBoardActedOnListsTheAchievements()
        {
            Hub();
            var achievements = ProjectContext.Instance.Container.Resolve<Achievements.AchievementManager>().Achievements;

            ActOn(Object.FindObjectOfType<Blessings.CallBoardOpener>());

            var window = Object.FindObjectOfType<UI.Windows.CallboardWindow>();
            Assert.True(window != null && window.gameObject.activeInHierarchy, string.Join("\n", Engine.Exceptions));
            // One element is expected per output, not per achievement; inactive elements are
            // counted too, because true is passed.
            Assert.Equal(achievements.Sum(a => a.AchievementOutputs.Count()), window.GetComponentsInChildren<UI.Elements.UIAchievementElement>(true).Length);
        }

        [Fact]
        public void ATalentAndALineAreBoughtForReputationAtTheUpgradeTreeAndSurviveARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            Hub(data);
            var game = ProjectContext.Instance.Container.Resolve<Architecture.GameManager>();
            var talents = ProjectContext.Instance.Container.Resolve<TalentManager>();
            var ui = ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI;
            // 50 is below the first level's 100, so the first Additional tap is refused.
            game.Exp.Value = 50;

            // The window selects its first talent (a new game holds the first line's at level 0); its first level costs 100.
            ActOn(Object.FindObjectOfType<Custom.UpgradeTree>());
            var talent = talents.AllTalents.Keys.First().Name;
            // Additional buys a level of the selected talent, while Apply acts on a selected line
            // or chooses a talent.
            StandIn.Input.Tap(ui.Additional);
            Engine.Step(3);
            Assert.Equal(50, game.Exp.Value);
            Assert.Equal(0, talents.GetTalent(talent).GetTalentData().Level);

            game.Exp.Value = 750;
            StandIn.Input.Tap(ui.Additional);
            Engine.Step(3);
            // 750 - 100 = 650 after one level.
            Assert.Equal(650, game.Exp.Value);
            Assert.Equal(1, talents.GetTalent(talent).GetTalentData().Level);

            // The next line, still locked, costs 600.
            var line = Object.FindObjectsOfType<TalentLineLock>().Single(l => l.Line.Level == 2);
            var bought = line.Line.TalentsSettings.Select(t => t.Name).ToList();
            // The names are taken before buying, and none of them may be owned yet.
            Assert.DoesNotContain(bought, talents.HasTalent);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(line.gameObject);
            StandIn.Input.Tap(ui.Apply);
            Engine.Step(3);

            // 650 - 600 = 50 after the line.
            Assert.Equal(50, game.Exp.Value);
            Assert.Equal(2, talents.Level);
            Assert.All(bought, t => Assert.True(talents.HasTalent(t)));
            Assert.Empty(Engine.Exceptions);

            Hub(data); // the tree saved the game; slot 1 continues it
            talents = ProjectContext.Instance.Container.Resolve<TalentManager>();
            Assert.Equal(50, ProjectContext.Instance.Container.Resolve<Architecture.GameManager>().Exp.Value);
            Assert.Equal(2, talents.Level);
            Assert.All(bought, t => Assert.True(talents.HasTalent(t)));
            // The first talent's level 1 also survives the restart, not only the line.
            Assert.Equal(1, talents.GetTalent(talent).GetTalentData().Level);
        }
    
        [Fact]
        public void ABoughtTalentChosenWithApplyActsOnThePlayerAndIsKeptAfterARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            Hub(data);
            var ui = ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI;
            ProjectContext.Instance.Container.Resolve<Architecture.GameManager>().Exp.Value = 700;
            // Max health is read before the talent is chosen; the assert below expects 20 more
            // after two levels.
            var health = Player.StatsManagerPlayer.Health.MaxValue.Value;

            ActOn(Object.FindObjectOfType<Custom.UpgradeTree>());
            var view = Object.FindObjectsOfType<TalentView>().Single(v => v.Settings is Talents.MaxHPTalent.Settings);
            // its line opened, as the line's lock button does (the lines follow the talents' order in the build)
            ProjectContext.Instance.Container.Resolve<TalentManager>().Unlock(view.Line.TalentsSettings, 0, view.Line.Level);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(view.gameObject);
            StandIn.Input.Tap(ui.Additional); // bought: level 1
            Engine.Step(3);
            StandIn.Input.Tap(ui.Additional); // and level 2
            Engine.Step(3);
            StandIn.Input.Tap(ui.Apply); // chosen
            Engine.Step(3);
            StandIn.Input.Tap(ui.Close);
            Engine.Step(3);

            Assert.Equal(health + 20, Player.StatsManagerPlayer.Health.MaxValue.Value); // its 10 a level
            Hub(data); // slot 1 continues the saved game
            // The preset is keyed by the player's class and holds the names of the chosen talents.
            var preset = ProjectContext.Instance.Container.Resolve<TalentManager>().TalentData.CharactersPresets[Player.GetType()];
            Assert.Contains(view.Settings.Name, preset);
            StandIn.Input.Tap(ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI.Apply); // the class kept at the camp, where a continued game starts
            Engine.Step(60);
            ActOn(Object.FindObjectOfType<Custom.UpgradeTree>());
            var shown = Object.FindObjectsOfType<TalentView>().Single(v => v.Settings is Talents.MaxHPTalent.Settings);
            // The slider is a private field, so it is read by reflection; Economy.Hub gives each
            // view this slider.
            var slider = (UnityEngine.UI.Slider)typeof(TalentView).GetField("slider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shown);
            Assert.Equal(2, slider.value); // its level, above the slider's first maximum
        }

        [Fact]
        public void AFireRuneSetIntoTheWeaponBurnsTheEnemyItHits()
        {
            var player = PlayerPlay.ToForest("Warrior");
            // The factory makes a fire rune; picking it up and then tapping Apply sets it into the
            // weapon.
            var rune = Object.FindObjectOfType<SceneContext>().Container.Resolve<Modifiers.Runes.RuneView.Factory>().CreateConcreteRune(typeof(Effects.Concrete.FireEffect));
            ActOn(rune);
            StandIn.Input.Tap(ProjectContext.Instance.Container.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);

            var weapon = player.Inventory.ActiveEquipmentViews.First(v => v is WeaponView);
            Assert.True(rune == null, string.Join("\n", Engine.Exceptions));
            // The weapon's slot now carries the fire effect as its key.
            Assert.Equal(typeof(Effects.Concrete.FireEffect), weapon.Slot.EffectKey);

            var enemy = PlayerPlay.EnemyAhead(1f);
            PlayerPlay.Hold("Player/Attack", 2);
            Engine.Step(20);
            var health = enemy.StatsManager.Health.Value;
            // Health below its maximum shows that the held attack hit before the fire is tested.
            Assert.True(health < enemy.StatsManager.Health.MaxValue.Value);
            enemy.transform.position += Vector3.right * 20; // out of the swing's reach: only the fire hurts it now
            // 70 steps is just over a second at the 90-steps-for-1.5 s rate, inside the 3 s burn
            // that Economy.Make gives the fire effect, so any further loss comes from the fire.
            Engine.Step(70);
            Assert.True(enemy.StatsManager.Health.Value < health, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void AChestInACastleRoomActedOnOpensAndDropsAPotionAnArtifactOrARune()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            ProjectContext.Instance.Container.Resolve<LocationManager>().RestartTo("CastleGeneration");
            Engine.Step(60);
            var chest = Object.FindObjectsOfType<Custom.ChestLoot>().Single(); // the first room (three slots in all) has no point of interest
            // Before it is opened, the chest holds no item.
            Assert.Empty(chest.GetComponentsInChildren<ArtifactItem>());

            ActOn(chest);

            // Potions count as ArtifactItem here, since Economy.Items reads the potion prefabs
            // through that type.
            Assert.True(chest.GetComponentsInChildren<Component>().Any(c => c is ArtifactItem || c is Modifiers.Runes.RuneView), string.Join("\n", Engine.Exceptions));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AHealthPotionDrunkHealsAndShowsItsText()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var potion = Object.FindObjectOfType<SceneContext>().Container.Resolve<PositivePotion.Factory>().Create();
            var buff = potion.Artifact.Buffs.OfType<Buffs.PositiveChangeValueBuff>().Single();
            ((Buffs.PositiveChangeValueBuff.Data)buff.SavableData).PotionType = Buffs.RandomChangeValueBuff.PotionType.Health;
            // Health is lowered first so that the heal has room to show.
            player.StatsManagerPlayer.Health.ChangeAt(-50, true);
            var health = player.StatsManagerPlayer.Health.Value;

            ActOn(potion);

            Assert.True(potion == null, string.Join("\n", Engine.Exceptions));
            Assert.Equal(health + 15, player.StatsManagerPlayer.Health.Value); // the positive potion's 15%
            // At least one potion text must be active after drinking.
            Assert.Contains(Object.FindObjectsOfType<PotionText>(), t => t.gameObject.activeInHierarchy);
        }
}
}
