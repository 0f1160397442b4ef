/*
 * Registers per-actor services as singletons in the actor's Zenject context: a default stats
 * validator, the inspector-assigned Stats instance, and the stats and effect managers, which the
 * container builds with these bindings available.
 */
using Custom.Validators;
using Managers;
using ScrObj;
using UnityEngine;
using Zenject;
using Zenject.Internal;

namespace Actors.Abstract
{
    public class ActorInstaller : MonoInstaller<ActorInstaller>
    {
        [SerializeField] private Stats stats;
        public override void InstallBindings()
        {
            
            Container.BindInterfacesAndSelfTo<DefaultStatsValidator>().AsSingle();
            Container.BindInterfacesAndSelfTo<Stats>().FromInstance(stats).AsSingle();

            Container.BindInterfacesAndSelfTo<StatsManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EffectManager>().AsSingle();
        }
    }
}
