/*
 * A damager that heals. On ApplyDamage it listens for collisions on the injected Collider2D. On
 * the first collision with another object carrying a StateBehaviour, it passes healAmount to
 * ChangeAt on that object's health.
 */
using System;
using Communicate;
using Projectiles.ProjectileConstructor.Damagers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Collider = UnityEngine.Collider;
using Collider2D = UnityEngine.Collider2D;
using Observable = UniRx.Observable;

namespace Projectiles.ProjectileConstructor
{
    public class ProjectileHealer : ProjectileDamager
    {
        private Collider2D collider;
        [SerializeField] private float healAmount = 30;

        private IDisposable disposable;
        
        [Zenject.Inject]
        private void Init(Collider2D collider)
        {
            this.collider = collider;
        }

        public override IObservable<Unit> ApplyDamage()
        {
            var collisionAbservable = this.collider.OnCollisionEnter2DAsObservable();

            // First ends the subscription after one heal. The subscription is kept in disposable
            // so that Dispose can cancel it before any hit happens.
            disposable = collisionAbservable.Where(x => x.gameObject != this.collider.gameObject)
                .Select(collider => collider.gameObject.GetComponent<StateBehaviour>()).Where(behaviour => behaviour)
                .First().
                Subscribe(
                    behaviour =>
                    {
                        behaviour.StatsManager.Health.ChangeAt(healAmount);
                    }
                );


            // The returned stream is a separate, unfiltered subscription to the collisions and
            // emits on every collision enter.
            return collisionAbservable.SelectTo(Unit.Default);
        }

        public override void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
