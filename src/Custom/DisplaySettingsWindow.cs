/*
 * Display settings panel that spawns one selectable element per supported screen resolution. It
 * forwards resolution, fullscreen and vsync choices to SettingsWindow subjects rather than
 * applying them itself. On enable it reloads the controls from SettingsManager and selects the
 * first control, and on disable it scrolls the list back to its start.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI.Elements;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Custom
{
    public class DisplaySettingsWindow : MonoBehaviour
    {
        [SerializeField]
        private Transform container = default;
        [SerializeField]
        private ScrollRect resolutionsScrollRect = default;
        [SerializeField]
        private UIResolutionElement resolutionElementPrefab = default;
        [SerializeField]
        private Toggle fullScreenToggle = default;
        [SerializeField]
        private Toggle vSyncToggle = default;
        [SerializeField]
        private GameObject firstSelected = default;
        [SerializeField]
        private SettingsWindow settingsWindow = default;
        [SerializeField]
        private TextMeshProUGUI currentResolution = default;

        private List<UIResolutionElement> elements = new();
        private Vector2 scrollRestartPosition = default;
        private IInstantiator instantiator = default;


        [Zenject.Inject]
        private void Init(IInstantiator instantiator)
        {
            this.instantiator = instantiator;
        }
        private void Start()
        {
            // The resolution list is built in reverse of Screen.resolutions order. The elements
            // are created through Zenject's instantiator so that their injected members are
            // filled.
            foreach (Resolution resolution in Screen.resolutions.Reverse())
            {
                UIResolutionElement spawnedElement = instantiator.InstantiatePrefabForComponent<UIResolutionElement>(resolutionElementPrefab, container);
                spawnedElement.Init(resolution);
                elements.Add(spawnedElement);
            }

            // All element OnSelect streams merge into one subscription, which AddTo ties to this
            // object's lifetime. A choice updates the label, for example "1920 X 1080 60 Hz", and
            // is pushed to settingsWindow.
            Observable.Merge(elements.Select(x => x.OnSelect))
                .Subscribe(x =>
                {
                    currentResolution.text = $"{x.width} X {x.height} {x.refreshRate} Hz";
                    settingsWindow.OnResolutionChanged.OnNext(x);
                })
                .AddTo(this);


            fullScreenToggle.onValueChanged.AddListener(OnFullScreenToggle);
            vSyncToggle.onValueChanged.AddListener(OnVSyncToggle);
            // The content position is captured after the elements are spawned, and OnDisable
            // restores it.
            scrollRestartPosition = resolutionsScrollRect.content.anchoredPosition;
        }
        private void OnEnable()
        {
            EventSystem.current.SetSelectedGameObject(firstSelected);
            var currentResolutionValue = SettingsManager.Instance.Resolution.Value;
            fullScreenToggle.isOn = SettingsManager.Instance.IsFullScreen.Value;
            // VSync is stored as an int, and only 1 turns the toggle on, matching the 1 or 0 that
            // OnVSyncToggle sends.
            vSyncToggle.isOn = SettingsManager.Instance.VSync.Value == 1;
            currentResolution.text = $"{currentResolutionValue.x} X {currentResolutionValue.y} {currentResolutionValue.z} Hz";
        }
        private void OnDisable()
        {
            resolutionsScrollRect.content.anchoredPosition = scrollRestartPosition;
        }
        private void OnDestroy()
        {
            fullScreenToggle.onValueChanged.RemoveListener(OnFullScreenToggle);
        }
        private void OnFullScreenToggle(bool value)
        {
            settingsWindow.OnFullScreenChanged.OnNext(value);
        }
        private void OnVSyncToggle(bool value)
        {
            settingsWindow.OnVSyncChanged.OnNext(value ? 1 : 0);
        }
    }
}
