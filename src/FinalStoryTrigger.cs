/*
 * Runs the last story step with the cat character, but only when the player's active artifact
 * carries a KoshcheiSword buff; otherwise Start disables this object. If the stored story dialogue
 * is unshown it plays that dialogue, otherwise a short random farewell line, and the character is
 * enabled when either finishes. ShowAskWindow opens a yes/no choice whose first Yes starts the cat
 * branch and first No the wood branch. Each branch plays the true ending when all quests are
 * completed, otherwise one of two endings chosen by DrankHollyWater, which then kill the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Actors.NPC.ForestBase;
using Architecture;
using Lean.Localization;
using Managers;
using Models;
using Quests;
using TelraRix;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class FinalStoryTrigger : MonoBehaviour
{
    [SerializeField] private string DialogueID;
    [SerializeField] private string FarewellKey = "Cat/LastDialogue";

    [SerializeField] private string DrunkWaterKillCat;
    [SerializeField] private string DrunkWaterKillWood;
    [SerializeField] private string NotDrunkWaterKillCat;
    [SerializeField] private string NotDrunkWaterKillWood;
    [SerializeField] private string TrueEnding;

    [SerializeField] private Cat character;
    [SerializeField] private Vector3 offset;

    [SerializeField] private UnityEvent OnActiveEvent = new UnityEvent();
    [SerializeField] private UnityEvent StartEvent = new UnityEvent();
    [SerializeField] private UnityEvent EndEvent = new UnityEvent();

    [SerializeField, LeanTranslationName] private string title;
    [SerializeField, LeanTranslationName] private string ask;
    [SerializeField, LeanTranslationName] private string buttonYes;
    [SerializeField, LeanTranslationName] private string buttonNo;

    private StoryDialoguesController dialoguesController;
    private DialogueController dialogueController;
    private static string[] dialogueID => StoryKeyStorage.DialoguesIDs;
    private static string[] videoID => StoryKeyStorage.VideoIDs;
    private CutsceneManager cutsceneManager;
    private AskWindowPresenter askWindowPresenter;
    private PlayersManager playersManager;
    private LocationManager locationManager;
    private QuestManager questManager;

    [Inject]
    private void Init(StoryDialoguesController dialoguesController, DialogueController dialogueController,
        CutsceneManager cutsceneManager, AskWindowPresenter askWindowPresenter, PlayersManager playersManager, 
        LocationManager locationManager ,QuestManager questManager)
    {
        this.dialoguesController = dialoguesController;
        this.cutsceneManager = cutsceneManager;
        this.askWindowPresenter = askWindowPresenter;
        this.playersManager = playersManager;
        this.questManager = questManager;
        this.locationManager = locationManager;
        this.dialogueController = dialogueController;
            
        // First makes each answer act only once for this component, and AddTo ends both
        // subscriptions when it is destroyed.
        askWindowPresenter.OnYes
            .First()
            .Subscribe(_ => StartCatKillBranch()).AddTo(this);

        askWindowPresenter.OnNo
            .First()
            .Subscribe(_ => StartWoodKillBranch()).AddTo(this);
    }

    private void Start()
    {
        // Only the first buff of the actionable artifact is checked, and an empty slot counts as
        // having no sword.
        if (playersManager.Player.ArtifactManager.Actionable.Value != null &&
            playersManager.Player.ArtifactManager.Actionable.Value.Buffs.First().GetType() == typeof(KoshcheiSword))
        {
            OnActiveEvent.Invoke();
            
            if (!dialoguesController.CutsceneWasShowed(DialogueID))
            {
                // The last argument is the same needSave flag that DialogueStarter passes.
                dialoguesController.ShowStoryDialogue(DialogueID, null, () =>
                {
                    character.enabled = true;
                }, true);
                
                return;
            }

                // The farewell is anchored at the character's position plus offset, with the
                // player as listener.
                dialogueController.StartDialogue(
                    CreateDialogue(), 
                    character.transform.position + offset, 
                    playersManager.Player, 
                    () =>
                    {
                        character.enabled = true; 
                    }
                );
            
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the title, the question and both button labels from localization keys, then opens; the
    /// answer reaches the subscriptions made in Init.
    /// </summary>
    public void ShowAskWindow()
    {
        askWindowPresenter.SetTitle(LocalizationManager.GetText(title));
        askWindowPresenter.SetAsk(LocalizationManager.GetText(ask));
        askWindowPresenter.SetChooseButton(LocalizationManager.GetText(buttonYes),
            LocalizationManager.GetText(buttonNo));
        askWindowPresenter.Open();
    }

    private void StartCatKillBranch()
    {
        // Completed quests take priority over the holy water choice, so the true ending wins in
        // either branch.
        if (questManager.AllQuestsCompleted())
        {
            cutsceneManager.ShowCutscene(TrueEnding, StartEvent.Invoke, EndEvent.Invoke, true);
            SetTrueEndingShowed();
            
            return;
        }
        
        // The chosen ending key is reported through EventManager.SendEnding, and the cutscene ends
        // in KillPlayer rather than EndEvent.
        if (dialoguesController.DrankHollyWater)
        {
            EventManager.SendEnding(playersManager.GetPlayerType, DrunkWaterKillCat);
            cutsceneManager.ShowCutscene(DrunkWaterKillCat, StartEvent.Invoke, KillPlayer, false);
        }
        else
        {
            EventManager.SendEnding(playersManager.GetPlayerType, NotDrunkWaterKillCat);
            cutsceneManager.ShowCutscene(NotDrunkWaterKillCat, StartEvent.Invoke, KillPlayer, false);
        }
    }

    private void StartWoodKillBranch()
    {
        if (questManager.AllQuestsCompleted())
        {
            EventManager.SendEnding(playersManager.GetPlayerType,TrueEnding);
            cutsceneManager.ShowCutscene(TrueEnding, StartEvent.Invoke, EndEvent.Invoke, true);
            SetTrueEndingShowed();
            
            return;
        }
        
        if (dialoguesController.DrankHollyWater)
        {
            EventManager.SendEnding(playersManager.GetPlayerType, DrunkWaterKillWood);
            cutsceneManager.ShowCutscene(DrunkWaterKillWood, StartEvent.Invoke, KillPlayer, false);
        }
        else
        {
            EventManager.SendEnding(playersManager.GetPlayerType, NotDrunkWaterKillWood);
            cutsceneManager.ShowCutscene(NotDrunkWaterKillWood, StartEvent.Invoke, KillPlayer, false);
        }
    }

    /// <summary>
    /// Builds a one-phrase queue whose text is resolved when shown, from a random key under
    /// FarewellKey; the timer emits true once after six seconds and serves as the phrase's button
    /// signal.
    /// </summary>
    private Queue<Phrase> CreateDialogue()
    {
        var result = new Queue<Phrase>();
        var button = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        var phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizationManager.GetKeys(FarewellKey).GetRandomElement()),
            button);
        result.Enqueue(phrase);
        return result;
    }

    /// <summary>
    /// The death state is set before the damage event is pushed into OnDied, so OnDied listeners
    /// run with the player already in that state.
    /// </summary>
    private void KillPlayer()
    {
        playersManager.Player.StateManager.SetDeathState();
        playersManager.Player.OnDied
            .OnNext(new DamageData
                (9999, 0, 1, Color.black, playersManager.Player.transform.position, true,
                    playersManager.Player, null, StateReactionType.Default, default(Vector2), true, null,
                    DamageSource.ElectricityEffect));
    }

    private void SetTrueEndingShowed()
    {
        dialoguesController.SetTrueEndingShowed();
    }
    
    /// <summary>
    /// Restarts at the hub location, then stops all music through the player's audio manager.
    /// </summary>
    public void TeleportToBeach()
    {
        locationManager.RestartToHub();
        playersManager.Player.AudioManagerFmod.StopAllMusic(false);
    }
}
