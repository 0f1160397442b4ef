/*
 * Plays a pooled video cutscene together with its timeline, localized voice-over and subtitle
 * queue, and lets the player skip it. When the pool spawns it with a CutsceneData, OnSpawned loads
 * the clip, timeline asset, subtitle keys and audio key, and subscribes to skip input. Play then
 * starts video, audio and timeline inside a fade transition. CloseCutscene is reached by skipping
 * or by an outside caller; it fades again, restores player input, raises OnCutsceneClose, runs the
 * end callback and despawns. OnDespawned then stops playback and drops the subscriptions.
 */
using Architecture;
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Lean.Localization;
using Managers;
using Models;
using Modifiers;
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;
using Zenject;

public class Cutscene : MonoBehaviour, IPoolable<CutsceneData>, IDisposable
{
    [SerializeField] private VideoPlayer player;
    [SerializeField] private PlayableDirector director;
    [SerializeField] private TMP_Text subtitlesView;
    [SerializeField] private CanvasGroup subtitlesContainer;
    [SerializeField] private CanvasGroup hintCanvasGroup;
    /// <summary>
    /// Copied into the shared CutsceneInputManager.HoldTime when this object is injected, so each
    /// injection overwrites the manager's value.
    /// </summary>
    [SerializeField] private float holdTime=1f;

    /// <summary>
    /// Subtitle localization keys, rebuilt from the data on each spawn and consumed one per
    /// NextSubtitle call.
    /// </summary>
    private Queue<string> subtitles;

    private Pool pool;
    private TransitionsFade transitionsFade;
    private CutsceneInputManager cutsceneInputManager;
    private PlayersManager playersManager;
    private AudioManagerFmod audioManagerFmod;
    private WindowInputManager windowInputManager;

    private string audioID;
    private Action onEnd;
    /// <summary>
    /// Becomes true only after the first button press has shown the hint and half a second has
    /// passed; the skip subscription ignores input until then.
    /// </summary>
    private bool canSkip;
    private bool enableInputAfterClose;

    /// <summary>
    /// FMOD event handle returned when Play starts the audio; it is stopped with fade-out and
    /// released in OnDespawned.
    /// </summary>
    private EventInstance cutsceneAudio;

    public Subject<Unit> OnCutsceneStart = new Subject<Unit>();
    public Subject<Unit> OnCutsceneClose = new Subject<Unit>();

    private CompositeDisposable disposable = new CompositeDisposable(); 

    [Inject]
    private void Init(Pool pool, TransitionsFade transitionsFade, CutsceneInputManager cutsceneInputManager,
        PlayersManager playersManager, AudioManagerFmod audioManagerFmod, WindowInputManager windowInputManager)
    {
        this.pool = pool;
        this.transitionsFade = transitionsFade;
        this.cutsceneInputManager = cutsceneInputManager;
        this.playersManager = playersManager;
        this.audioManagerFmod = audioManagerFmod;
        this.windowInputManager = windowInputManager;
        cutsceneInputManager.HoldTime = holdTime;
    }

    public void NextSubtitle() => BuildNextSubtitle().Play();

    public void HideSubtitle() => BuildHideSubtitle().Play();

    /// <summary>
    /// Dequeues the next key and fades the container in over one second with the localized text.
    /// With an empty queue the sequence stays empty, so whatever is currently shown stays as it is.
    /// </summary>
    private Tween BuildNextSubtitle()
    {
        var seq = DOTween.Sequence();

        if (subtitles.TryDequeue(out var subtitle))
        {
            subtitlesView.text = LocalizationManager.GetText(subtitle);
            seq.Append(subtitlesContainer.DOFade(1, 1f));
        }
        
        return seq;
    }

    private Tween BuildShowHint()
    {
        var seq = DOTween.Sequence();
        // From(0) sets alpha to zero before fading, so the hint always fades in from hidden.
        seq.Append(hintCanvasGroup.DOFade(1, 0.5f).From(0));
        return seq;
    }

    private Tween BuildHideSubtitle()
    {
        var seq = DOTween.Sequence();
        seq.Append(subtitlesContainer.DOFade(0, 1f));
        return seq;
    }

    /// <summary>
    /// All closing work runs in the callback passed to BlinkFade. Despawn comes last because
    /// OnDespawned clears playback state and the subscriptions.
    /// </summary>
    public void CloseCutscene()
    {
        transitionsFade.BlinkFade(null, () =>
        {
            playersManager.EnablePlayerInput(enableInputAfterClose);
            OnCutsceneClose.OnNext(Unit.Default);
            onEnd?.Invoke();
            pool.Despawn(this);
        });
    }

    public void OnDespawned()
    {
        // The audio handle is stopped with fade-out before it is released. Clip and playable asset
        // are cleared so the next spawn starts from its own data, and window input, disabled in
        // OnSpawned, is turned back on.
        player.Stop();
        cutsceneAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        cutsceneAudio.release();
        player.clip = null;
        director.Stop();
        director.playableAsset = null;
        subtitles.Clear();
        disposable.Clear();
        windowInputManager.SetActive(true);
    }

    public void Play(Action onStart = null, Action onEnd = null, bool enableInputAfterClose = true)
    {
        this.onEnd = onEnd;
        this.enableInputAfterClose = enableInputAfterClose;
        // With no video clip the cutscene closes at once, which still restores input, fires the
        // end callback and returns the object to the pool.
        if (player.clip == null)
        {
            CloseCutscene();
            return;
        }
            transitionsFade.BlinkFade(null, () =>
            {
                onStart?.Invoke();
                playersManager.EnablePlayerInput(false);
                player.Play();
                cutsceneAudio = audioManagerFmod.Play(new FmodAudioData(audioID, transform, null, 0, true, true));
                director.Play();
            });
    }

    public void OnSpawned(CutsceneData data)
    {
        windowInputManager.SetActive(false);
        player.clip = data.VideoClip;
        director.playableAsset = data.PlayableAsset;
        subtitles = new Queue<string>(data.Subtitles);
        // Russian has its own audio key; every other language shares the Other key.
        audioID = LeanLocalization.CurrentLanguage.Equals("Russian") ? data.AudioKeys.Russian : data.AudioKeys.Other;
        // Skip(1) ignores the first value Apply delivers after subscribing, so only later input
        // can close the cutscene, and only once canSkip is set.
        cutsceneInputManager.Apply
            .Skip(1)
            .Where(_ => gameObject.activeInHierarchy)
            .Where(_ => canSkip)
            .Subscribe(_ =>
            {
                CloseCutscene();
            }).AddTo(disposable);

        // FirstOrDefault keeps only the first press: it fades the hint in, then after 0.5 s, the
        // same length as the hint fade, skipping is allowed. Both subscriptions go into
        // disposable, which OnDespawned clears.
        cutsceneInputManager.OnPressAnyButton
            .Where(_ => gameObject != null && gameObject.activeInHierarchy)
            .FirstOrDefault()
            .Do(_ => BuildShowHint().Play())
            .Delay(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_ =>
            {
                canSkip = true;
            }).AddTo(disposable);
    }

    public void Dispose() => disposable?.Dispose();

    public class Pool : MyMonoPool<CutsceneData, Cutscene>
    {
    }
}
