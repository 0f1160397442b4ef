/*
 * Runs the input-rebinding settings screen. Whenever any RebindActionUI reports an update, every
 * button refreshes its display and device, bindings are re-applied through the event-system
 * handler, and the current input device is re-published. Reset All restores every binding to its
 * default and then re-applies bindings the same way. Back forwards to the settings window's OnBack
 * subject. Device changes are pushed to every button, and enabling the window selects the
 * configured first element.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.InputSystem.Samples.RebindUI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Custom
{
    public class InputSettingsWindow : MonoBehaviour
    {
        [SerializeField] private Transform buttonsContainer;
        [SerializeField] private Button resetAllButton;
        [SerializeField] private Button backButton;
        [SerializeField] private GameObject firstSelected;
        [SerializeField] private SettingsWindow settingsWindow;

        private List<RebindActionUI> buttons = new List<RebindActionUI>();
        private bool isRebinding;
        private InputActionRebindingExtensions.RebindingOperation rebindingOperation;
        private Managers.DeviceManager deviceManager;
        private EventSystemHandler eventSystemHandler;
        private PlayerInput playerInput;

        [Inject]
        private void Init(Managers.DeviceManager deviceManager, EventSystemHandler eventSystemHandler, PlayerInput playerInput)
        {
            this.deviceManager = deviceManager;
            this.eventSystemHandler = eventSystemHandler;
            this.playerInput = playerInput;

            // The list is filled in Init, before Start subscribes to it. RebindActionUI components
            // added to the container later are not included.
            buttons = buttonsContainer.GetComponentsInChildren<RebindActionUI>().ToList();
        }

        private void Start()
        {
            foreach (var ui in buttons)
            {
                ui.OnUpdate.Subscribe(_ =>
                {
                    buttons.ForEach(x => {
                        x.UpdateBindingDisplay();
                        x.SetDevice();
                        eventSystemHandler.RebindSimilar(playerInput);
                        // SetValueAndForceNotify re-publishes the same device so that subscribers,
                        // including the one in Start that calls SetDevice on every button, run
                        // again even though the value did not change.
                        deviceManager.InputDevice.SetValueAndForceNotify(deviceManager.InputDevice.Value);
                    });
                }).AddTo(this);
            }

            resetAllButton.OnClickAsObservable().Subscribe(_ =>
            {
                buttons.ForEach(x => {
                    x.ResetToDefault();
                });
                eventSystemHandler.RebindSimilar(playerInput);
                deviceManager.InputDevice.SetValueAndForceNotify(deviceManager.InputDevice.Value);
            }).AddTo(this);

            backButton.OnClickAsObservable().Subscribe(_ =>
            {
                settingsWindow.OnBack.OnNext(Unit.Default);
            }).AddTo(this);

            deviceManager.InputDevice.Subscribe(x =>
            {
                buttons.ForEach(y => y.SetDevice(x));
            }).AddTo(this);
        }

        private void OnEnable()
        {
            EventSystem.current.SetSelectedGameObject(firstSelected);
        }
    }
}
