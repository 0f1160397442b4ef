/*
 * Drives the pause window and pauses or resumes the FMOD SFX bus around it. Pause input toggles
 * the window, opening it with the current player, and the menu actions lead to the exit, settings
 * or save-deletion flows. Opening pauses the bus at once. Closing checks again two frames later
 * and resumes the bus only if no window is open, so moving from pause into another window keeps
 * SFX paused.
 */
using Architecture;
using FMODUnity;
using Managers;
using Modifiers;
using TelraRix;
using UI.Elements;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Windows
{
    public class PauseWindowPresenter : DataWindowPresenter<PauseWindow, PlayerStateBehaviour>
    {
        /// <summary>
        /// When false, pause input is ignored; the window's own buttons still work.
        /// </summary>
        public bool Enabled = true;

        [Inject] private SettingsWindowPresenter settingsWindowPresenter;
        private WindowsManager windowsManager;

        public PauseWindowPresenter(GameManager gameManager, WindowInputManager windowInput, PauseWindow window, WindowsManager windowsManager, LocationManager locationManager, PlayersManager playersManager, AudioManagerFmod audioManager, ExitWindowPresenter exitWindowPresenter) : base(windowInput, window, windowsManager)
        {
            var player = playersManager.Player;
            this.windowsManager = windowsManager;

            // In the hub location the player is read again on each press and may be null.
            // Elsewhere the player captured at construction is used.
            if (locationManager.CurrentGenerationType == "BeachLocation")
            {
                windowInput.Pause
                    .Where(_ => playersManager.Player != null && playersManager.Player.gameObject.activeInHierarchy)
                    .Where(_ => !windowsManager.IsAnyWindowOpened)
                    .Where(_ => Enabled)
                    .Do(_ =>
                    {
                        if (!window.IsOpened)
                            Open(playersManager.Player);
                        else
                            Close();
                    })
                    .DelayFrame(2)
                    .Subscribe(_ =>
                    {
                        // Runs two frames after the toggle and resumes SFX only if no window is
                        // open at that point.
                        if (!windowsManager.IsAnyWindowOpened)
                        {
                            var bgMusic = RuntimeManager.GetBus("bus:/SFX");

                            bgMusic.setPaused(false);
                        }
                    })
                    .AddTo(disposable);
            }
            else
            {
                // Outside the hub, Skip(1) drops the first press that passes the filters, so that
                // press never toggles the window.
                windowInput.Pause
                    .Where(_ => player.gameObject.activeInHierarchy)
                    .Where(_ => !windowsManager.IsAnyWindowOpened)
                    .Where(_ => Enabled)
                    .Skip(1)
                    .Do(_ =>
                    {
                        if (!window.IsOpened)
                            Open(playersManager.Player);
                        else
                            Close();
                    })
                    .DelayFrame(2)
                    .Subscribe(_ =>
                    {
                        if (!windowsManager.IsAnyWindowOpened)
                        {
                            var bgMusic = RuntimeManager.GetBus("bus:/SFX");

                            bgMusic.setPaused(false);
                        }
                    })
                    .AddTo(disposable);
            }

            window.OnContinue
                .Subscribe(_ =>
                {
                    // Continue resumes SFX at once instead of waiting for the delayed check in
                    // Close.
                    var bgMusic = RuntimeManager.GetBus("bus:/SFX");

                    bgMusic.setPaused(false);
                    Close();
                })
                .AddTo(disposable);

            window.OnReturn
                .Subscribe(_ =>
                {
                    // The exit window opens before this one closes, so the delayed check in Close
                    // finds a window open and SFX stays paused. Return asks for a restart into
                    // "BeachLocation" with IsHub set.
                    exitWindowPresenter.Open(new ExitWindowPresenter.Data() { Window = window, SceneToRestart = "BeachLocation", IsHub = true });
                    Close();
                })
                .AddTo(disposable);

            window.OnExit
                .Subscribe(_ =>
                {
                    exitWindowPresenter.Open(new ExitWindowPresenter.Data() { Window = window, SceneToRestart = "StartGame", IsHub = false });
                    Close();
                })
                .AddTo(disposable);

            window.OnSettings
                .Subscribe(_ =>
                {
                    // The order matches the exit handlers: settings open first, so the delayed
                    // resume in Close is skipped.
                    settingsWindowPresenter.Open(window);
                    Close();
                })
                .AddTo(disposable);

            window.OnWishList
                .Subscribe(_ =>
                {
                    // Opens an external page and records the button press through EventManager;
                    // the pause window stays open.
                    Application.OpenURL("https://store.steampowered.com/app/APP_ID/Folk_Hero/");
                    EventManager.UIButtonPressed("pause", "wish_list");
                })
                .AddTo(disposable);

            // DeleteCurrentSave takes the delete-save stream and returns a stream. Each emission
            // stops all music, closes the window and restarts to the hub.
            gameManager.DeleteCurrentSave(window.OnDeleteSave)
                .Subscribe(_ =>
                {
                    audioManager.StopAllMusic(false);
                    Close();
                    locationManager.RestartToHub();
                })
                .AddTo(disposable);
        }

        public override void Open(PlayerStateBehaviour data)
        {
            // The SFX bus is paused before base.Open runs.
            var bgMusic = RuntimeManager.GetBus("bus:/SFX");

            bgMusic.setPaused(true);

            base.Open(data);
        }

        public override void Close()
        {
            // IntervalFrame(2).First() fires once, two frames later. The subscription goes into
            // the presenter's disposable, so disposing the presenter cancels a pending check.
            Observable.IntervalFrame(2)
                .First()
                .Subscribe(_ =>
                {
                    if (!windowsManager.IsAnyWindowOpened)
                    {
                        var bgMusic = RuntimeManager.GetBus("bus:/SFX");

                        bgMusic.setPaused(false);
                    }
                })
                .AddTo(disposable);

            base.Close();
        }
    }
} 
