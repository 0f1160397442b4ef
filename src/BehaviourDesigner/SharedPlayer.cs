/*
 * Shares a PlayerStateBehaviour between tree tasks. A bare value converts implicitly into a new
 * wrapper.
 */
using BehaviorDesigner.Runtime;
using Zenject;

namespace BehaviourDesigner
{
    public class SharedPlayer : SharedVariable<PlayerStateBehaviour>
    {
        public static implicit operator SharedPlayer(PlayerStateBehaviour value)
        {
            return new SharedPlayer {Value = value};
        }
    }
}
