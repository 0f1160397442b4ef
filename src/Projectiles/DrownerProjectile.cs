/*
 * Turns a Drowner into a thrown projectile whose NavMeshAgent stays off while the fly manager
 * moves it. On the flight stream's first emission, the Drowner is restored to full health, its
 * agent is re-enabled, and its states are rebuilt and set to idle.
 */
using global::Projectiles.ProjectileConstructor.Flyers;
using UnityEngine;
using UniRx;

namespace Projectiles
{
    public class DrownerProjectile : Projectile
    {
        [SerializeField]
        private Drowner drowner;

        [SerializeField]
        private ProjectileFlyManager flyManager;

        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            drowner.Agent.enabled = false;
            // First() reacts only to the first emission, so the reset runs once per throw.
            flyManager.StartFly(direction).First().Subscribe(_ =>
            {
                drowner.StatsManager.Health.ChangeTo(drowner.StatsManager.Health.MaxValue.Value);

                drowner.Agent.enabled = true;
                drowner.ConfigureStates();
                drowner.StateMachine.SetState(drowner.IdleState);
            });
        }
    }
}
