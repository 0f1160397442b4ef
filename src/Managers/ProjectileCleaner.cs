/*
 * Removes projectiles gradually rather than all at once. Clean takes a snapshot of every active
 * projectile in the scene, and a repeating timer disposes one still-active projectile each
 * interval, 0.3 seconds by default. AddTo(this) ties the timer to this object's lifetime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Projectiles;
using UniRx;
using Random = UnityEngine.Random;

namespace Managers
{
    public class ProjectileCleaner : MonoBehaviour
    {
        private List<Projectile> projectiles = new List<Projectile>();

        [SerializeField] private float cleanUpInterval = 0.3f;
        [SerializeField] private float twinklingSpeedUp = 0.5f;
        [SerializeField] private Color twinklingColor = Color.red;

        private IObservable<long> interval;

        private void Awake()
        {
            Observable.Interval(TimeSpan.FromSeconds(this.cleanUpInterval)).Subscribe(_ =>
            {
                // Null or inactive entries are skipped but stay in the list; ten active
                // projectiles at 0.3 seconds take about 3 seconds to clear.
                var projectile = this.projectiles
                    .FirstOrDefault(p => p != null && p.gameObject.activeInHierarchy);

                if (projectile == null) return;

                projectile.Dispose();
                this.projectiles.Remove(projectile);
            }).AddTo(this);
        }

        public void Clean()
        {
            // Replaces any earlier snapshot, so projectiles spawned after this call are not
            // cleaned.
            this.projectiles = FindObjectsOfType<Projectile>()
                .Where(p => p.gameObject.activeInHierarchy)
                .ToList();
        }
    }
}
