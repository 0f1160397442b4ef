// Engine members this stand-in needs that the engine stand-in lacks; the lead folds these into stubs/UnityEngine.
namespace UnityEngine.InputSystem
{
    public partial class InputDevice { }
}
