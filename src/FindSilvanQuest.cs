/*
 * Runs a fetch quest in which Silvan wants one artifact identified by the first buff type in
 * ArtifactSettings. When the player interacts with Silvan while the quest is unfinished, the ask
 * window opens if the player holds that buff. Otherwise a hint dialogue plays, but only the first
 * time. Accepting removes one copy of the matching artifact, plays a gratitude dialogue, and then
 * advances the quest, drops amber and disables Silvan. The two Data flags persist which one-time
 * events have already happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Buffs;
using Lean.Localization;
using Managers;
using UniRx;
using UnityEngine;

public class FindSilvanQuest : Quests.Quest<FindSilvanQuest.Settings, FindSilvanQuest.Data>
{
    [Serializable] public class Settings : Quests.Settings
    {
        [LeanTranslationName] public string LocalizatonKeyTitle;
        [LeanTranslationName] public string LocalizatonKeyAsk;
        /// <summary>
        /// Its name fills the ask text, and its first buff type decides both whether the player
        /// qualifies and which artifact is taken.
        /// </summary>
        public Models.ArtifactSettings ArtifactSettings;
    }
    
    [Serializable] public class Data : Quests.ResettableData
    {
        /// <summary>
        /// Set right after the hint dialogue starts, so later visits without the artifact say
        /// nothing.
        /// </summary>
        public bool SilvanWasTalkAfterStart;
        public bool SilvanWasShowed;
    }

    private PlayerStateBehaviour player;
    private AskWindowPresenter   askWindowPresenter;
    private QuestableSilvan      silvan;
    private DialogueController dialogueController;
    private Quests.QuestManager questManager;

    private string[] LocalizatonKeyHint;
    private string[] LocalizatonGratitudeKey;

    public FindSilvanQuest(Settings settings, Data questData, AskWindowPresenter askWindowPresenter, DialogueController dialogueController, Quests.QuestManager questManager) : base(settings, questData)
    {
        this.askWindowPresenter = askWindowPresenter;
        this.dialogueController = dialogueController;
        this.questManager = questManager;
    }

    private string GetAsk()
    {
        // Inserts the artifact's name into {0} of the localized ask template.
        return string.Format(Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyAsk),
                             QuestSettings.ArtifactSettings.Name);
    }

    private string GetTitle()
    {
        return Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyTitle);
    }
    
    protected override void GetDialoguesKeys()
    {
        LocalizatonKeyHint      = GetKeys("FindSilvanQuest/Dialogue/Hint");
        LocalizatonGratitudeKey = GetKeys("FindSilvanQuest/Dialogue/Gratitude");
        base.GetDialoguesKeys();
    }
    
    public override void Apply(PlayersManager playersManager)
    {
        base.Apply(playersManager);
        
        player = playersManager.Player;
        ResettableQuestData.MapGraphInputId = "";
        
        if (!ResettableQuestData.SilvanWasShowed) 
        {
            ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
            ResettableQuestData.SilvanWasShowed = true;
        }

        player.OnObjectAction
              .Where(x => x is QuestableSilvan)
              .Select(x => x as QuestableSilvan)
              .Where(_ => !questManager.QuestIsCompleted(ResettableQuestData.ID))
              .Subscribe
              (
               x =>
               {
                   silvan = x;
                   // Buffs is keyed by buff type, so holding any artifact that grants this buff
                   // qualifies.
                   if (player.BuffManager.Buffs.ContainsKey(QuestSettings.ArtifactSettings.Buffs.First()))
                   {
                       askWindowPresenter.SetAsk(GetAsk());
                       askWindowPresenter.SetTitle(GetTitle());
                       askWindowPresenter.Open();
                   }
                   else
                   {
                       if(!ResettableQuestData.SilvanWasTalkAfterStart)
                       {
                           dialogueController.StartDialogue(CreateNeedArtifactDialogue(), silvan.DiapogueTextPosition, player, () =>
                           {
                            
                           });
                           ResettableQuestData.SilvanWasTalkAfterStart = true;
                       }

                   }
               }
              )
              .AddTo(disposable);
        
        askWindowPresenter.OnYes.Subscribe(_  =>
        {
            // Takes the first improvement with any buff of the wanted type. Entering this handler
            // assumes one exists, because First throws otherwise.
            IArtifact artifact = player.ArtifactManager.Improvements.First(x => x.Buffs.Any(c => c.GetType() == QuestSettings.ArtifactSettings.Buffs.First()));
            // Same stack rule as the trade with Kikimora: a count above 1 is decremented and the
            // entry is dropped from Improvements, while a count of 1 goes through Remove.
            if (artifact.Buffs.First().SavableData.Count == 1) 
                player.ArtifactManager.Remove(artifact);
            else 
            {
                artifact.Buffs.First().SavableData.Count--;
                player.ArtifactManager.Improvements.Remove(artifact);
            }
            
            dialogueController.StartDialogue(CreateGratitudeDialogue(), silvan.DiapogueTextPosition, player, () =>
            {
                // Checked again when the dialogue ends, so a second accepted prompt can't advance
                // the quest twice.
                if (!questManager.QuestIsCompleted(GetType()))
                {
                    UpdateQuest(true);
                    DropAmber(silvan.transform, (Vector2)player.transform.position - (Vector2)silvan.transform.position);
                    silvan.EnableInteract(false);
                }
            });
            
        }).AddTo(disposable);
    }

    private Queue<Phrase> CreateNeedArtifactDialogue()
    {
        Queue<Phrase> phrases = new();
        IObservable<bool> beforeSkip = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        // GetRandomElement runs inside the lambda, so each text lookup may choose a different hint
        // key.
        Phrase sentence = new(() => Architecture.LocalizationManager.GetText(LocalizatonKeyHint.GetRandomElement()), beforeSkip, null);
        phrases.Enqueue(sentence);
        return phrases;
    }

    private Queue<Phrase> CreateGratitudeDialogue()
    {
        Queue<Phrase> phrases = new();
        IObservable<bool> beforeSkip = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        // The gratitude key is also picked at each text lookup, not once when the dialogue is
        // built.
        Phrase sentence = new(() => Architecture.LocalizationManager.GetText(LocalizatonGratitudeKey.GetRandomElement()), beforeSkip, null);
        phrases.Enqueue(sentence);
        return phrases;
    }
}
