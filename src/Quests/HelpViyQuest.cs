/*
 * Runs a timed quest: talking to Viy starts a countdown, and the player must reach a lever in a
 * quest room before it runs out. SetQuestToMap marks two random rooms. The first Apply requests
 * the Viy spawn, and a later Apply in a quest room requests the lever. A per-frame subscription
 * refreshes the countdown title and fails the quest when time is up. Pulling the lever while the
 * timer runs stops it and completes the quest after the end dialogue. StartedTime and
 * IsTimerStarted in the resettable data are shared by all of these handlers.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using Managers;
using Lean.Localization;
using UniRx;
using UnityEngine;
using Architecture;
using System.Collections.Generic;

namespace Quests
{
    public class HelpViyQuest : Quest<HelpViyQuest.Settings, HelpViyQuest.ResettableData>
    {
        private PlayerStateBehaviour player;
        private DialogueController dialogueController;
        private QuestManager questManager;

        private string[] DialoguesKeys = new string[] { };
        private string[] DialoguesEndKeys = new string[] { };

        public HelpViyQuest(QuestManager questManager, Settings settings, ResettableData questData, DialogueController dialogueController) : base(settings, questData)
        {
            this.dialogueController = dialogueController;
            this.questManager = questManager;
            // Fixed at two rooms, regardless of settings.
            ResettableQuestData.RoomsCount = 2;
        }

        public override void UpdateTitle()
        {
            var title = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) + "";

            if (ResettableQuestData.IsTimerStarted)
            {
                // Remaining seconds are Timer + StartedTime - Time.time; with Timer 120,
                // StartedTime 30 and Time.time 100, the title ends in ": 0:50".
                var timeLeft = TimeSpan.FromSeconds((QuestSettings.Timer + ResettableQuestData.StartedTime) - Time.time);
                title += $": {timeLeft.Minutes}:{timeLeft.Seconds:00}";
            }

            questTitle.Value = title;
        }

        protected override void GetDialoguesKeys()
        {
            DialoguesKeys = GetKeys($"HelpViyQuest/Dialogue");
            DialoguesEndKeys = GetKeys($"HelpViyQuest/DialogueEnd");

            base.GetDialoguesKeys();
        }

        public override void Apply(PlayersManager playersManager)
        {
            base.Apply(playersManager);
            player = playersManager.Player;

            ResettableQuestData.MapGraphInputId = "";

            // The Where filter lets this run only while the timer is on; clearing IsTimerStarted
            // before FailQuest keeps later frames from failing the quest again.
            Observable.EveryUpdate().Where(_ => ResettableQuestData.IsTimerStarted).Subscribe(_ =>
            {
                UpdateTitle();
                if (QuestSettings.Timer + ResettableQuestData.StartedTime < Time.time)
                {
                    ResettableQuestData.IsTimerStarted = false;
                    FailQuest();
                }
            }).AddTo(disposable);

            // The lever is requested at most once, and only in a quest room during an Apply that
            // follows the one in which Viy was shown.
            if (player.MapData.CurrentRoom.IsQuestRoom && ResettableQuestData.ViyWasShowed && !ResettableQuestData.LeverWasShowed)
            {
                ResettableQuestData.MapGraphInputId = "Questable Lever";
                ResettableQuestData.LeverWasShowed = true;

                // Lever actions count only while the timer runs and the quest has not failed;
                // stopping the timer first keeps the countdown from failing the quest during the
                // end dialogue.
                player.OnObjectAction.Where(x => !ResettableQuestData.IsFailed && ResettableQuestData.IsTimerStarted).Where(x => x is QuestableLever).Select(x => x as QuestableLever)
                    .Subscribe(lever =>
                {
                    ResettableQuestData.IsTimerStarted = false;

                    dialogueController.StartDialogue(CreateEndDialogue(), lever.DiapogueTextPosition, player, () =>
                    {
                        DropAmber(lever.transform, player.transform.position - lever.transform.position);
                        CompleteQuest();
                    });
                }).AddTo(disposable);
            }
               
            // Viy is requested on the first Apply in any room, whether or not it is a quest room.
            if (!ResettableQuestData.ViyWasShowed)
            {
                ResettableQuestData.MapGraphInputId = "Viy";


                player.OnObjectAction.Where(x => x is QuestableViy).Select(x => x as QuestableViy).Subscribe(viy =>
                {
                    // The timer starts only when the start dialogue finishes, recording Time.time
                    // as StartedTime; Viy's interaction is switched off right away rather than at
                    // the end of the dialogue.
                    if (!ResettableQuestData.IsTimerStarted)
                    {
                        dialogueController.StartDialogue(CreateStartDialogue(), viy.DiapogueTextPosition, player, () =>
                        {
                            ResettableQuestData.StartedTime = Time.time;
                            onUI.OnNext(QuestStatus.ShowWithoutAnimation);
                            viy.PullLever();
                            ResettableQuestData.IsTimerStarted = true;
                        });

                        viy.EnableInteract(false);
                    }

                }).AddTo(disposable);
            }

            // This is set after every call, so the lever branch can run only from the second Apply
            // on.
            ResettableQuestData.ViyWasShowed = true;
        }

        public override void SetQuestToMap(InsaneScatterbrain.MapGraph.MapRoom[] rooms)
        {
           
            var markedRooms = new List<InsaneScatterbrain.MapGraph.MapRoom>();

            // Picks RoomsCount distinct rooms at random by excluding those already marked.
            for (var i = 0; i < ResettableQuestData.RoomsCount; i++)
            {
                var room = rooms.Where(x => !markedRooms.Contains(x)).GetRandomElement();
                markedRooms.Add(room);
                room.IsQuestRoom = true;
            }
        }

        private Queue<Phrase> CreateStartDialogue()
        {
            Queue<Phrase> dialogues = new Queue<Phrase>();
            var tick = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);

            var phrase = new Phrase(() => LocalizationManager.GetText(DialoguesKeys.GetRandomElement()), tick);
            dialogues.Enqueue(phrase);

            return dialogues;
        }

        private Queue<Phrase> CreateEndDialogue()
        {
            Queue<Phrase> dialogues = new Queue<Phrase>();
            var tick = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);

            var phrase = new Phrase(() => LocalizationManager.GetText(DialoguesEndKeys.GetRandomElement()), tick);
            dialogues.Enqueue(phrase);

            return dialogues;
        }

        [Serializable]
        public class Settings : Quests.Settings
        {
            public int Timer;
        }

        [Serializable]
        public class ResettableData : Quests.ResettableData
        {
            public float StartedTime;
            public bool IsTimerStarted;
            public bool ViyWasShowed;
            public bool LeverWasShowed;
        }
    }
}
