/*
 * Pause menu view. It raises one subject per menu action for a presenter to react to, selects the
 * continue button when opened, and hides the hub button when the location is the hub.
 */
using Lean.Localization;
using Managers;
using Models;
using TMPro;
using UI.Elements;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.Windows
{
    public class PauseWindow : Window
    {
        [SerializeReference] private Button continueButton;
        [SerializeReference] private Button hubButton;


        /// <summary>
        /// Each subject is fired only by its matching public method below; the window does nothing
        /// else with these actions.
        /// </summary>
        public Subject<Unit> OnExit = new Subject<Unit>();
        public Subject<Unit> OnContinue = new Subject<Unit>();
        public Subject<Unit> OnReturn = new Subject<Unit>();
        public Subject<Unit> OnDeleteSave = new Subject<Unit>();
        public Subject<Unit> OnSettings = new Subject<Unit>();
        public Subject<Unit> OnWishList = new Subject<Unit>();
        public Subject<Unit> OnDiscord = new Subject<Unit>();

        private LocationManager locationManager;
        private bool isHub;

        /// <summary>
        /// Both sounds build a new FmodAudioData bound to this transform on every access.
        /// </summary>
        protected override FmodAudioData WindowCloseSound => new FmodAudioData("UI/PauseWindow/PauseClose", transform);
        protected override FmodAudioData WindowOpenSound => new FmodAudioData("UI/PauseWindow/PauseOpen", transform);

        [Inject]
        private void Init(LocationManager locationManager)
        {
            this.locationManager = locationManager;
        }

        public override void Awake()
        {
            base.Awake();

            // isHub is decided once in Awake, from the generation type current at that moment, and
            // is not checked again.
            if (locationManager.CurrentGenerationType == "BeachLocation")
                isHub = true;

            hubButton.gameObject.SetActive(!isHub);
        }

        public override void Open()
        {
            base.Open();
            EventSystem.current.SetSelectedGameObject(continueButton.gameObject);
        }

        public override void Apply()
        {
            // Apply acts only when the selected object carries a Button. Then the base Apply runs
            // and the button's onClick is invoked, so confirming reaches the same handler as
            // clicking.
            if (EventSystem.current.currentSelectedGameObject == null)
                return;

            EventSystem.current.currentSelectedGameObject.TryGetComponent(out Button button);

            if (button == null)
                return;

            base.Apply();
            button.onClick.Invoke();
        }

        public void Continue()
        {
            OnContinue.OnNext(Unit.Default);
        }

        public void ReturnToHub()
        {
            OnReturn.OnNext(Unit.Default);
        }

        public void Exit()
        {
            OnExit.OnNext(Unit.Default);
        }

        public void DeleteSave()
        {
            OnDeleteSave.OnNext(Unit.Default);
        }

        public void Settings()
        {
            OnSettings.OnNext(Unit.Default);
        }
        
        public void WishList()
        {
            OnWishList.OnNext(Unit.Default);
        }

        public void Discord()
        {
            OnDiscord.OnNext(Unit.Default);
        }
    }
} 
