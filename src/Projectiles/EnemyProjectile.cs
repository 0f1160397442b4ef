/*
 * Launches an enemy through its fly manager with the NavMeshAgent disabled, and re-enables the
 * agent whenever the flight stream emits. AddTo ties the subscription to this object's lifetime.
 */
using Projectiles.ProjectileConstructor.Flyers;
using UnityEngine.AI;
using UnityEngine;
using UniRx;

namespace Projectiles
{
    public class EnemyProjectile : MonoBehaviour
    {
        [SerializeField]
        private ProjectileFlyManager projectileFlyManager;
        [SerializeField]
        private NavMeshAgent navMeshAgent;

        public void SetDirection(Vector3 direction)
        {
            navMeshAgent.enabled = false;

            projectileFlyManager.StartFly(direction)
                .Subscribe(_ => navMeshAgent.enabled = true)
                .AddTo(this);
        }
    }
}
