/*
 * Spawns one following sphere per task start, placed on a unit circle around this object in a
 * random direction.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]
    public class SpawnFollowingSpheres : global::BehaviorDesigner.Runtime.Tasks.Action
    {

        private LykhoFollowingSphere.Pool pool;

        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoFollowingSphere.Pool>();
        }

        public override void OnStart()
        {
            // Normalizing a random point inside the unit circle gives a random direction of length
            // 1, so the sphere lands 1 unit away; the Vector2 cast drops z.
            pool.Spawn((Vector2) transform.position + Random.insideUnitCircle.normalized);
        }
    }
}
