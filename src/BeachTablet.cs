/*
 * Makes an object a use point tied to the training Dealer. Trigger events from the sibling
 * UsableObject store the nearby player in a reactive property and toggle the highlight and button
 * hint. Use events either run Act or stop the Dealer's training. Injection supplies the dialogue
 * controller and window presenter, Awake collects sibling components and Start subscribes, so
 * those components must exist before the first trigger.
 */
using Architecture;
using Lean.Localization;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class BeachTablet : MonoBehaviour
{
    [SerializeField] [LeanTranslationName] protected string TalkHint;
    [SerializeField] [LeanTranslationName] protected string StopTalkingHint;
   
    [SerializeField]
    private Dealer Trainer;

    protected IActionable actionableObject;
    protected UsableObject usableObject;
    protected Highlight highlight;

    protected TrainingDialogueController TrainingDialogueController;
    private WindowPresenter<FoundedItemsWindow> foundedItemsPresenter;
    [SerializeField]
    protected UI.General.ButtonHint buttonHint;

    /// <summary>
    /// Reads the shared controller on every access, so it reflects dialogues started anywhere else.
    /// </summary>
    protected bool inDialogue => TrainingDialogueController.InDialogue;

    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    [Inject]
    private void Init(TrainingDialogueController trainingDialogueController, WindowPresenter<FoundedItemsWindow> foundedItemsPresenter)
    {
        this.TrainingDialogueController = trainingDialogueController;
        this.foundedItemsPresenter = foundedItemsPresenter;
    }

    private void Awake()
    {
        usableObject = GetComponent<UsableObject>();
        actionableObject = GetComponent<IActionable>();
        highlight = GetComponent<Highlight>();
    }

    private void Start()
    {
        usableObject.OnTriggered.Subscribe(player =>
        {
            this.player.Value = player;

            // Training takes priority, so the stop hint shows even during a dialogue; otherwise
            // the talk hint shows only outside one.
            if (Trainer.inTraining)
            {
                EnableInterface(true, StopTalkingHint);
                return;
            }

            EnableInterface(!inDialogue, TalkHint);
        }).AddTo(this);

        usableObject.OnTriggerExit.Subscribe(player =>
        {
            this.player.Value = null;
            EnableInterface(false, TalkHint);
        }).AddTo(this);

        // The two use filters are independent, so one use runs every subscription whose condition
        // holds at that moment.
        usableObject.OnUse.Where(_ => !inDialogue).Subscribe(Talk).AddTo(this);
        usableObject.OnUse.Where(_ => Trainer.inTraining).Subscribe(_ =>{ Trainer.StopTraining(); }).AddTo(this);
    }

    protected void EnableInterface(bool status, string hintInfo)
    {
        if (status)
        {
            highlight.ShowHighlight();
        }
        else
        {
            highlight.HideHighlight();
        }

        // The text is looked up from the translation key on every call, and it is set even when
        // the hint is being hidden.
        buttonHint.SetHintInfo(LocalizationManager.GetText(hintInfo));
        buttonHint.SetVisible(status);
    }

    protected virtual void Talk(PlayerStateBehaviour stateBehaviour)
    {
        Act(stateBehaviour.gameObject);
    }

    /// <summary>
    /// The IActionable is optional, but the found-items window opens either way.
    /// </summary>
    public virtual void Act(GameObject actor)
    {
        actionableObject?.Act(actor);
        foundedItemsPresenter.Open();
    }
}
