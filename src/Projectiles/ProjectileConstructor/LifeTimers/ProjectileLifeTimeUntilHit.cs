/*
 * Signals the end of a projectile's life when the injected Collider2D collides with another object
 * that carries a StateBehaviour.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Collider2D = UnityEngine.Collider2D;
using Observable = UniRx.Observable;

namespace Projectiles.ProjectileConstructor.LifeTimers
{
    public class ProjectileLifeTimeUntilHit : ProjectileLifeTimeManager
    {
        private Collider2D collider;

        [Inject]
        private void Init(Collider2D collider)
        {
            this.collider = collider;
        }

        public override IObservable<Unit> GetLifeTimeObserve()
        {
            var collisions = collider.OnCollisionEnter2DAsObservable();

            // In the lambdas, collider is the Collision2D, not the field. The check on behaviour
            // uses Unity's object truthiness, so hits on objects without a live StateBehaviour are
            // dropped. Every matching hit emits, and the stream never completes on its own.
            return collisions.Where(x => x.gameObject != collider.gameObject)
                .Select(collider => collider.gameObject.GetComponent<StateBehaviour>()).Where(behaviour => behaviour)
                .SelectTo(Unit.Default);
        }
    }
}
