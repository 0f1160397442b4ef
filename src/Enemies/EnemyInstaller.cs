/*
 * Zenject installer for one enemy context: it binds single instances of the state behaviour
 * components found in the hierarchy, an effect manager, the serialized Stats asset and a new
 * StatsManager, and creates the damage text and hit splash managers eagerly.
 */
using Zenject;
using UnityEngine;
using ScrObj;

namespace Enemies
{
    public class EnemyInstaller : MonoInstaller<EnemyInstaller>
    {
        [SerializeField] private Stats stats;

        public override void InstallBindings()
        {
            Container.Bind<StateBehaviour>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<EffectManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EnemyStateBehaviour>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Stats>().FromInstance(stats).AsSingle();
            Container.Bind<Managers.StatsManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<Managers.DamageTextManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Managers.HitSplashManager>().AsSingle().NonLazy();
        }
    }
}
