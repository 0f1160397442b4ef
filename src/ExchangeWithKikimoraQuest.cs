/*
 * Lets the player trade several artifacts to Kikimora for new ones. Each interaction plays a short
 * dialogue and then opens a shared ask window, whose Yes button is enabled only if the player
 * holds at least ArtifactsCount buffs. Yes removes ArtifactsCount random improvements, creates the
 * same number of new artifacts, plays thanks and completes the quest. No plays a parting phrase.
 * The Yes and No handlers use the kikimora field set by the last interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Buffs;
using DG.Tweening;
using JetBrains.Annotations;
using Lean.Localization;
using Managers;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public class ExchangeWithKikimoraQuest : Quests.Quest<ExchangeWithKikimoraQuest.Settings, ExchangeWithKikimoraQuest.Data>
{
    [Serializable] public class Settings : Quests.Settings
    {
        [LeanTranslationName] public string LocalizatonKeyTitle;
        [LeanTranslationName] public string LocalizatonKeyAsk;
        /// <summary>
        /// How many artifacts are taken and how many new ones are given. It is also inserted into
        /// the ask text.
        /// </summary>
        public int ArtifactsCount;
    }

    [Serializable] public class Data : Quests.ResettableData
    {
        public bool KikimoraWasShowed;
    }

    private PlayerStateBehaviour player;
    private AskWindowPresenter   askWindowPresenter;
    private Artifact.Factory artifactFactory;
    private DialogueController dialogueController;
    private QuestableKikimora kikimora;
    
    /// <summary>
    /// Phrase-key arrays filled by GetDialoguesKeys; each dialogue picks one key at random.
    /// </summary>
    private string[] LocalizatonKeyPhrase;
    private string[] LocalizatonKeyFewArtifacts;
    private string[] LocalizatonGratitudeKey;

    public ExchangeWithKikimoraQuest(Settings settings, Data questData, Artifact.Factory artifactFactory, AskWindowPresenter askWindowPresenter, DialogueController dialogueController) : base(
        settings, questData)
    {
        this.artifactFactory = artifactFactory;
        this.askWindowPresenter = askWindowPresenter;
        this.dialogueController = dialogueController;
    }

    /// <summary>
    /// Fills {0} in the localized template with ArtifactsCount; for example, a template "Give {0}"
    /// with a count of 3 gives "Give 3".
    /// </summary>
    private string GetAsk()
    {
        return string.Format
               (
                LocalizationManager.GetText(QuestSettings.LocalizatonKeyAsk),
                QuestSettings.ArtifactsCount
               );
    }

    private string GetTitle()
    {
        return LocalizationManager.GetText(QuestSettings.LocalizatonKeyTitle);
    }
    
    protected override void GetDialoguesKeys()
    {
        LocalizatonKeyPhrase          = GetKeys("ExchangeWithKikimoraQuest/Dialogue/Phrase");
        LocalizatonKeyFewArtifacts    = GetKeys("ExchangeWithKikimoraQuest/Dialogue/FewArtifacts");
        LocalizatonGratitudeKey       = GetKeys("ExchangeWithKikimoraQuest/Dialogue/Gratitude");
        base.GetDialoguesKeys();
    }

    public override void Apply(PlayersManager playersManager)
    {
        base.Apply(playersManager);
        
        player = playersManager.Player;
        // Cleared on every Apply, and given the settings' id only on the first showing, tracked by
        // KikimoraWasShowed.
        this.ResettableQuestData.MapGraphInputId = "";
        
        if (!this.ResettableQuestData.KikimoraWasShowed)
        {
            this.ResettableQuestData.MapGraphInputId = this.QuestSettings.MapGraphInputId;
            this.ResettableQuestData.KikimoraWasShowed = true;
        }

        player.OnObjectAction
              .Where(x => x is QuestableKikimora)
              .Select(x => x as QuestableKikimora)
              .Subscribe
              (
               x =>
               {
                   kikimora = x;
                   // The few-artifacts dialogue always plays first; the ask window opens only when
                   // it finishes.
                   dialogueController.StartDialogue
                   (
                    CreateDialogue(LocalizatonKeyFewArtifacts.GetRandomElement()),
                    kikimora.DiapogueTextPosition,
                    player,
                    () => 
                    {
                        askWindowPresenter.SetAsk(GetAsk());
                        askWindowPresenter.SetTitle(GetTitle());
                        // Counts entries in BuffManager.Buffs, not improvements, when deciding
                        // whether the player may accept.
                        askWindowPresenter.EnableYesButton(player.BuffManager.Buffs.Count >= QuestSettings.ArtifactsCount);
                        askWindowPresenter.Open();
                    }
                   );
               }
              ).AddTo(disposable);
        
        askWindowPresenter.OnYes.Subscribe(_ =>
        {
            ArtifactManager          playerArtifactManager = player.ArtifactManager;
            List<IArtifact>          artifactsToRemove     = new();
            for (int i = 0; i < QuestSettings.ArtifactsCount; i++)
            {
                // The int overload of Random.Range excludes its upper bound, so the index is 0 to
                // Count-1; RoundToInt leaves the int unchanged.
                int rIndex   = Mathf.RoundToInt(UnityEngine.Random.Range(0, playerArtifactManager.Improvements.Count));
                var artifact = player.ArtifactManager.Improvements[rIndex];
                // A stacked artifact keeps its entry and only loses one from its first buff's
                // count, being removed from Improvements alone. With a count of 1 the whole
                // artifact goes through ArtifactManager.Remove.
                if (artifact.Buffs.First().SavableData.Count == 1) 
                    player.ArtifactManager.Remove(artifact);
                else 
                {
                    artifact.Buffs.First().SavableData.Count--;
                    player.ArtifactManager.Improvements.Remove(artifact);
                }

                // Every taken artifact is collected and passed as the last argument to the factory
                // along with the count and flags.
                artifactsToRemove.Add(artifact);
            }

            foreach (var artifact in artifactFactory.Create(QuestSettings.ArtifactsCount,true,false, true, artifactsToRemove.ToArray()))
            {
                player.AddArtifact(artifact);
            }

            dialogueController.StartDialogue(CreateDialogue(LocalizatonGratitudeKey.GetRandomElement()), kikimora.DiapogueTextPosition, player, () =>
            {
                CompleteQuest();
                // Amber is thrown along the vector from Kikimora to the player, and interaction is
                // then disabled so the trade can't repeat.
                DropAmber(kikimora.transform, (Vector2)player.transform.position - (Vector2)kikimora.transform.position);
                kikimora.EnableInteract(false);
            });
        }).AddTo(disposable);
        
        askWindowPresenter.OnNo.Subscribe(_ =>
        {
            // Declining ends with no callback, leaving the quest open for another visit.
            dialogueController.StartDialogue(CreateDialogue(LocalizatonKeyPhrase.GetRandomElement()),  kikimora.DiapogueTextPosition, player, () => { });
        }).AddTo(disposable);
    }

    private Queue<Phrase> CreateDialogue(string phrase)
    {
        Queue<Phrase> phrases = new();
        IObservable<bool> beforeSkip = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        Phrase sentence = new(() => Architecture.LocalizationManager.GetText(phrase), beforeSkip, null);
        phrases.Enqueue(sentence);
        return phrases;
    }
}
