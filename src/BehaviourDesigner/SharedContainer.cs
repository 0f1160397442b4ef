/*
 * Shares a Zenject DiContainer between tree tasks. A bare container converts implicitly into a new
 * wrapper.
 */
using BehaviorDesigner.Runtime;
using Zenject;

namespace BehaviourDesigner
{
    public class SharedContainer : SharedVariable<DiContainer>
    {
        public static implicit operator SharedContainer(DiContainer value)
        {
            return new SharedContainer {Value = value};
        }
    }
}
