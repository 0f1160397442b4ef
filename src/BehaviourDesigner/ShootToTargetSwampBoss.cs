/*
 * On every update it creates a projectile, aims it at the player with optional spread, and plays a
 * spit sound at the head. The factory and audio manager are resolved from the container on each
 * call rather than cached.
 */
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using Models;
using Projectiles;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner
{
    [TaskCategory("_Actors/Swamp Boss")]
    public class ShootToTargetSwampBoss : Conditional
    {
        [SerializeField] private MapGraphSwampBossManager mapGraph;
        [SerializeField] private Projectile prefab;
        [SerializeField] private UnityEngine.Transform head;
        [SerializeField] private float lifeTime;
        [SerializeField] private float distance = .5f;
        public SharedPlayer Player;
        public SharedContainer Container;
        private Projectile.Pool pool;
        private float lastShotTime;

        private const float minimumMagnitude = 0.1f;

        public override TaskStatus OnUpdate()
        {
            // The factory is looked up with the prefab's instance ID as its binding ID, so it must
            // be bound under that ID.
            var factory = Container.Value.ResolveId<Projectile.Factory>(prefab.GetInstanceID());
            var audio = Container.Value.Resolve<AudioManagerFmod>();

            Projectile spike = factory.Create(transform.position).GetComponent<Projectile>();
            
            Vector2 direction = Player.Value.Rigidbody.velocity;

            Vector2 attackPosition =
                (Vector2)(Player.Value.transform.position - transform.position).ToVector2();

            // Spread is added only when the player moves faster than 0.1. A standing player is
            // aimed at directly.
            if (direction.magnitude > minimumMagnitude)
            {
                attackPosition += Random.insideUnitCircle.normalized * distance;
            }
            
            audio.Play(new FmodAudioData("Actors/Enemies/SwampBoss/Spit", head));
            // The shot direction is the offset from this object to the player, passed together
            // with the inspector lifeTime.
            spike.SetDirection(attackPosition, lifeTime, gameObject);

            return base.OnUpdate();
        }
    }
}
