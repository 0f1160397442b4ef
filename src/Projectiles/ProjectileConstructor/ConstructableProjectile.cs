/*
 * A projectile whose flight is handled entirely by an injected ProjectileBehaviour. SetDirection
 * passes on the direction and owner but drops the lifeTime argument, so how long the projectile
 * lasts comes from the behaviour's own components.
 */
using Projectiles.ProjectileConstructor.Damagers;
using Projectiles.ProjectileConstructor.Flyers;
using Projectiles.ProjectileConstructor.LifeTimers;
using UnityEngine;
using Zenject;

namespace Projectiles.ProjectileConstructor
{
    public class ConstructableProjectile : Projectile
    {
        private ProjectileBehaviour projectileBehaviour;

        [Inject]
        private void Init(ProjectileBehaviour projectileBehaviour)
        {
            this.projectileBehaviour = projectileBehaviour;
        }

        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            projectileBehaviour.SetDirection(direction, owner);
        }
    }
}
