/*
 * Binds a per-object stats setup: a default stats validator and a StatsManager as single
 * instances, plus the EffectManager component found on this installer's GameObject.
 */
using Custom.Validators;
using Managers;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class StatsInstaller : MonoInstaller<StatsInstaller>
    {
        #region SerializeField

        [SerializeField] ScrObj.Stats stats;

        #endregion


        #region Unknown

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DefaultStatsValidator>().AsSingle();
            Container.Bind<StatsManager>().AsSingle();
            Container.Bind<EffectManager>().FromComponentsOn( gameObject ).AsSingle();
        }

        #endregion
    }
}
