/*
 * Sets up the per-civilian Zenject container. It binds the StateBehaviour found in the hierarchy,
 * searching inactive objects too, and the EffectManager and StatsManager singletons. It also binds
 * the inspector-assigned Stats asset as the instance StatsManager can receive. The damage text and
 * hit splash managers are NonLazy, so they are built when the container is installed rather than
 * on first request.
 */
using Architecture;
using Managers;
using UnityEngine;
using Zenject;

namespace Actors.NPC.World
{
    public class CivilianInstaller : MonoInstaller<CivilianInstaller>
    {
        [SerializeField] private ScrObj.Stats stats;
        
        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<StateBehaviour>()
                .FromComponentInHierarchy(true)
                .AsSingle();
            
            Container
                .BindInterfacesAndSelfTo<EffectManager>()
                .AsSingle();
            
            Container
                .Bind<ScrObj.Stats>()
                .FromInstance(stats)
                .AsSingle();
            
            Container
                .Bind<StatsManager>()
                .FromNew()
                .AsSingle();
            
            Container
                .BindInterfacesAndSelfTo<DamageTextManager>()
                .AsSingle()
                .NonLazy();
            
            Container
                .BindInterfacesAndSelfTo<HitSplashManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
