/*
 * Base class for UI windows: Open and Close emit the matching stream, set IsOpened, show or hide
 * the game object, play the open or close sound and report the window's type name to the event
 * manager. The serialized flags tell the windows manager whether the window pauses, fades or must
 * be the only one open.
 */
using System;
using Managers;
using TelraRix;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Windows
{

public abstract class Window : MonoBehaviour
{
    [field: SerializeField] public bool IsPausing { get; private set; } = true;

    [field: SerializeField] public bool IsSingle { get; private set; } = true;

    [field: SerializeField] public bool IsFading { get; private set; }
    public bool IsOpened { get; private set; }

    public IObservable<Unit> OnOpened;
    public IObservable<Unit> OnClosed;
    public IObservable<Unit> OnApplied;

    protected Subject<Unit> onOpened = new Subject<Unit>();
    protected Subject<Unit> onClosed = new Subject<Unit>();
    protected Subject<Unit> onApplied = new Subject<Unit>();

    protected AudioManagerFmod audioManager;

    protected virtual Models.FmodAudioData WindowOpenSound =>
        new Models.FmodAudioData("UI/Action_menu/Window_open", transform, null, 0f, true, true);

    protected virtual Models.FmodAudioData WindowCloseSound =>
        new Models.FmodAudioData("UI/Action_menu/Window_close", transform, null, 0f, true, true);

    /// <summary>
    /// Zenject calls this on injection; the public streams stay null until then, so subscribers
    /// must wait for injection.
    /// </summary>
    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
        
        OnOpened = onOpened.AsObservable();
        OnClosed = onClosed.AsObservable();
        OnApplied = onApplied.AsObservable();
    }
    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Open()
    {
        // Subscribers to OnOpened run before IsOpened is set and before the object is activated.
        onOpened.OnNext(Unit.Default);
        IsOpened = true;
        gameObject.SetActive(true);
        audioManager.Play(WindowOpenSound);
        EventManager.SendWindowOpened(GetType().Name);
    }

    public virtual void Close()
    {
        onClosed.OnNext(Unit.Default);
        IsOpened = false;
        gameObject.SetActive(false);
        audioManager.Play(WindowCloseSound);
        EventManager.SendWindowClosed(GetType().Name);
    }

    public virtual void Apply()
    {
        onApplied.OnNext(Unit.Default);
    }
}

}
