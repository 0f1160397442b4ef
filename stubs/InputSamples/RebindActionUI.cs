// Stand-in for the Input System's rebinding sample (RebindActionUI, as the game extends it with OnUpdate and SetDevice):
// a row acting on one binding of its action (the action reference and the binding id, as the sample's fields). A rebind
// applies a binding override to that binding and raises OnUpdate; reset removes the override. The sample's interactive
// rebind waits for the control a player presses; here Rebind(path), the stand-in's way in for a test, gives that control.
using System;
using UniRx;

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    public class RebindActionUI : MonoBehaviour
    {
        [SerializeField] private InputActionReference m_Action;
        [SerializeField] private string m_BindingId;
        private readonly Subject<Unit> onUpdate = new Subject<Unit>();

        public IObservable<Unit> OnUpdate => onUpdate;
        public InputActionReference actionReference { get => m_Action; set { m_Action = value; UpdateBindingDisplay(); } }
        public string bindingId { get => m_BindingId; set { m_BindingId = value; UpdateBindingDisplay(); } }
        public string BindingDisplayString { get; private set; } = "";
        public InputDevice Device { get; private set; }

        /// <summary>The row's action and the index of its binding (by id), as the sample resolves them.</summary>
        public bool ResolveActionAndBinding(out InputAction action, out int bindingIndex)
        {
            bindingIndex = -1;
            action = m_Action != null ? m_Action.action : null;
            if (action == null || string.IsNullOrEmpty(m_BindingId)) return false;
            bindingIndex = action.GetBindingIndex(new InputBinding { id = new Guid(m_BindingId) });
            return bindingIndex >= 0;
        }

        /// <summary>The control a player pressed for this row, as the interactive rebind completes with it.</summary>
        public void Rebind(string path)
        {
            if (!ResolveActionAndBinding(out var action, out var index)) return;
            action.ApplyBindingOverride(index, path);
            UpdateBindingDisplay();
            onUpdate.OnNext(Unit.Default);
        }

        public void ResetToDefault()
        {
            if (!ResolveActionAndBinding(out var action, out var index)) return;
            // Removes the override of this one binding only, unlike the sample's reset, which
            // removes the overrides of all of a composite binding's parts.
            action.RemoveBindingOverride(index);
            UpdateBindingDisplay();
        }

        public void UpdateBindingDisplay() =>
            BindingDisplayString = ResolveActionAndBinding(out var action, out var index) ? action.bindings[index].ToDisplayString() : "";

        /// <summary>Shows the binding for the given device, or for the one shown before when none is given.</summary>
        public void SetDevice(InputDevice device = null)
        {
            if (device != null) Device = device;
            UpdateBindingDisplay();
        }
    }
}
