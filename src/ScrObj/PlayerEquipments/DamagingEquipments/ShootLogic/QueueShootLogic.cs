/*
 * Fires shootCount arrows one after another. Shoot creates them inactive at the owner's position,
 * starts a coroutine and returns the list at once, while most arrows are still inactive. The
 * coroutine activates one arrow per shootInterval, giving each the current stat damage and the
 * target manager's current direction, so later arrows follow changes in aim.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using Managers.Target;
using Projectiles;
using Projectiles.Arrows;
using UniRx;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "QueueShootLogic", menuName = "PlayerEquipments/Bow/ShootLogic/Queue",
        order = 0)]
    public class QueueShootLogic : ShootLogic
    {
        [SerializeField]
        private int shootCount;
        [SerializeField]
        private float shootInterval;
        [SerializeField]
        private float arrowLifeTime = 2f;

        public override IEnumerable<Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory, GameObject owner, StatsManager statsManager)
        {
            var projectiles = new List<Projectile>();
            for (int i = 0; i < shootCount; i++)
            {
                var arrow = projectileFactory
                                .Create(owner.transform.position)
                                .GetComponent<PlayerArrow>();
                projectiles.Add(arrow);
                arrow.gameObject.SetActive(false);
            }
            // A ScriptableObject cannot start coroutines itself, so UniRx's MainThreadDispatcher
            // runs the queue.
            MainThreadDispatcher.StartCoroutine(ShootQueue(targetManager, owner, statsManager, projectiles));
            return projectiles;
        }

        private IEnumerator ShootQueue(TargetManager targetManager, GameObject owner, StatsManager statsManager, List<Projectile> projectiles)
        {
            foreach (var projectile in projectiles)
            {
                // Damage and direction are read at release time, not when Shoot was called.
                projectile.DamageAdditive = statsManager.Damage.Value;
                projectile.gameObject.SetActive(true);
                // Every arrow starts from its spawn position at the owner's location when Shoot
                // ran; only the direction is current.
                projectile.SetDirection(targetManager.Direction.Value.normalized, arrowLifeTime, owner.transform.gameObject);
                yield return new WaitForSeconds(shootInterval);
            }
        }
    }
}
