/*
 * Base behaviour for a UI window. It opens and closes by switching its GameObject on and off. It
 * plays FMOD open and close sounds through an audio manager that Zenject injects, and reports each
 * change to TelraRix.EventManager under the runtime type name. It also raises opened, closed and
 * applied notifications, but the public observables are set only in Awake, so nothing can
 * subscribe before that.
 */
using System;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;


public class ProjectWindow : MonoBehaviour
{
    [field: SerializeField] public bool IsFading { get; private set; }
    /// <summary>
    /// ProjectWindowsManager reads these flags. IsPausing makes opening a window freeze time and
    /// player input, and IsSingle refuses to open a window while another is open.
    /// </summary>
    [field: SerializeField] public bool IsPausing { get; private set; } = true;
    [field: SerializeField] public bool IsSingle { get; private set; } = true;

    public bool IsOpened { get; private set; }

    protected Subject<Unit> onOpened = new Subject<Unit>();
    public IObservable<Unit> OnOpened;

    protected Subject<Unit> onClosed = new Subject<Unit>();
    public IObservable<Unit> OnClosed;

    protected Subject<Unit> onApplied = new Subject<Unit>();
    public IObservable<Unit> OnApplied;

    protected AudioManagerFmod audioManager;

    protected virtual FmodAudioData WindowOpenSound =>
        new("UI/Action_menu/Window_open", transform);

    protected virtual FmodAudioData WindowCloseSound =>
        new("UI/Action_menu/Window_close", transform);

    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }

    public virtual void Awake()
    {
        OnOpened = onOpened.AsObservable();
        OnClosed = onClosed.AsObservable();
        OnApplied = onApplied.AsObservable();

        // Setting the offset and size delta to zero makes the rect fill exactly the area its
        // anchors define, so a window with stretched anchors covers its parent.
        var rt = transform as RectTransform;

        if (rt != null)
        {
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
        }
    }

    public virtual void Start()
    {
    }

    public virtual void Open()
    {
        // The opened event fires before IsOpened is set and the object is activated, so
        // subscribers still see the closed state.
        onOpened.OnNext(Unit.Default);
        IsOpened = true;
        gameObject.SetActive(true);
        audioManager.Play(WindowOpenSound);
        TelraRix.EventManager.SendWindowOpened(GetType().Name);
    }

    public virtual void Close()
    {
        onClosed.OnNext(Unit.Default);
        IsOpened = false;
        gameObject.SetActive(false);
        audioManager.Play(WindowCloseSound);
        TelraRix.EventManager.SendWindowClosed(GetType().Name);
    }

    public virtual void Apply()
    {
        onApplied.OnNext(Unit.Default);
    }
}
