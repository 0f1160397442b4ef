/*
 * Base for components that supply an observable signalling when a projectile's life should end.
 */
using System;
using UniRx;
using UnityEngine;

namespace Projectiles.ProjectileConstructor.LifeTimers
{
    public abstract class ProjectileLifeTimeManager : MonoBehaviour
    {
        public abstract IObservable<Unit> GetLifeTimeObserve();
    }
}
