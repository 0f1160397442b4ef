/*
 * Registers the components assigned in the inspector into this installer's Zenject container, each
 * under its declared type, so the parts of one projectile prefab receive one another through their
 * [Inject] methods. The damager, flyer, life timer and behaviour are bound by their abstract base
 * types. A prefab therefore picks its concrete mix by what it drags into these fields, for example
 * ProjectileHealer as the damager and ProjectileLifeTimeInSeconds as the life timer.
 */
using Projectiles.ProjectileConstructor.Damagers;
using Projectiles.ProjectileConstructor.Flyers;
using Projectiles.ProjectileConstructor.LifeTimers;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

namespace Projectiles.ProjectileConstructor
{
    public class ConstructableProjectileInstaller : MonoInstaller<ConstructableProjectileInstaller>
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private AudioContainer audioContainer;
        [SerializeField] private Projectile projectile;
        [SerializeField] private ProjectileDamager damager;
        [SerializeField] private ProjectileFlyManager flyer;
        [SerializeField] private ProjectileLifeTimeManager lifeTimer;
        [SerializeField] private ProjectileBehaviour behaviour;
        [SerializeField] private SortingGroup sortingGroup;

        public override void InstallBindings()
        {
            Container.Bind<Collider2D>().FromInstance(collider);
            Container.Bind<AudioContainer>().FromInstance(audioContainer);
            Container.Bind<Projectile>().FromInstance(projectile);
            Container.Bind<ProjectileDamager>().FromInstance(damager);
            Container.Bind<ProjectileFlyManager>().FromInstance(flyer);
            Container.Bind<ProjectileLifeTimeManager>().FromInstance(lifeTimer);
            Container.Bind<ProjectileBehaviour>().FromInstance(behaviour);
            Container.Bind<SortingGroup>().FromInstance(sortingGroup);
        }
    }
}
