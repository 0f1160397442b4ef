/*
 * Drives a thrown projectile from launch to removal. While the fly manager moves it, the collider
 * is off and the sorting order is raised. On landing, collisions resume, the damager is armed and
 * the order is restored. Separately, the life timer decides when Dispose runs, which also disposes
 * the projectile.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;
using Collider = UnityEngine.Collider;
using Collider2D = UnityEngine.Collider2D;

namespace Projectiles.ProjectileConstructor
{
    public class ProjectileThrowableBehaviour : ProjectileBehaviour
    {
        private Projectile projectile;
        private Flyers.ProjectileFlyManager flyManager;
        private Damagers.ProjectileDamager damager;
        private LifeTimers.ProjectileLifeTimeManager lifeTimer;
       

        private IDisposable disposable;

        private Collider2D collider;

        private SortingGroup sortingGroup;
        private int sortingOrder;

        private const int flyingSortingOrdfer = 10;
        
        [Inject]
        private void Init(Collider2D collider, Projectile projectile, Damagers.ProjectileDamager damager,
            LifeTimers.ProjectileLifeTimeManager lifeTimer, Flyers.ProjectileFlyManager flyManager, SortingGroup sortingGroup)
        {
            this.collider = collider;
            this.projectile = projectile;
            this.damager = damager;
            this.flyManager = flyManager;
            this.lifeTimer = lifeTimer;
            this.sortingGroup = sortingGroup;
            // Captured at injection, so the order restored on landing is the one the prefab
            // started with.
            sortingOrder = sortingGroup.sortingOrder;
        }

        public override void SetDirection(Vector3 direction, GameObject owner)
        {
            collider.enabled = false;

            sortingGroup.sortingOrder = flyingSortingOrdfer;
            // First makes the landing steps run only once, even though OnComplete is a shared
            // subject that can fire again.
            var flyObservable = flyManager.StartFly(direction).First().Do(_ =>
            {
                collider.enabled = true;
                damager.ApplyDamage();
                sortingGroup.sortingOrder = sortingOrder;
            });

            var lifeTimeObservable = lifeTimer.GetLifeTimeObserve().Do(_ => Dispose());

            // Subscribing to ZipLatest subscribes to both sources at once, so a timed lifetime
            // counts from the throw, not from landing. Each Do side effect runs whenever its own
            // source emits.
            disposable = flyObservable.ZipLatest(lifeTimeObservable, (a, _) => a).Subscribe();
        }

        public override void Dispose()
        {
            disposable?.Dispose();
            projectile.Dispose();
        }
    }
}
