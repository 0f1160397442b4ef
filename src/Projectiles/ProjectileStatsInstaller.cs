/*
 * Binds the stats services of a projectile context as singletons: a default validator under its
 * interfaces, the serialized Stats asset, a StatsManager, and an EffectManager that can be
 * resolved by its own type or by its interfaces.
 */
using Custom.Validators;
using Managers;
using ScrObj;
using UnityEngine;
using Zenject;

namespace Projectiles
{
    public class ProjectileStatsInstaller : MonoInstaller<ProjectileStatsInstaller>
    {
        [SerializeField]
        private Stats stats;

        public override void InstallBindings()
        {
            Container.BindInterfacesTo<DefaultStatsValidator>().AsSingle();

            Container.Bind<Stats>()
                .FromInstance(stats)
                .AsSingle();

            Container.Bind<StatsManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<EffectManager>().AsSingle();
        }
    }
}
