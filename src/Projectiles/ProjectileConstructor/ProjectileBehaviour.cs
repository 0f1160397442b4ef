using System;
using UnityEngine;

namespace Projectiles.ProjectileConstructor
{
    public abstract class ProjectileBehaviour : MonoBehaviour, IDisposable
    {
        public abstract void SetDirection(Vector3 direction, GameObject owner);
        
        public abstract void Dispose();
    }
}
