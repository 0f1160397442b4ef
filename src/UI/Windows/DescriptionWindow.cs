/*
 * Inventory and description window laid over the HUD. Init, run by injection, disables HUD
 * interaction and statistics, caches pop-up openers and info panels, finds the primary-hand
 * element for first selection and the artifact panel, and adds a full map widget only when a map
 * graph manager is bound. Open shows the HUD, re-subscribes so that any opener or info panel
 * signalling open closes them all, re-enables interaction, and selects firstSelected after the
 * first movement or direction input. Close reverses these steps, hiding the HUD only in the base
 * location. Apply clicks the selected Button.
 */
using System.Collections.Generic;
using System.Linq;
using Equipment;
using Managers;
using Modifiers;
using Models;
using UI.MiniMap;
using UI.PopUp;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.Windows
{
    public class DescriptionWindow : Window
    {
        [SerializeField] private FullMapWidget fullMapWidget;
        
        private List<PopUpOpener> popUpOpeners = new List<PopUpOpener>();
        private List<EquipInfoUi> equipInfoUis = new List<EquipInfoUi>();
        /// <summary>
        /// Holds the cross-closing subscriptions of one open session; recreated on Open and
        /// disposed on Close.
        /// </summary>
        private CompositeDisposable disposable = new CompositeDisposable();
        private WindowInputManager windowInputManager;
        private LocationManager locationManager;
        private ArtifactPanel artifactPanel;
        private GameObject firstSelected;

        /// <summary>
        /// Zenject injects fields before calling [Inject] methods, so this is already set in Init
        /// when it is bound.
        /// </summary>
        [InjectOptional] private MapGraphManager mapGraphManager;

        public UIManager UiManager { get; private set; }

        protected override FmodAudioData WindowOpenSound => new FmodAudioData("UI/Inventory/InventoryOpen", null, null, 0);
        protected override FmodAudioData WindowCloseSound =>new FmodAudioData("UI/Inventory/InventoryClose", null, null, 0);
        

        [Inject]
        private void Init(IInstantiator instantiator, UIManager uiManager, WindowInputManager windowInputManager, LocationManager locationManager)
        {
            UiManager = uiManager;
            this.locationManager = locationManager;
            popUpOpeners = uiManager.GetPopUpOpeners();
            equipInfoUis = uiManager.GetEquipInfoUis();
            this.windowInputManager = windowInputManager;
            UiManager.SetInteraction(false);
            UiManager.SetActiveStatistic(false);
            UiManager.ArtifactPanel.SetInteractable(false);
            uiManager.SetActiveStatistic(false);
            // A UIPrimaryHand must exist in the scene when Init runs.
            firstSelected = FindObjectOfType<UIPrimaryHand>().gameObject;
            artifactPanel = FindObjectOfType<ArtifactPanel>();
            if(mapGraphManager != null)
            {
                instantiator.InstantiatePrefabForComponent<FullMapWidget>(fullMapWidget, transform);
            }
        }

        
        public override void Open()
        {
            UiManager.ShowUi();
            // Disposes the previous session's subscriptions so reopening does not stack them.
            disposable?.Dispose();
            disposable = new CompositeDisposable();

            popUpOpeners = UiManager.GetPopUpOpeners();
            equipInfoUis = UiManager.GetEquipInfoUis();
            artifactPanel.SetAlpha(false);
            // UIUltimate pushes true before activating its own panel, so the panel that asked is
            // re-shown right after this hides everything.
            popUpOpeners.Select(opener => opener.OnOpenClose).Merge().Where(x => x).Subscribe(_ =>
            {
                popUpOpeners.ForEach(opener => opener.Close());
                equipInfoUis.ForEach(infoUi => infoUi.gameObject.SetActive(false));
            }).AddTo(disposable);
            equipInfoUis.Select(equipInfo => equipInfo.OnOpenClose).Merge().Where(x => x).Subscribe(_ =>
            {
                popUpOpeners.ForEach(opener => opener.Close());
                equipInfoUis.ForEach(infoUi => infoUi.gameObject.SetActive(false));
            }).AddTo(disposable);

            base.Open();
            UiManager.SetInteraction(true);
            UiManager.SetActiveStatistic(true);
            UiManager.ArtifactPanel.SetInteractable(true);
            
            // Skip(1) drops each stream's first emission; First() reacts to one input only, and
            // DelayFrame(1) waits a frame before setting the selection. AddTo(this) ties it to the
            // component, not to the session disposable.
            Observable.Merge(
                    windowInputManager.Movement.Skip(1), windowInputManager.Direction.Skip(1))
                .First()
                .DelayFrame(1)
                .Subscribe(_ =>
                {
                    EventSystem.current.SetSelectedGameObject(firstSelected);
                }).AddTo(this);
        }
        

        public override void Close()
        {
            
            // The HUD is hidden again only in the base location.
            if(locationManager.IsBase)
            {
                UiManager.HideUi();
            }
            UiManager.SetInteraction(false);
            UiManager.SetActiveStatistic(false);
            UiManager.ArtifactPanel.SetInteractable(false);
            disposable?.Dispose();
            UiManager.ArtifactPanel.ShowMoreButton.interactable = false;
            UiManager.ArtifactPanel.CloseHidenPanel();
            artifactPanel.SetAlpha(true);
            base.Close();
        }

        public override void Apply()
        {
            // Also guards against a missing EventSystem, unlike CallboardWindow.
            if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
                return;

            EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button);
            if (button == null)
                return;
            base.Apply();
            button.onClick.Invoke();
        }

    }
}
