/*
 * Runs story dialogues, each a list of phrases shown one at a time in a pooled view and advanced
 * by the apply input. The last press plays a sound, despawns the view and restores player input.
 * The controller records shown dialogue ids and three story flags (final boss killed, holy water
 * drunk, true ending shown) and hands them to persistence through Save and Load. Starting a
 * dialogue clears the input subscription of any earlier one, so one dialogue reacts to input at a
 * time. The holy water flag is set from the global event manager's last chance revive event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Custom;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Modifiers;
using Zenject;

public class StoryDialoguesController : IDisposable
{
    private StoryDialoguesStorage dialoguesStorage;
    private StoryDialoguesUIView.Pool storyDialoguesPool;
    private StoryDialoguesUIView storyDialogueView;
    private StoryDialogueInputManager inputManager;

    private PlayersManager playersManager;
    private AudioManagerFmod audioManager;
    private GlobalEventManager eventManager;

    /// <summary>
    /// Ids of recorded dialogues; Load replaces the list instance.
    /// </summary>
    private List<string> ShovedStoryDialogues = new List<string>();

    private bool finalBossWasKilled;
    public bool FinalBossWasKilled => finalBossWasKilled;

    private bool drankHollyWater;
    public bool DrankHollyWater=> drankHollyWater;

    private bool trueEndingWasShowed;
    public bool TrueEndingWasShowed => trueEndingWasShowed;

    /// <summary>
    /// disposable holds the running dialogue's input subscription; eventsDisposable holds the
    /// constructor's event subscription for the object's whole lifetime.
    /// </summary>
    private CompositeDisposable disposable = new CompositeDisposable();
    private CompositeDisposable eventsDisposable = new CompositeDisposable();

    public Subject<Unit> OnDialogueEnd = new Subject<Unit>();
    public Subject<Unit> OnDialogueStart = new Subject<Unit>();

    public StoryDialoguesController(StoryDialoguesStorage dialoguesStorage, StoryDialogueInputManager inputManager, StoryDialoguesUIView.Pool storyDialoguesPool, AudioManagerFmod audioManager,
        PlayersManager playersManager, GlobalEventManager eventManager)
    {
        this.dialoguesStorage = dialoguesStorage;
        this.storyDialoguesPool = storyDialoguesPool;
        this.inputManager = inputManager;
        this.playersManager = playersManager;
        this.audioManager = audioManager;
        this.eventManager = eventManager;
        eventManager.OnLastChanceRevived.Subscribe(_ => drankHollyWater = true).AddTo(eventsDisposable);
    }

    public void ShowStoryDialogue(string id, Action onStart = null, Action onEnd = null, bool needSave = true)
    {
        // An already recorded dialogue is not shown, but OnDialogueEnd and onEnd still fire so
        // callers waiting for the end carry on.
        if (CutsceneWasShowed(id))
        {
            OnDialogueEnd.OnNext(Unit.Default);
            onEnd?.Invoke();
            return;
        }

        var dialogue = dialoguesStorage.Dialogues.FirstOrDefault(x => x.ID.Equals(id));

        // An unknown id does nothing: no events, no callbacks, and player input is left as it was.
        if (dialogue != null)
        {
            // Dropping the previous subscription keeps two dialogues from both reacting to the
            // same press.
            disposable.Clear();
            if (needSave)
            {
                // The id is recorded when the dialogue starts, not when it ends, so leaving
                // partway through still counts it as shown.
                ShovedStoryDialogues.Add(dialogue.ID);
            }
            var queueDialogues = new Queue<StoryPhrase>(dialogue.Phrases);
            OnDialogueStart.OnNext(Unit.Default);
            onStart?.Invoke();
            playersManager.EnablePlayerInput(false);
            // The first phrase appears at once, and isLast is true when it was the only phrase.
            // With zero phrases no view is spawned, so the input filter below never lets a press
            // through.
            if (queueDialogues.TryDequeue(out var item))
            {
                storyDialogueView = storyDialoguesPool.Spawn();
                storyDialogueView.Show(item, queueDialogues.Count == 0);
            }

            // On each later press, a phrase that is still typing is finished at once; otherwise
            // the next phrase is shown. When the queue is empty, the closing sound plays, the view
            // is despawned, input is restored and the end events fire. Skip(1) drops the first
            // value delivered after subscribing, and x must be true.
            inputManager.Apply
                .Skip(1)
                .Where(x => x && storyDialogueView != null && storyDialogueView.gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    if (storyDialogueView != null)
                    {
                        if (storyDialogueView.InProgress)
                        {
                            storyDialogueView.StopPhrase();
                            return;
                        }

                        if (queueDialogues.TryDequeue(out item))
                        {
                            storyDialogueView.Show(item, queueDialogues.Count == 0);
                        }
                        else
                        {
                            audioManager.Play(new FmodAudioData(dialogue.Sound, playersManager.Player.transform, null, 0, true, true));
                            storyDialoguesPool.Despawn(storyDialogueView);
                            storyDialogueView = null;
                            playersManager.EnablePlayerInput(true);
                            // This disposes the subscription that is running this handler, so no
                            // further presses reach the finished dialogue.
                            disposable.Clear();
                            OnDialogueEnd.OnNext(Unit.Default);
                            onEnd?.Invoke();
                        }
                    }
                }).AddTo(disposable);
        }
    }

    public bool CutsceneWasShowed(string id) => ShovedStoryDialogues.Contains(id);

    public void SetFinallBossKilled() => finalBossWasKilled = true;
    public void SetTrueEndingShowed() => trueEndingWasShowed = true;


    /// <summary>
    /// Packs the recorded id list itself, not a copy, together with the three flags.
    /// </summary>
    public StoryDialoguesData Save() => new StoryDialoguesData(ShovedStoryDialogues,FinalBossWasKilled,DrankHollyWater,TrueEndingWasShowed);

    public void Load(StoryDialoguesData data)
    {
        ShovedStoryDialogues = data.ShovedStoryDialogues;
        finalBossWasKilled = data.FinalBossWasKilled;
        drankHollyWater = data.DrankHollyWater;
        trueEndingWasShowed = data.TrueEndingWasShowed;
    }

    public void Dispose()
    {
        disposable?.Dispose();
        eventsDisposable?.Dispose();
    }
}
