/*
 * Location choice window. Back only raises OnBack, while Play prepares the players and loads the
 * forest generation scene once. Apply confirms whichever Button is selected and resets the time
 * scale after it.
 */
using Custom;
using Managers;
using Models;
using TelraRix;
using TMPro;
using UI.Elements;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Observable = UniRx.Observable;
using Unit = UniRx.Unit;

namespace UI.Windows
{
    public class SelectLocationWindow : Window
    {
        [SerializeField] private TextMeshProUGUI loadingText;
        [SerializeField] private GameObject applyButton;

        public Subject<Unit> OnBack = new Subject<Unit>();

        /// <summary>
        /// Set after the first completed Play, so further calls return at once and cannot start a
        /// second load.
        /// </summary>
        private bool isApplyed = false;

        private LocationManager locationManager;
        private PlayersManager playersManager;
        private AudioManagerFmod audioManager;
        private TransitionsFade transitionsFade;

        [Inject]
        private void Init(LocationManager locationManager, AudioManagerFmod audioManager, TransitionsFade transitionsFade, PlayersManager playersManager)
        {
            this.locationManager = locationManager;
            this.audioManager = audioManager;
            this.transitionsFade = transitionsFade;
            this.playersManager = playersManager;
        }

        public override void Open()
        {
            base.Open();

            loadingText.gameObject.SetActive(false);
            // Selection starts on the apply button, so confirm input works as soon as the window
            // opens.
            EventSystem.current.SetSelectedGameObject(applyButton);
        }

        public void Back()
        {
            OnBack.OnNext(Unit.Default);
        }

        public void Play()
        {
            if (isApplyed)
                return;

            // Subscribers to onApplied are notified first, before time scale, cooldowns and health
            // are changed.
            onApplied.OnNext(Unit.Default);
            Helpers.TimeScaleHelper.Reset();

            loadingText.gameObject.SetActive(true);

            audioManager.Play(new FmodAudioData("UI/LocationChoose/LocationSelected"));
            EventManager.SendLocationSelected("ForestGeneration");

            // Every player's ultimate cooldown is set to zero, but only the main player's health
            // is refilled to its maximum below.
            playersManager.Players.ForEach(x => 
                x.UltimateManager.Cooldown.ChangeTo(0));

            transitionsFade.ActivateLoadingTextOnce();

            var health = playersManager.Player.StatsManagerPlayer.Health;
            health.ChangeTo(health.MaxValue.Value);

            // The flag is set only after RestartTo returns, so if a step above throws, Play can
            // run again.
            locationManager.RestartTo("ForestGeneration", false);
            isApplyed = true;
        }

        public override void Apply()
        {
            // Both EventSystem.current and the selection are checked for null. With no selected
            // Button nothing happens, not even the time-scale reset.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            {
                EventSystem.current.currentSelectedGameObject.TryGetComponent(out Button button);

                if (button == null)
                    return;

                base.Apply();
                button.onClick.Invoke();
                Helpers.TimeScaleHelper.Reset();
            }
        }
    }
} 
