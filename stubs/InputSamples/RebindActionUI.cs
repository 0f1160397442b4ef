// Stand-in for the Input System's rebinding sample (RebindActionUI, as the game extends it with OnUpdate and SetDevice),
// plain: a button holding one binding path. Rebind(path), the stand-in's way in for a test, sets the binding as an
// interactive rebind would and raises OnUpdate.
using System;
using UniRx;

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    public class RebindActionUI : MonoBehaviour
    {
        [SerializeField] private string defaultBindingPath = "";
        [NonSerialized] private string bindingPath;
        private readonly Subject<Unit> onUpdate = new Subject<Unit>();

        public IObservable<Unit> OnUpdate => onUpdate;
        public string BindingPath => bindingPath ?? defaultBindingPath;
        public string BindingDisplayString { get; private set; } = "";
        public InputDevice Device { get; private set; }

        public void Rebind(string path)
        {
            bindingPath = path;
            UpdateBindingDisplay();
            onUpdate.OnNext(Unit.Default);
        }

        public void ResetToDefault()
        {
            bindingPath = null;
            UpdateBindingDisplay();
        }

        public void UpdateBindingDisplay() => BindingDisplayString = BindingPath;

        /// <summary>Shows the binding for the given device, or for the one shown before when none is given.</summary>
        public void SetDevice(InputDevice device = null)
        {
            if (device != null) Device = device;
            UpdateBindingDisplay();
        }
    }
}
