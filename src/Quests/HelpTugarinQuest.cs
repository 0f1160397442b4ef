/*
 * Runs a side quest in which the player meets Tugarin, defeats ghosts in marked rooms and returns
 * for a reward. SetQuestToMap marks random quest rooms. Each Apply chooses the spawn input for the
 * current quest room, subscribes to ghost and Tugarin actions, and flags Tugarin as shown. The
 * ghost count and talk flags live in the resettable data, so UpdateTitle and the Tugarin handler
 * read the same progress. Completion happens in the gratitude dialogue's callback once enough
 * ghosts are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Lean.Localization;
using Managers;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Quests
{
    public class HelpTugarinQuest : Quest<HelpTugarinQuest.Settings, HelpTugarinQuest.ResettableData>
    {
        private PlayerStateBehaviour player;
        private DialogueController dialogueController;
        private QuestManager questManager;

        private string[] LocalizatonStartDialogueKey;
        private string[] LocalizatonGratitudeKey;

        public HelpTugarinQuest(Settings settings, ResettableData questData, DialogueController dialogueController,
            QuestManager questManager) : base(settings, questData)
        {
            this.dialogueController = dialogueController;
            this.questManager = questManager;
            // One room more than the ghost target: with GhostCountRequested 3, four rooms are
            // marked.
            ResettableQuestData.RoomsCount = QuestSettings.GhostCountRequested + 1;
        }

        public override void UpdateTitle()
        {
            // The title goes through three stages: the quest name, then ghost progress such as
            // "text: 2/3" once Tugarin was shown, then the return text when the count equals the
            // target, which also replays the animated UI status.
            var title = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) + "";
            if (ResettableQuestData.TugarinWasShowed)
                title = $"{LocalizationManager.GetText(QuestSettings.LocalizatonKillGhostKey)}: {ResettableQuestData.GhostCount}/{QuestSettings.GhostCountRequested}";
            if (ResettableQuestData.GhostCount == QuestSettings.GhostCountRequested)
            {
                onUI.OnNext(QuestStatus.ShowWithAnimation);
                title = LocalizationManager.GetText(QuestSettings.LocalizatonReturnToTugarin) + "";
            }

            questTitle.Value = title;
        }

        protected override void GetDialoguesKeys()
        {
            // Keys are gathered under these paths, and the dialogue builders later pick one of
            // them at random.
            LocalizatonStartDialogueKey = GetKeys("HelpTugarinQuest/Dialogue/StartDialogue");
            LocalizatonGratitudeKey = GetKeys("HelpTugarinQuest/Dialogue/Gratitude");
            base.GetDialoguesKeys();
        }

        public override void Apply(PlayersManager playersManager)
        {
            base.Apply(playersManager);
            player = playersManager.Player;
            // Cleared first, so rooms that are not quest rooms request no special spawn.
            ResettableQuestData.MapGraphInputId = "";

            // TugarinWasShowed is set at the end of every Apply, so only the first call can pick
            // the settings' input id; quest rooms in later calls get "Ghost".
            if (player.MapData.CurrentRoom.IsQuestRoom && !ResettableQuestData.TugarinWasShowed)
            {
                ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
            }

            if (player.MapData.CurrentRoom.IsQuestRoom && ResettableQuestData.TugarinWasShowed)
            {
                ResettableQuestData.MapGraphInputId = "Ghost";

                // First() ends this subscription after one ghost action, so each application
                // counts at most one ghost toward the target.
                player.OnObjectAction.Where(x => x is TugarinsPechenegGhost).Select(x => x as TugarinsPechenegGhost).First().Subscribe(_ =>
                {
                    ResettableQuestData.GhostCount++;
                    UpdateTitle();
                    onUI.OnNext(QuestStatus.ShowWithoutAnimation);
                }).AddTo(disposable);
            }


            player.OnObjectAction.Where(x => x is QuestableTugarin).Select(x => x as QuestableTugarin).Subscribe(tugarin =>
            {
                // The start dialogue plays once per quest data; WasTalk is set as soon as the
                // dialogue starts, not when it ends.
                if (!ResettableQuestData.WasTalk)
                {
                    dialogueController.StartDialogue(CreateStartDialogue(), tugarin.DiapogueTextPosition, player, () =>
                    {
                        onUI.OnNext(QuestStatus.ShowWithAnimation);
                        UpdateTitle();
                    });
                    ResettableQuestData.WasTalk = true;
                }

                // The quest manager check stops the gratitude dialogue from playing again once
                // this quest type is recorded as completed.
                if (ResettableQuestData.GhostCount >= QuestSettings.GhostCountRequested && !questManager.QuestIsCompleted(GetType()))
                {
                    dialogueController.StartDialogue(CreateGratitudeDialogue(), tugarin.DiapogueTextPosition, player, () =>
                    {
                        CompleteQuest();
                        // Amber is dropped from Tugarin using the vector toward the player, and
                        // interaction with Tugarin is then turned off.
                        DropAmber(tugarin.transform, player.transform.position - tugarin.transform.position);
                        tugarin.EnableInteract(false);
                    });
                }
            }).AddTo(disposable);
            
            ResettableQuestData.TugarinWasShowed = true;
        }

        private Queue<Phrase> CreateStartDialogue()
        {
            Queue<Phrase> dialogues = new Queue<Phrase>();
            // The phrase advances after a six-second timer that emits true.
            var tick = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);

            // The random key is chosen inside the delegate, each time Phrase evaluates it.
            var phrase = new Phrase(() => LocalizationManager.GetText(LocalizatonStartDialogueKey.GetRandomElement()), tick);
            dialogues.Enqueue(phrase);

            return dialogues;
        }

        private Queue<Phrase> CreateGratitudeDialogue()
        {
            Queue<Phrase> dialogues = new Queue<Phrase>();
            var tick = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);

            var phrase = new Phrase(() => LocalizationManager.GetText(LocalizatonGratitudeKey.GetRandomElement()), tick);
            dialogues.Enqueue(phrase);

            return dialogues;
        }

        public override void SetQuestToMap(InsaneScatterbrain.MapGraph.MapRoom[] rooms)
        {
           
            var markedRooms = new List<InsaneScatterbrain.MapGraph.MapRoom>();

            // Rooms already marked are excluded, so RoomsCount distinct rooms are chosen at
            // random.
            for (var i = 0; i < ResettableQuestData.RoomsCount; i++)
            {
                var room = rooms.Where(x => !markedRooms.Contains(x)).GetRandomElement();
                markedRooms.Add(room);
                room.IsQuestRoom = true;
            }
        }

        [Serializable]
        public class Settings : Quests.Settings
        {
            public int GhostCountRequested;
            [LeanTranslationName] 
            public string LocalizatonKillGhostKey;
            [LeanTranslationName] 
            public string LocalizatonReturnToTugarin;
        }

        [Serializable]
        public class ResettableData : Quests.ResettableData
        {
            public bool TugarinWasShowed;
            public bool WasTalk;
            public int GhostCount;
            public bool WasTalkAfterStart;
            public bool WasTalkAfterComplete;
        }
    }
}
