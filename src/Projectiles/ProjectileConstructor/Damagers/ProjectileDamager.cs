/*
 * Base for components that apply a projectile's effect on demand through ApplyDamage and tear it
 * down again through Dispose.
 */
using System;
using UniRx;
using UnityEngine;

namespace Projectiles.ProjectileConstructor.Damagers
{
    public abstract class ProjectileDamager : MonoBehaviour, IDisposable
    {
        public abstract IObservable<Unit> ApplyDamage();
        
        public abstract void Dispose();
    }
}
