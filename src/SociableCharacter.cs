/*
 * Wires a talkable character to the UsableObject on the same object. Entering its trigger stores
 * the player and shows the highlight and talk hint, unless a training dialogue is running. Leaving
 * the trigger clears the player and hides them both. A use outside a dialogue plays the subclass's
 * act sound and then calls Act. Awake fetches the components that Start's subscriptions need, and
 * AddTo ties every subscription to this object's lifetime.
 */
using Architecture;
using Lean.Localization;
using Managers;
using Models;
using UI.General;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// A hub character the player can talk to: highlighted with a "talk" hint while the player stands by (and no training
/// dialogue is going on); on use it says its act sound and acts, through the IActionable on the same object.
/// </summary>
public abstract class SociableCharacter : MonoBehaviour
{
    [SerializeField] [LeanTranslationName] protected string TalkHint;
    [SerializeField] [LeanTranslationName] protected string StopTalkingHint;
    [SerializeField] protected ButtonHint buttonHint;

    protected IActionable actionableObject;
    protected UsableObject usableObject;
    protected Highlight highlight;
    protected TrainingDialogueController TrainingDialogueController;
    protected AudioManagerFmod audioManager;
    /// <summary>
    /// The player inside the trigger, or null once they leave; subclasses can read or observe it.
    /// </summary>
    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    /// <summary>
    /// Reads the injected controller, so it only works once injection has run.
    /// </summary>
    protected bool inDialogue => TrainingDialogueController.InDialogue;

    [Inject]
    private void Init(TrainingDialogueController trainingDialogueController, AudioManagerFmod audioManager)
    {
        TrainingDialogueController = trainingDialogueController;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        // Start subscribes to this component's streams, so the object must carry a UsableObject.
        usableObject = GetComponent<UsableObject>();
        // May be missing; Act then does nothing, though the act sound still plays.
        actionableObject = GetComponent<IActionable>();
        highlight = GetComponent<Highlight>();
    }

    protected virtual void Start()
    {
        usableObject.OnTriggered.Subscribe(player =>
        {
            this.player.Value = player;
            EnableInterface(!inDialogue, TalkHint);
        }).AddTo(this);

        usableObject.OnTriggerExit.Subscribe(player =>
        {
            this.player.Value = null;
            EnableInterface(false, TalkHint);
        }).AddTo(this);

        // The dialogue check comes before Do, so during a dialogue neither the sound nor Act
        // happens.
        usableObject.OnUse
            .Where(_ => !inDialogue)
            .Do(_ => audioManager.Play(new FmodAudioData(GetActSound(), transform)))
            .Subscribe(player => Act(player.gameObject))
            .AddTo(this);
    }

    protected abstract string GetActSound();

    protected void EnableInterface(bool status, string hintInfo)
    {
        if (status)
            highlight.ShowHighlight();
        else
            highlight.HideHighlight();

        // The text is set even when hiding, so exit leaves the talk hint's text in place.
        buttonHint.SetHintInfo(LocalizationManager.GetText(hintInfo));
        buttonHint.SetVisible(status);
    }

    public virtual void Act(GameObject actor)
    {
        actionableObject?.Act(actor);
    }
}
