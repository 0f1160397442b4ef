/*
 * Plays the bases reached after a boss. Each test boots a new game into the hub through
 * EconomyPlay.Hub, moves the run to a base scene with ToBase, then acts on the fountain or a base
 * character through EconomyPlay.ActOn. It then checks the player's stats and improvements, the
 * amber the tests keep in the game manager's Progress, and the saved base data. The hub must be
 * booted first, because ToBase resolves its managers from the project container that the boot
 * makes. The player is taken again after every ToBase, since the tests treat it as a new object
 * after a restart.
 */
using System.Linq;
using Architecture;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The bases reached after a boss: the fountain and the blessing characters, played as the host starts the game.</summary>
    public class BasePlay
    {
        /// <summary>
        /// Evaluated on each access, so it always returns the container of the current
        /// ProjectContext.Instance and never one kept from an earlier boot.
        /// </summary>
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>A new game's run taken to the base given, as a boss's exit takes it there.</summary>
        internal static PlayerStateBehaviour ToBase(string scene)
        {
            // The location manager restarts the run into the scene, and 300 frames are stepped so
            // the restart can finish before the player is read.
            Project.Resolve<LocationManager>().RestartTo(scene);
            Engine.Step(300);
            return PlayerPlay.Player;
        }

        [Fact]
        public void TheFountainGivesItsPerkAndShowsUsedAfterARestartIntoTheSameBase()
        {
            EconomyPlay.Hub();
            var player = ToBase("ForestBase");
            // The maximum health before the fountain, which the perk's gain is measured against.
            var health = player.StatsManagerPlayer.Health.MaxValue.Value;

            EconomyPlay.ActOn(Object.FindObjectOfType<FountainOnBase>());

            Assert.Contains(player.RaceUpgradePerkManager.Improvements, p => p is Perks.HealthPerk);
            Assert.Equal(health + 30, player.StatsManagerPlayer.Health.MaxValue.Value); // the health perk's 30 a level
            // A second restart into the same base. The base remembers the fountain as used, so its
            // twinkle is off and acting on it adds nothing to the health read after the restart.
            player = ToBase("ForestBase");
            health = player.StatsManagerPlayer.Health.MaxValue.Value;
            var fountain = Object.FindObjectOfType<FountainOnBase>();
            // Each assert message joins Engine.Exceptions, so a failure also shows the exceptions
            // the engine caught.
            Assert.False(fountain.GetComponent<TwinklingSpriteEffect>().enabled, string.Join("\n", Engine.Exceptions));
            EconomyPlay.ActOn(fountain);
            Assert.Equal(health, player.StatsManagerPlayer.Health.MaxValue.Value);
        }

        [Fact]
        public void SilvanSellsABlessingForAmberOnceHisQuestIsCompletedAndIsUsedInThatBase()
        {
            EconomyPlay.Hub();
            Project.Resolve<Quests.QuestManager>().AddQuestToCompleted(nameof(FindSilvanQuest)); // the forest's side quest, done for its amber
            // One amber, so the purchase is expected to leave exactly 0.
            Project.Resolve<GameManager>().Progress.Value = 1;
            var player = ToBase("ForestBase");
            var game = Project.Resolve<GameManager>();

            EconomyPlay.ActOn(Object.FindObjectOfType<Brownies>()); // his quest not done: nothing to use
            Assert.Empty(Object.FindObjectsOfType<UI.Elements.UIBlessingElement>());
            EconomyPlay.ActOn(Object.FindObjectOfType<Silvan>());
            var offered = Object.FindObjectsOfType<UI.Elements.UIBlessingElement>();
            // The first offered blessing is selected through the event system, and Apply is tapped
            // as the UI's confirm. Then 3 frames let the purchase run.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(offered.First().gameObject);
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);

            Assert.Equal(0, game.Progress.Value);
            Assert.Single(player.BlessingsManager.Improvements);
            // SaveResettableBaseData records, for each base, which character types were used.
            // ForestBase's entry for Silvan must be true.
            Assert.True(player.SaveResettableBaseData().Single(d => d.BaseID == "ForestBase").UsedCharacters[typeof(Silvan)], string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void YagaRemovesTheRuneSetInTheWeaponForAmberAndLaysIt()
        {
            EconomyPlay.Hub();
            Project.Resolve<Quests.QuestManager>().AddQuestToCompleted(nameof(YagaHealthQuest)); // the health she asked for, given
            Project.Resolve<GameManager>().Progress.Value = 1;
            var player = ToBase("SwampBase");
            var game = Project.Resolve<GameManager>();
            var weapon = player.Inventory.PrimaryWeaponView.Value;
            // The swamp base, where Yaga stands.
            weapon.Slot.AddEffect(typeof(Effects.Concrete.FireEffect), 1); // a rune set in the weapon

            EconomyPlay.ActOn(Object.FindObjectOfType<Yaga>());
            var window = Object.FindObjectOfType<RunesRemoverWindow>();
            Assert.Equal(2, window.GetComponentsInChildren<RunesRemoverWindowElement>().Length); // the two hands
            Engine.Step(2);
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply);
            Engine.Step(3);

            // Removing the rune clears the weapon slot's effect key.
            Assert.Null(weapon.Slot.EffectKey);
            Assert.Equal(0, game.Progress.Value);
            // The removed rune is laid as a RuneView under the RunesPlace.
            var rune = Object.FindObjectOfType<RunesPlace>().GetComponentInChildren<Modifiers.Runes.RuneView>();
            Assert.True(rune != null, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void YagaRefusesAPlayerWithTooLittleHealthAndTakesTheBloodSheAsksFor()
        {
            EconomyPlay.Hub();
            var player = ToBase("SwampBase");
            var yaga = Object.FindObjectOfType<QuestableYaga>();
            var health = player.StatsManagerPlayer.Health;

            health.ChangeTo(20f, true); // no more than she asks for
            EconomyPlay.ActOn(yaga);
            // At 20 health she refuses, so no ask window is open.
            Assert.DoesNotContain(Object.FindObjectsOfType<AskWindow>(), w => w.IsOpened);
            Engine.Step(9 * 60); // her words on too little blood

            // Full health again: this time she asks, and Apply answers yes.
            health.ChangeTo(health.MaxValue.Value, true);
            EconomyPlay.ActOn(yaga);
            StandIn.Input.Tap(Project.Resolve<global::PlayerInput>().UI.Apply); // yes
            Engine.Step(3);
            // She takes 20 health. For example, a maximum of 100 leaves 80.
            Assert.Equal(health.MaxValue.Value - 20f, health.Value);
            Assert.True(Project.Resolve<Quests.QuestManager>().QuestIsCompleted(typeof(YagaHealthQuest)), string.Join("\n", Engine.Exceptions));
        }
    }
}
