/*
 * On each update it spawns one projectile aimed at the player, until the shared shot counter
 * reaches its maximum, and then it fails. The projectile is created through the container under
 * its default parent.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using Enemies.Bosses.SwampBoss;
using Projectiles;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace BehaviourDesigner.Actors.SwampBoss
{
    [TaskCategory("_Actors/Swamp Boss")]
    public class ShootEnemyToTarget : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private MapGraphSwampBossManager mapGraph;
        public SharedPlayer Player;
        public DrownerProjectile DrownerProjectile;
        public SharedContainer Container;
        public SharedInt ShootedCount;
        public SharedInt MaxCount;
        [SerializeField] private float distance = .5f;
        
        private const float minimumMagnitude = 0.1f;

        public override TaskStatus OnUpdate()
        {
            // With MaxCount 3 and ShootedCount starting at 0, three updates shoot and the fourth
            // returns Failure. The counter is a shared variable and is never reset here.
            if (ShootedCount.Value >= MaxCount.Value)
            {
                return TaskStatus.Failure;
            }

            ShootedCount.Value += 1;
            var drownerProjectile = Container.Value.InstantiatePrefabForComponent<DrownerProjectile>(
                DrownerProjectile, transform.position, Quaternion.identity, Container.Value.DefaultParent);

            // The player's velocity only decides whether spread is added. It is not used to lead
            // the shot.
            Vector2 direction = Player.Value.Rigidbody.velocity;

            // The aim is the offset from this object to the player, not a world position.
            Vector2 attackPosition =
                (Vector2)(Player.Value.transform.position - transform.position).ToVector2();

            if (direction.magnitude > minimumMagnitude)
            {
                // When the player moves faster than 0.1, the offset gains a random shift of
                // exactly distance units, for example 0.5, so the shot lands near the player
                // rather than on them.
                attackPosition += Random.insideUnitCircle.normalized * distance;
            }

            drownerProjectile.SetDirection(attackPosition, 0, gameObject);

            return base.OnUpdate();
        }
    }
}
