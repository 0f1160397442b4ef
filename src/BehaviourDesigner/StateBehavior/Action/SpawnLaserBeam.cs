/*
 * Spawns a laser beam at this object's position each time the task starts, passing the task's
 * transform and the inspector-set Lykho. It then applies the shared isRotating flag to the spawned
 * beam through SetRotatingAmgular.
 */
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]
    public class SpawnLaserBeam : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private Lykho lykho;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedBool isRotating;


        /// <summary>
        /// Resolved from the DI container in OnAwake, which OnStart relies on.
        /// </summary>
        private LykhoLaserBeam.Pool pool;
        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoLaserBeam.Pool>();
        }
        public override void OnStart()
        {
            
            pool.Spawn(transform.position, transform, lykho).SetRotatingAmgular(isRotating.Value);
        }
    }
}
