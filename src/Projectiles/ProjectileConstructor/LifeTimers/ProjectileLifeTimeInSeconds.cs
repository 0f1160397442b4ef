/*
 * Gives a lifetime signal that emits once, lifeTime seconds after subscription. When isInfinite is
 * set it gives instead an empty sequence that completes without ever emitting, so per-value
 * handlers never run.
 */
using System;
using UniRx;
using UnityEngine;
using Observable = UniRx.Observable;

namespace Projectiles.ProjectileConstructor.LifeTimers
{
    public class ProjectileLifeTimeInSeconds : ProjectileLifeTimeManager
    {
        [SerializeField] private float lifeTime = 3;
        [SerializeField] private bool isInfinite;
        private IDisposable lifeTimeDispose;

        public override IObservable<Unit> GetLifeTimeObserve()
        {
            var finiteObservable = Observable.Timer(TimeSpan.FromSeconds(lifeTime)).SelectTo(Unit.Default);
            var infiniteObservable = Observable.Empty<Unit>();


            return isInfinite ? infiniteObservable : finiteObservable;
        }
    }
}
