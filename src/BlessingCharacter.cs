/*
 * Runs a character that, once its quest is complete, lets a nearby player pick a blessing from an
 * injected presenter and then marks itself as used. Zenject fills the services before Start, and
 * Awake caches the UsableObject and Highlight that Start's subscriptions depend on. Start restores
 * the saved used flag for the current generation type. It then wires trigger enter and exit to the
 * highlight and hint, use to the act sound and Act, and the presenter's apply event to the used
 * flag, the apply sound and a one-line dialogue. Subclasses supply the phrase key and both sound
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using UI.General;
using UI.Windows;
using UnityEngine;
using Zenject;
using FMODUnity;
using Managers;
using Models;
using TypeReferences;
using Quests;
using UniRx;
using InsaneScatterbrain.ScriptGraph;

public abstract class BlessingCharacter : MonoBehaviour
{
    [SerializeField] private GameObject defaultGO;
    [SerializeField] private GameObject completedQuestGO;
    /// <summary>
    /// When set, Start treats the quest as complete without asking QuestManager.
    /// </summary>
    [SerializeField] [Header("Для тестов")] private bool interactWithoutQuest;
    /// <summary>
    /// Quest checked in Start; the Inherits attribute limits the inspector choice to types
    /// implementing IQuest&lt;ResettableData&gt;.
    /// </summary>
    [field: SerializeField, Inherits(typeof(IQuest<ResettableData>))] public TypeReference QuestType { get; private set; }

    [SerializeField] private BlessingSettingsAsset blessing;
    private ChooseBlessingPresenter presenter;
    protected UsableObject usableObject;
    protected Highlight highlight;
    /// <summary>
    /// Player currently inside this character's trigger, or null; the apply handler checks it so
    /// that only a character with a player present reacts to the presenter.
    /// </summary>
    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    [SerializeField] protected ButtonHint buttonHint;
    [SerializeField] protected Vector3 dialoguePositionOffset;

    protected string[] Phrases;
    protected virtual string PhrasesKey { get; }

    protected AudioManagerFmod audioManager;
    private QuestManager questManager;
    protected DialogueController dialogueController;
    private GameManager gameManager;
    private LocationManager locationManager;

    /// <summary>
    /// Once true, trigger enter and use are filtered out; Start restores it from save data and the
    /// apply handler sets it.
    /// </summary>
    protected bool used;

    [Inject]
    private void Init(IFactory<ButtonHint> hintFactory, AudioManagerFmod audioManager,
        ChooseBlessingPresenter presenter,
        QuestManager questManager, DialogueController dialogueController, GameManager gameManager,
        LocationManager locationManager)
    {
        this.audioManager = audioManager;
        this.presenter = presenter;
        this.questManager = questManager;
        this.dialogueController = dialogueController;
        this.gameManager = gameManager;
        this.locationManager = locationManager;
    }

    protected virtual void Awake()
    {
        usableObject = GetComponent<UsableObject>();
        highlight = GetComponent<Highlight>();
    }

    protected virtual void Start()
    {
        var questIsComplete = interactWithoutQuest || questManager.QuestIsCompleted(QuestType.Type);
        CheckQuest(questIsComplete);

        Phrases = LocalizationManager.GetKeys(PhrasesKey);

        if (gameManager.GameData.Value != null)
        {
            // Saved state is found per location generation type and keyed by the concrete subclass
            // type, so each subclass keeps its own flag per base.
            var data = gameManager.GameData.Value.ResettableGameData.ResettableBaseDatas.FirstOrDefault(x => x.BaseID == locationManager.CurrentGenerationType);
            if (data != null)
                if (data.UsedCharacters.ContainsKey(GetType()))
                    used = data.UsedCharacters[GetType()];
        }

        usableObject.OnTriggered
            .Where(_ => !used)
            .Subscribe(player =>
            {
                this.player.Value = player;
                EnableInterface(true);
            }).AddTo(this);

        // Exit is not filtered by used, so the highlight and hint still hide after the character
        // has been used.
        usableObject.OnTriggerExit
            .Subscribe(player =>
            {
                this.player.Value = null;
                EnableInterface(false);
            }).AddTo(this);

        usableObject.OnUse
            .Where(_ => !used)
            .Do(_ => audioManager.Play(new FmodAudioData(GetActSound(), transform)))
            .Subscribe(Act).AddTo(this);

        presenter.OnApplyed
            .Where(_ => gameManager.Progress.Value > 0)
            .Where(_ => player.Value != null)
            .Subscribe(_ =>
            {
                used = true;
                audioManager.Play(new FmodAudioData(GetApplySound(), transform));
                dialogueController.StartDialogue(CreateDialogue(Phrases.GetRandomElement()), transform.position + dialoguePositionOffset, player.Value, () => { });
                EnableInterface(false, "Talk");
                player.Value.SetUsedBlessingCharacter(GetType());
            }).AddTo(this);
    }

    protected void EnableInterface(bool status, string hintInfo = "Talk")
    {
        if (status)
            highlight.ShowHighlight();
        else
            highlight.HideHighlight();

        buttonHint.SetHintInfo(hintInfo);
        buttonHint.SetVisible(status);
    }

    protected Queue<Phrase> CreateDialogue(string phrase)
    {
        var dialogue = new Queue<Phrase>();
        // The single phrase closes itself six seconds after its condition is subscribed; the text
        // is read through a lambda, so localization happens when the phrase is shown.
        var closeCondition = Observable.Timer(TimeSpan.FromSeconds(6))
            .SelectTo(true);

        var firstPhrase = new Phrase(() => LocalizationManager.GetText(phrase), closeCondition);
        dialogue.Enqueue(firstPhrase);

        return dialogue;
    }

    protected virtual void CheckQuest(bool isQuesstComplete)
    {
        defaultGO.SetActive(!isQuesstComplete);
        completedQuestGO.SetActive(isQuesstComplete);
    }

    public virtual void Act(PlayerStateBehaviour actor)
    {
        // Without a blessing asset, the presenter is neither filled nor opened.
        if (blessing == null)
            return;
        presenter.SetBlessings(blessing);
        presenter.Open(actor);
    }

    protected abstract string GetActSound();
    protected abstract string GetApplySound();
}
