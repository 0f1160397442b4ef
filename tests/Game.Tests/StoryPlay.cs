/*
 * Plays the story through the booted game with the helper drivers, checking what is shown and what
 * is recorded. A new game from save slot 1 must play the opening cutscene once, mark it shown, and
 * not play it again after saving and continuing. A base's story trigger must open its dialogue
 * once, record FirstYagaDialogue and stay silent on a second visit. With the gloves and Koshchei's
 * sword acted on, the forest base cat's dialogue and ask window must lead to the
 * NotDrunkWaterKillCat cutscene alone, then the player's Death state.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using StandIn;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The story's places as the host starts the game: the opening cutscene, the bases' story dialogues and the ending at the cat.</summary>
    public class StoryPlay
    {
        /// <summary>
        /// The project-wide container, where the managers that outlive scenes are resolved.
        /// </summary>
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>
        /// True when any dialogue view found is active in the hierarchy.
        /// </summary>
        private static bool DialogueShown() => Object.FindObjectsOfType<StoryDialoguesUIView>().Any(v => v.gameObject.activeInHierarchy);

        [Fact]
        public void ANewGameBeginsWithTheOpeningCutsceneOnce()
        {
            // The folder is kept so the second start at the end reopens the same save data.
            var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.IO.Path.GetRandomFileName());
            Host.Program.Boot(data);
            Engine.Step(90);
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SavesWindowPresenter>().Open();
            Engine.Step(3);
            // Single throws unless exactly one slot has id 1.
            Ui.Click(Object.FindObjectsOfType<SaveSlotUI>().Single(s => s.SlotId == 1).Button.gameObject);
            Engine.Step(200);

            var cutscene = Object.FindObjectsOfType<Cutscene>().SingleOrDefault(c => c.gameObject.activeInHierarchy);
            // On failure, the message lists the exceptions the engine caught during the frames.
            Assert.True(cutscene != null, string.Join("\n", Engine.Exceptions));
            Assert.True(Project.Resolve<CutsceneManager>().CutsceneWasShowed(StoryKeyStorage.VideoKeys.FirstVideo));
            PlayerPlay.SkipCutscene();
            Assert.False(cutscene.gameObject.activeInHierarchy);
            // Five frames are stepped after SaveAsync so the save is written before the game
            // starts again from the same folder.
            Project.Resolve<GameManager>().SaveAsync();
            Engine.Step(5);

            EconomyPlay.Hub(data); // slot 1 continues the saved game
            // Reloading a save that already holds the cutscene's key must not bring it back.
            Assert.DoesNotContain(Object.FindObjectsOfType<Cutscene>(), c => c.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ABasesStoryDialogueIsShownOnceAndNotAtTheNextVisit()
        {
            EconomyPlay.Hub();
            var player = BasePlay.ToBase("SwampBase");
            // Placing the player on the trigger, then stepping three frames, is what fires it.
            player.transform.position = Object.FindObjectOfType<StoryTrigger>().transform.position;
            Engine.Step(3);
            Assert.True(DialogueShown(), string.Join("\n", Engine.Exceptions));
            EconomyPlay.Apply(); // the phrase written at once
            EconomyPlay.Apply(); // closed
            Assert.False(DialogueShown());
            // The dialogue's key must be recorded, and that record is what blocks the second
            // visit.
            Assert.True(Project.Resolve<StoryDialoguesController>().CutsceneWasShowed(StoryKeyStorage.DialoguesKeys.FirstYagaDialogue));

            // A second trip to the same base, walking onto the same trigger.
            player = BasePlay.ToBase("SwampBase");
            player.transform.position = Object.FindObjectOfType<StoryTrigger>().transform.position;
            Engine.Step(3);
            Assert.False(DialogueShown());
        }

        [Fact]
        public void TheEndingChosenAtTheCatWithKoshcheisSwordPlaysItsCutsceneAndKillsThePlayer()
        {
            var hub = EconomyPlay.Hub();
            var artifacts = Project.Resolve<ResourcesManager>().Artifacts;
            EconomyPlay.ActOn(hub.Resolve<ArtifactItem.Factory>().Create(artifacts[nameof(LatexGloves)])); // the gloves that hold the sword
            EconomyPlay.ActOn(hub.Resolve<ArtifactItem.Factory>().Create(artifacts[nameof(KoshcheiSword)]));
            var player = BasePlay.ToBase("ForestBase");
            var shown = new List<string>();
            // Every cutscene key is collected in order from here on, so the assertion below also
            // proves no other cutscene played.
            Project.Resolve<CutsceneManager>().onShowCutscene.Subscribe(shown.Add);
            Assert.True(DialogueShown(), string.Join("\n", Engine.Exceptions)); // the cat's final dialogue
            // Two applies, as with the swamp dialogue: one writes the phrase at once, one closes
            // it.
            EconomyPlay.Apply();
            EconomyPlay.Apply();

            EconomyPlay.ActOn(Object.FindObjectOfType<Actors.NPC.ForestBase.Cat>()); // the ask window: the cat's end or the wood's
            Assert.True(Object.FindObjectOfType<AskWindow>().IsOpened, string.Join("\n", Engine.Exceptions));
            EconomyPlay.Apply(); // yes: the cat's
            Assert.Equal(new[] { StoryKeyStorage.VideoKeys.NotDrunkWaterKillCat }, shown);
            PlayerPlay.SkipCutscene();
            // Skipping the ending's cutscene must leave the player in the state with id "Death".
            Assert.Equal("Death", player.CurrentState.Value.Id);
        }
    }
}
