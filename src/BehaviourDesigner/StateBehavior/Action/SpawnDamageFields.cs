/*
 * Spawns one damage field from the pool each time the task starts, at this object's position and
 * with its transform passed along. The pool is resolved from the DI container in OnAwake, which
 * must run first.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]

    public class SpawnDamageFields : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        private LykhoDamageFields.Pool pool;
        private PlayersManager playersManager;

        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;
        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoDamageFields.Pool>();
        }

        public override void OnStart()
        {
            pool.Spawn(transform.position, transform);
        }
    }
}
