/*
 * Base for flight movers: StartFly begins a move by a local offset and StopFly halts it.
 * Completions are pushed through the public OnComplete subject, which other components can
 * subscribe to directly.
 */
using System;
using UniRx;
using UnityEngine;

namespace Projectiles.ProjectileConstructor.Flyers
{
    public abstract class ProjectileFlyManager : MonoBehaviour, IDisposable
    {
        public Subject<Unit> OnComplete = new Subject<Unit>();
        public abstract IObservable<Unit> StartFly(Vector3 localDirection);
        public abstract void StopFly();
        public abstract void Dispose();
    }
}
