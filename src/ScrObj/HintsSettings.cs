/*
 * Stores button-hint data (label, sprite or localization key) per control scheme and per control,
 * and works out which entry to show for an action. OnValidate fills Bindings with an empty
 * HintSettings for each control that a scheme's bindings point at. At runtime a device, or an
 * action's controls, is turned into a scheme name. The action's binding for that scheme then gives
 * the control name that selects the entry, with a display-string fallback when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Settings/Hints", fileName = "NewHintsSettings")]
    public class HintsSettings : SerializedScriptableObject
    {
        /// <summary>
        /// Order matters: lookups take the first key contained in the device name, and the default
        /// scheme comes last. A new list is built on every access.
        /// </summary>
        private List<string> devicesKeys => new List<string> { "XInput", "Dual", "Switch", DefaultScheme };
        
        /// <summary>
        /// The outer key is a scheme name and the inner key a control name from GetKeyForBinding.
        /// Runtime lookups index the outer level directly.
        /// </summary>
        [field: SerializeField]
        private Dictionary<string, Dictionary<string, HintSettings>> Bindings { get; } = new();

        private const string DefaultScheme = "Xbox";

        private PlayerInput playerInput;
        
        private void OnValidate()
        {
            playerInput = new PlayerInput();
            foreach (var controlScheme in playerInput.controlSchemes)
            {
                if(!Bindings.ContainsKey(controlScheme.name))
                    Bindings[controlScheme.name] = new Dictionary<string, HintSettings>();
                
                var schemeBindings = Bindings[controlScheme.name];
                var bindings = playerInput.bindings.Where(x => x.groups == controlScheme.name);
                foreach (var binding in bindings)
                {
                    
                    string key = GetKeyForBinding(binding);
                        
                    // Existing entries are kept, so inspector edits survive revalidation, and
                    // stale entries are not removed.
                    if(!schemeBindings.ContainsKey(key))
                        schemeBindings[key] = new HintSettings();
                }
            }
        }

        /// <summary>
        /// Tries, in turn, a scheme requiring exactly this device, then a scheme whose requirement
        /// path contains the first devicesKeys entry found in the device name, then a scheme named
        /// after that entry, and finally the default. For a device named "DualShock4GamepadHID" the
        /// entry found is "Dual".
        /// </summary>
        public string GetNearestScheme(InputDevice inputDevice)
        {
            string requiredDeviceName = $"<{inputDevice.name}>";

            if (playerInput == null)
                playerInput = new PlayerInput();
            
            // InputControlScheme is a struct, so when nothing matches FirstOrDefault yields a
            // default whose name is null instead of throwing.
            string schemeName = playerInput.controlSchemes
                .FirstOrDefault(scheme => scheme.deviceRequirements.Any(d => d.controlPath == requiredDeviceName)).name;
            // Если не нашли, то ищем лучшую схему для данного устройства
            string nearestDevice = devicesKeys.FirstOrDefault(x => requiredDeviceName.Contains(x));
            
            if (string.IsNullOrEmpty(schemeName))
            {
                if (nearestDevice != null)
                {
                    // Если не нашли, то ищем наиболее подходящую
                    schemeName = playerInput.controlSchemes
                        .FirstOrDefault(scheme => scheme.deviceRequirements.Any(d => d.controlPath.Contains(nearestDevice))).name;
                    
                    // Если даже наиболее подходящую не нашли,
                    // то берём схему с именем устройства
                    if (string.IsNullOrEmpty(schemeName))
                        schemeName = playerInput.controlSchemes.FirstOrDefault(scheme => scheme.name == nearestDevice).name;
                }
                else
                {
                    schemeName = DefaultScheme;
                }
            }
            if (string.IsNullOrEmpty(schemeName))
            {
                schemeName = DefaultScheme;
            }

            return schemeName;
        }
        
        /// <summary>
        /// Bindings must already hold the resolved scheme, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public HintSettings GetSettingsFor(string inputAction, PlayerInput playerInput, InputDevice inputDevice)
        {
            var action = playerInput.FindAction(inputAction);
            string schemeName = GetNearestScheme(inputDevice);
            
            var inputBinding = action.bindings.FirstOrDefault(x => x.groups == schemeName);
            string key = GetKeyForBinding(inputBinding);
            // The fallback has no sprite and UseLocalization is false, so GetButtonName returns
            // the binding's display string.
            if (!Bindings[schemeName].ContainsKey(key))
            {
                return new HintSettings
                {
                    Key = inputBinding.ToDisplayString()
                };
            }
            
            return Bindings[schemeName][key];
        }

        /// <summary>
        /// Strict variant with no fallback: First throws when the action lacks a binding in the
        /// scheme, and the indexers throw on missing keys.
        /// </summary>
        public HintSettings GetSettingsFor(string inputAction, PlayerInput playerInput, string scheme)
        {
            var action = playerInput.FindAction(inputAction);
            var inputBinding = action.bindings.First(x => x.groups == scheme);

            string key = GetKeyForBinding(inputBinding);
            return Bindings[scheme][key];
        }
        
        public HintSettings FindSettings(string inputAction, PlayerInput playerInput)
        {
            var action = playerInput.FindAction(inputAction);
            
            // OrderBy on a bool puts controls on unknown devices first, and the sort is stable, so
            // LastOrDefault takes the last control whose device matches devicesKeys. With keyboard
            // and XInput controls, the XInput one wins. With no controls the name becomes "<>".
            var inputControlsAssume = action.controls.OrderBy(x => devicesKeys.Any(d => x.device.name.Contains(d))).ToList();
            
            // формируем название устройства
            string requiredDeviceName =$"<{inputControlsAssume.LastOrDefault()?.device.name}>";
            
            // выбираем ключ схемы по устройству
            string schemeName = playerInput.controlSchemes
                .FirstOrDefault(scheme => scheme.deviceRequirements.Any(d => d.controlPath.Contains(requiredDeviceName))).name;

            // Ищем лучшую схему для выбранного устройства
            string nearestDevice = devicesKeys.FirstOrDefault(x => requiredDeviceName.Contains(x));
            // Same fallback chain as GetNearestScheme, except that the first match uses Contains
            // instead of equality.
            if (string.IsNullOrEmpty(schemeName))
            {
                if (nearestDevice != null)
                {
                    // Если не нашли, то ищем наиболее подходящую
                    schemeName = playerInput.controlSchemes
                        .FirstOrDefault(scheme => scheme.deviceRequirements.Any(d => d.controlPath.Contains(nearestDevice))).name;
                    
                    // Если даже наиболее подходящую не нашли,
                    // то берём схему с именем устройства
                    if (string.IsNullOrEmpty(schemeName))
                        schemeName = playerInput.controlSchemes.FirstOrDefault(scheme => scheme.name == nearestDevice).name;
                }
                else
                {
                    schemeName = DefaultScheme;
                }
            }

            if (string.IsNullOrEmpty(schemeName))
            {
                schemeName = DefaultScheme;
            }
            
            var inputBinding = action.bindings.FirstOrDefault(x => x.groups == schemeName);
            string key = GetKeyForBinding(inputBinding);
            // This fallback shows the display string of the whole action, not of the single
            // binding.
            if (!Bindings[schemeName].ContainsKey(key))
            {
                return new HintSettings
                {
                    Key = action.GetBindingDisplayString()
                };
            }
            
            return Bindings[schemeName][key];
        }
        
        /// <summary>
        /// Returns the segment after the first '/', for example "leftStick" from
        /// "&lt;Gamepad&gt;/leftStick/x". A null or empty path gives "".
        /// </summary>
        private string GetKeyForBinding(InputBinding binding)
        {
            if (!binding.effectivePath.IsNullOrEmpty())
            {
                return binding.effectivePath.Split('/')[1];
            }

            return "";
        }
    }

    [Serializable]
    public struct HintSettings
    {
        public string Key;
        public Sprite Sprite;

        /// <summary>
        /// Returns Key unless UseLocalization is set, in which case LocalizationKey is looked up
        /// through LocalizationManager.
        /// </summary>
        public string GetButtonName()
        {
            if (!UseLocalization)
                return Key;

            return LocalizationManager.GetText(LocalizationKey);
        }

        public bool UseLocalization;
        [Lean.Localization.LeanTranslationName]
        public string LocalizationKey;
    }
}
