/*
 * Tracks open windows and coordinates pausing, fading and player input around them. Open records
 * the window and opens it two frames later, fades in for fading windows, and for pausing windows
 * turns off every player's input and pauses time. Close undoes each of these once no remaining
 * window needs it: time resumes when no pausing window is left, the fade clears when no fading
 * window is left, input returns two frames later, and the busy flag clears one frame after the
 * list empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlmostEngine.Preview;
using Effects.Base;
using Managers;
using UI.General;
using UniRx;
using Zenject;

namespace UI.Windows
{
    public class WindowsManager : IDisposable
    {
        /// <summary>
        /// Set only when a delayed open runs and cleared one frame after the last window closes, so
        /// during the two-frame delay it can still read false.
        /// </summary>
        public bool IsAnyWindowOpened { get; private set; }
        
        public List<Window> Windows => windows;
        
        private List<Window> windows = new List<Window>();

        private CompositeDisposable disposable = new CompositeDisposable();

        private PlayersManager playersManager;
        private UIFade fade;

        private Subject<Unit> enablePlayersStream = new Subject<Unit>();
        private Subject<Unit> setAllWindowsClosedStream = new Subject<Unit>();

        public WindowsManager(PlayersManager playersManager, UIFade fade)
        {
            this.playersManager = playersManager;
            this.fade = fade;
            
            enablePlayersStream.DelayFrame(2).Subscribe(_ =>
            {
                this.EnablePlayers();
            }).AddTo(disposable);

            setAllWindowsClosedStream.DelayFrame(1).Subscribe(_ =>
            {
                IsAnyWindowOpened = false;
            }).AddTo(disposable);
        }

        public void Open(Window window)
        {
            // A single window is refused while another window is open, but a non-single window
            // opens regardless of this flag.
            if (window.IsSingle && IsAnyWindowOpened)
            {
                return;
            }

            windows.Add(window);
            
            // Open must be 2 frames after pressing the button, because can be triggered by command, but pressing event,
            // to prevent bugs, when using the "mouse1" button, is use "2" and not "1" in "DelayFrame".
            MyObservable.Just()
                .DelayFrame(2)
                .First()
                .Subscribe(_ =>
                {
                    window.Open();
                    IsAnyWindowOpened = true;
                }).AddTo(disposable); ;

            if (window.IsFading)
            {
                fade.FadeIn();
            }

            if (!window.IsPausing)
            {
                return;
            }
            
            playersManager.Players.ForEach(player => { player.PlayerInputManager.SetActive(false);});
            
            Helpers.TimeScaleHelper.Pause();
        }

        public void Close(Window window)
        {
            window.Close();
            
            this.windows.Remove(window);

            // Time resumes only when the closed window paused and no remaining window pauses;
            // closing a non-pausing window never resets time.
            var canEnablePlayers = window.IsPausing && this.windows.All(b => !b.IsPausing);
            if (canEnablePlayers)
            {
                Helpers.TimeScaleHelper.Reset();
            }

            var canFadeOut = this.windows.All(c => !c.IsFading);
            if (canFadeOut)
            {
                fade.FadeOut();
            }

            var windowIsEmpty = this.windows.IsEmpty();
            if (windowIsEmpty)
            {
                setAllWindowsClosedStream.OnNext(Unit.Default);
            }

            // Input returns when time resumes or when no windows remain, so closing the last
            // non-pausing window also re-enables the players.
            if (canEnablePlayers || windowIsEmpty)
            {
                enablePlayersStream.OnNext(Unit.Default);
            }
        }

        private void EnablePlayers()
        {
            this.playersManager.Players.ForEach(player => player.PlayerInputManager.SetActive(true));
        }
        
        public void Dispose()
        {
            this.disposable?.Dispose();
        }
    }
}
