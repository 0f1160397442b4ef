using System.IO;
using System.Linq;
using Architecture;
using StandIn;
using UI.Windows;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The hub's training corner and the cutscenes, played as the host starts the game.</summary>
    public class TrainingPlay
    {
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>The player walks onto the object and presses the action button.</summary>
        private static void Use(Component target)
        {
            // Frames after the move so the object sees the player in reach before the action is
            // pressed.
            PlayerPlay.Player.transform.position = target.transform.position;
            Engine.Step(3);
            PlayerPlay.Hold("Player/Action", 1);
            Engine.Step(2);
        }

        private static bool DialogueShown => Object.FindObjectsOfType<DialogueUI>().Any(d => d.gameObject.activeInHierarchy);

        [Fact]
        public void TheDummysDialogueStartsTheClasssTrainingAndFisherStopsIt()
        {
            EconomyPlay.Hub();
            var trainer = Object.FindObjectOfType<Dealer>();
            var training = Project.Resolve<TrainingDialogueController>();

            Use(Object.FindObjectOfType<TrainingDummyDialogue>());
            // Frames for the training and its dialogue to begin before they are checked.
            Engine.Step(60);
            Assert.True(trainer.inTraining, string.Join("\n", Engine.Exceptions));
            Assert.True(training.InDialogue);
            Assert.True(DialogueShown);

            // Fisher stops a training instead of opening the found items.
            Use(Object.FindObjectOfType<Fisher>());
            Assert.False(trainer.inTraining);
            Assert.False(training.InDialogue);
            Assert.False(DialogueShown);
            // The window may not exist at all; a missing window counts as not opened.
            Assert.False(Object.FindObjectOfType<FoundedItemsWindow>()?.IsOpened ?? false);
        }

        [Fact]
        public void TheTabletOpensTheFoundItemsWindowWithTheArtifactsFoundMarked()
        {
            var hub = EconomyPlay.Hub();
            var resources = Project.Resolve<Managers.ResourcesManager>();
            // The artifact is made at the player's place and picked up, which is what marks it
            // found.
            var artifact = hub.Resolve<ArtifactItem.Factory>().Create(resources.Artifacts[nameof(Buffs.DamageByMaxHealthBuff)]);
            artifact.transform.position = PlayerPlay.Player.transform.position;
            Engine.Step(3);
            PlayerPlay.Hold("Player/Action", 1); // picked up: found
            Engine.Step(3);

            Use(Object.FindObjectOfType<BeachTablet>());

            var window = Object.FindObjectOfType<FoundedItemsWindow>();
            Assert.True(window != null && window.IsOpened, string.Join("\n", Engine.Exceptions));
            var elements = window.GetComponentsInChildren<UI.Elements.UIFoundedItemElement>();
            // One element per known artifact, found or not.
            Assert.Equal(resources.Artifacts.Count, elements.Length);
            // Only the artifact picked up above is marked found.
            Assert.Equal(new[] { nameof(Buffs.DamageByMaxHealthBuff) }, elements.Where(e => e.IsFounded).Select(e => e.Id));
        }

        [Fact]
        public void ASlotsCutsceneIsShownOnceAndNotAgainAfterASaveAndARestart()
        {
            // The same data folder serves all three boots, so the save carries the slot and the
            // cutscene's record.
            var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            EconomyPlay.Hub(data);
            var game = Project.Resolve<GameManager>();
            // The added slot, once saved, is what makes the first slot's cutscene play at the next
            // boot.
            game.CurrentPlayerSlots.Value += 1; // a character slot, as an achievement's slot reward adds it
            game.SaveAsync();
            Engine.Step(5);

            EconomyPlay.Hub(data); // slot 1 continues the saved game: the first slot's cutscene plays
            var cutscene = Object.FindObjectsOfType<Cutscene>().SingleOrDefault(c => c.gameObject.activeInHierarchy);
            Assert.True(cutscene != null, string.Join("\n", Engine.Exceptions));
            Assert.True(Project.Resolve<CutsceneManager>().CutsceneWasShowed(StoryKeyStorage.VideoKeys.FirstSlot));
            var apply = Project.Resolve<global::PlayerInput>().UI.Apply;
            StandIn.Input.Tap(apply); // any button: the skip is offered
            Engine.Step(60);
            // A second tap is needed: the first only offers the skip.
            StandIn.Input.Tap(apply); // skipped
            Engine.Step(120);
            Assert.False(cutscene.gameObject.activeInHierarchy);
            // The character is chosen before saving, so the save is made with the cutscene
            // finished.
            StandIn.Input.Tap(apply); // the camp's character chosen
            Engine.Step(3);
            Project.Resolve<GameManager>().SaveAsync();
            Engine.Step(5);

            EconomyPlay.Hub(data);
            Assert.DoesNotContain(Object.FindObjectsOfType<Cutscene>(), c => c.gameObject.activeInHierarchy);
        }
    }
}
