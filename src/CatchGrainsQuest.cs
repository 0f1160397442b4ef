/*
 * Runs a quest in which an NPC fires a fixed number of grains and the player must catch at least a
 * minimum number of them. Acting on the NPC, while the quest manager doesn't list this quest as
 * completed, plays a start dialogue whose end stores the NPC and emits on OnCatched. Each
 * OnCatched emission either ends the quest once all shots are used (complete if enough were
 * caught, otherwise fail) or fires the next shot. Each shot result plays a sound and a dialogue
 * whose end emits OnCatched again, so shots run one after another. OnCompleted and OnFailed answer
 * with gratitude or failure dialogues, and only completion drops amber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using Models;
using Quests;
using UniRx;
using UnityEngine;

public class CatchGrainsQuest : Quest<CatchGrainsQuest.Settings, CatchGrainsQuest.Data>
{
    [Serializable]
    public class Settings : Quests.Settings
    {
        /// <summary>
        /// Catches needed to complete; Requested is the total number of shots.
        /// </summary>
        public int MinGrainRequested;
        public float ShootInterval;
    }

    [Serializable]
    public class Data : ResettableData
    {
        /// <summary>
        /// Shots fired so far; kept in resettable data together with Progress.
        /// </summary>
        public int ShootCount;
        /// <summary>
        /// Makes only the first Apply publish the map graph input id.
        /// </summary>
        public bool SirinWasShowed;
    }

    private PlayerStateBehaviour player = null!;
    private QuestableSirinWasteland sirinWasteland = null!;
    private DialogueController dialogueController = null!;
    private bool questStarted;
    private QuestManager questManager;

    #nullable enable

    /// <summary>
    /// Drives the shot loop: emitted once after the start dialogue and once after every shot
    /// dialogue.
    /// </summary>
    private UniRx.Subject<UniRx.Unit> OnCatched = new UniRx.Subject<UniRx.Unit>();

    private string[] LocalizatonStartDialogueKey = null!;
    private string[] LocalizatonCatchedGrainKey = null!;
    private string[] LocalizatonFailedGrainKey = null!;
    private string[] LocalizatonGratitudeKey = null!;
    private string[] LocalizatonFailedQuestKey = null!;

    #pragma warning disable CS8618
    public CatchGrainsQuest(QuestManager questManager, Settings settings, Data questData, DialogueController dialogueController)
        : base(settings, questData)
    {
        this.dialogueController = dialogueController;
        this.questManager = questManager;
    }

    public override void UpdateTitle()
    {
        string str = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) ?? "";

        if (ResettableQuestData.Progress > 0)
            str += $": {ResettableQuestData.Progress}/{QuestSettings.MinGrainRequested}";

        onUI.OnNext(QuestStatus.ShowWithoutAnimation);
        questTitle.Value = str;
    }

    protected override void GetDialoguesKeys()
	{
		LocalizatonStartDialogueKey = GetKeys("CatchGrainsQuest/Dialogue/StartDialogue");
		LocalizatonCatchedGrainKey = GetKeys("CatchGrainsQuest/Dialogue/CatchedGrain");
		LocalizatonFailedGrainKey = GetKeys("CatchGrainsQuest/Dialogue/FailedGrain");
		LocalizatonGratitudeKey = GetKeys("CatchGrainsQuest/Dialogue/Gratitude");
		LocalizatonFailedQuestKey = GetKeys("CatchGrainsQuest/Dialogue/FailedQuest");
		base.GetDialoguesKeys();
	}

    public override void Apply(PlayersManager playersManager)
    {
        base.Apply(playersManager);
        player = playersManager.Player;
        ResettableQuestData.MapGraphInputId = "";

        if (!ResettableQuestData.SirinWasShowed)
        {
            ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
            ResettableQuestData.SirinWasShowed = true;
        }

        player.OnObjectAction
            .Where(x => x is QuestableSirinWasteland)
            .Select(x => x as QuestableSirinWasteland)
            .Where(_ => !questManager.QuestIsCompleted(GetType()))
            .Subscribe(sirin =>
            {
                dialogueController.StartDialogue(CreateStartDialogue(), sirin!.DiapogueTextPosition, player, () =>
                {
                    // The NPC is stored only when the start dialogue ends; the shot, completion
                    // and failure handlers all read this field and rely on that order.
                    sirinWasteland = sirin;
                    questStarted = true;
                    OnCatched.OnNext(Unit.Default);
                });

                // Interaction is turned off right after the dialogue starts so repeated actions
                // don't start it again.
                sirin.EnableInteract(false);
            })
            .AddTo(disposable);

        OnCatched
            .Do(_ => 
            { 
                // Do runs before the Where filter, so the emission that finds all shots used ends
                // the quest and is then dropped. With Requested 5 and MinGrainRequested 3, after
                // the fifth shot's dialogue Progress 3 completes and Progress 2 fails.
                if(ResettableQuestData.ShootCount >= QuestSettings.Requested)
                {
                    if (ResettableQuestData.Progress >= QuestSettings.MinGrainRequested)
                        CompleteQuest();
                    else
                        FailQuest();
                }
            })
            .Where(_ => ResettableQuestData.ShootCount < QuestSettings.Requested)
            .Subscribe(_ =>
            {
                // Counted before the shot, so the total includes the shot in flight.
                ResettableQuestData.ShootCount++;

                sirinWasteland
                    .Shoot((catched) =>
                    {
                        FmodAudioData audioData = new (
                            catched 
                                ? "Actors/NPC/WastelandGeneration/Firebird/GrainCatch" 
                                : "Actors/NPC/WastelandGeneration/Firebird/GrainFail", 
                            sirinWasteland.transform);

                        sirinWasteland.audioManager.Play(audioData);

                        if (catched)
                        {
                            // The next OnCatched fires only when this dialogue ends, so a new shot
                            // never overlaps one in progress.
                            dialogueController.StartDialogue(CreateCatchedGrainDialogue(), sirinWasteland!.DiapogueTextPosition, player,
                                () => OnCatched.OnNext(Unit.Default));

                            // Only a catch updates the quest; a missed grain just plays its
                            // dialogue.
                            UpdateQuest(false);
                        }
                        else
                        {
                            dialogueController.StartDialogue(CreateFailedGrainDialogue(), sirinWasteland!.DiapogueTextPosition, player,
                                () => OnCatched.OnNext(Unit.Default));
                        }
                    });
            })
            .AddTo(disposable);

        OnCompleted
            .Subscribe(_ =>
            {
                // Completion and failure both play the same sound on the NPC.
                sirinWasteland.PlayCompleteSound();

                dialogueController.StartDialogue(CreateGratitudeDialogue(), sirinWasteland!.DiapogueTextPosition, player,
                    () => DropAmber(sirinWasteland.transform, player.transform.position - sirinWasteland.transform.position));
            })
            .AddTo(disposable);

        OnFailed
            .Subscribe(_ =>
            {
                sirinWasteland.PlayCompleteSound();

                dialogueController.StartDialogue(CreateFailedQuestDialogue(), sirinWasteland!.DiapogueTextPosition, player,
                    () => { /* DO NOTHING */ });
            })
            .AddTo(disposable);
    }

    /// <summary>
    /// Each dialogue builder returns one phrase that emits true after six seconds; its text is
    /// looked up from a random key when the delegate runs, so GetDialoguesKeys must have filled the
    /// key arrays by then.
    /// </summary>
    private Queue<Phrase> CreateStartDialogue()
    {
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonStartDialogueKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

    private Queue<Phrase> CreateCatchedGrainDialogue()
    {
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonCatchedGrainKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

    private Queue<Phrase> CreateFailedGrainDialogue()
    {
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonFailedGrainKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

    private Queue<Phrase> CreateGratitudeDialogue()
    {
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f)).SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonGratitudeKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

    private Queue<Phrase> CreateFailedQuestDialogue()
    {
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonFailedQuestKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }
}
#pragma warning restore CS8618
