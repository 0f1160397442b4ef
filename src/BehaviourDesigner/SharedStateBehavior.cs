/*
 * Shares a StateBehaviour between tree tasks. A bare value converts implicitly into a new wrapper.
 */
using BehaviorDesigner.Runtime;

namespace BehaviourDesigner
{
    public class SharedStateBehavior : SharedVariable<StateBehaviour>
    {
        public static implicit operator SharedStateBehavior(StateBehaviour value)
        {
            return new SharedStateBehavior {Value = value};
        }
    }
}
