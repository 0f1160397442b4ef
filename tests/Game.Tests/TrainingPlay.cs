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
    /// <summary>The hub's training corner, played as the host starts the game.</summary>
    public class TrainingPlay
    {
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>The player walks onto the object and presses the action button.</summary>
        private static void Use(Component target)
        {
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
            Engine.Step(60);
            Assert.True(trainer.inTraining, string.Join("\n", Engine.Exceptions));
            Assert.True(training.InDialogue);
            Assert.True(DialogueShown);

            // Fisher stops a training instead of opening the found items.
            Use(Object.FindObjectOfType<Fisher>());
            Assert.False(trainer.inTraining);
            Assert.False(training.InDialogue);
            Assert.False(DialogueShown);
            Assert.False(Object.FindObjectOfType<FoundedItemsWindow>()?.IsOpened ?? false);
        }

        [Fact]
        public void TheTabletOpensTheFoundItemsWindowWithTheArtifactsFoundMarked()
        {
            var hub = EconomyPlay.Hub();
            var resources = Project.Resolve<Managers.ResourcesManager>();
            var artifact = hub.Resolve<ArtifactItem.Factory>().Create(resources.Artifacts[nameof(Buffs.DamageByMaxHealthBuff)]);
            artifact.transform.position = PlayerPlay.Player.transform.position;
            Engine.Step(3);
            PlayerPlay.Hold("Player/Action", 1); // picked up: found
            Engine.Step(3);

            Use(Object.FindObjectOfType<BeachTablet>());

            var window = Object.FindObjectOfType<FoundedItemsWindow>();
            Assert.True(window != null && window.IsOpened, string.Join("\n", Engine.Exceptions));
            var elements = window.GetComponentsInChildren<UI.Elements.UIFoundedItemElement>();
            Assert.Equal(resources.Artifacts.Count, elements.Length);
            Assert.Equal(new[] { nameof(Buffs.DamageByMaxHealthBuff) }, elements.Where(e => e.IsFounded).Select(e => e.Id));
        }
    }
}
