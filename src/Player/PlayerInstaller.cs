/*
 * Wires the player scene's dependency graph into the Zenject container. Scene components such as
 * the player state, input managers, audio listener and 2D light are looked up in the hierarchy,
 * plain manager classes are created as container singletons, and the serialized stats asset is
 * shared as a ready instance. Each serialized projectile prefab backs a pooled factory that takes
 * a Vector2 argument, so spawners call Create instead of instantiating. Bindings marked NonLazy
 * are built when the container starts; the rest are built on first injection.
 */
using System;
using Blessings;
using Communicate;
using FMODUnity;
using FunkyCode;
using Custom;
using InputSamples.Drawing;
using Managers;
using Managers.Target;
using Modifiers;
using Projectiles;
using Projectiles.Arrows;
using Projectiles.AxeProjectile;
using Projectiles.RotatedProjectile;
using UniRx;
using UnityEngine;
using Zenject;
using ScrObj;

namespace Player
{
    public class PlayerInstaller : MonoInstaller<PlayerInstaller>
    {
        [SerializeField] private ScrObj.PlayerStats stats;
        /// <summary>
        /// Passed together with layer to the PlayerTargetFinder constructor through WithArguments,
        /// so changing either one only affects the target search.
        /// </summary>
        [SerializeField] private float targetFindingRadius = 3.2f;
        [SerializeField] private LayerMask layer;
        /// <summary>
        /// Each prefab field from here down is the template for exactly one pooled factory in
        /// InstallBindings.
        /// </summary>
        [SerializeField] private PlayerArrow playerArrowPrefab;
        [SerializeField] private AxeProjectile axeProjectilePrefab;
        [SerializeField] private ReboundAxeProjectile reboundAxeProjectile;
        [SerializeField] private RotatedProjectile rotatedProjectilePrefab;
        [SerializeField] private MineTrap mineTrap;
        [SerializeField] private KnifeProjectile knifeProjectile;
        [SerializeField] private JumpProjectile jumpProjectile;

        public ScrObj.PlayerStats PlayerStats => stats;

        public override void InstallBindings()
        {
            // FromComponentsInHierarchy uses existing scene components rather than creating new
            // ones, and NonLazy makes the container resolve this at startup rather than on first
            // request.
            Container.BindInterfacesAndSelfTo<PlayerStateBehaviour>().FromComponentsInHierarchy().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PlayerInventory>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PlayerAimHelper>().FromNew().AsSingle();
            // BindInterfacesTo without self means the finder can only be requested through its
            // interfaces, never by its concrete type.
            Container.BindInterfacesTo<PlayerTargetFinder>().FromNew().AsSingle().WithArguments(targetFindingRadius, layer);
            Container.Bind<TargetManager>().To<PlayerTargetManager>().AsSingle();
            Container.Bind<StateBehaviour>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<EffectManager>().AsSingle();
            // The same asset instance is registered as PlayerStats and, on the next line, as
            // Stats, so both kinds of consumer read and share one object.
            Container.Bind<ScrObj.PlayerStats>().FromInstance(stats).AsSingle();
            Container.Bind<Stats>().FromInstance(stats).AsSingle();
            Container.BindInterfacesAndSelfTo<ModifiableManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<DamageTextManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HitSplashManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Custom.DefaultTriggerCollection>().AsSingle();
            Container.BindInterfacesAndSelfTo<ArtifactManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<BuffManager>().AsSingle();
            Container.Bind<PlayerInputManager>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<PointerInputManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<StudioListener>().FromComponentInHierarchy().AsSingle();
            // One StatsManagerPlayer instance answers requests for StatsManager,
            // StatsManagerPlayer and IDisposable; the IDisposable contract is what lets Zenject
            // dispose it when the container is torn down.
            Container.Bind<StatsManager, StatsManagerPlayer, IDisposable>().To<StatsManagerPlayer>().AsSingle();
            Container.BindInterfacesAndSelfTo<PerkManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<RaceUpgradePerkManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlayerTalentManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<BlessingsManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<UpgradeTreeManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ComboManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<UltimateManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PlayerColorManager>().AsSingle().NonLazy();
            // Arrows are pooled under the base Projectile.Factory, so any request for that factory
            // yields arrows; the pool prebuilds 3 instances from the prefab and parents them under
            // a Projectiles group object.
            Container.BindFactory<Vector2, Projectile, Projectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(3)
                    .FromComponentInNewPrefab(playerArrowPrefab)
                    .UnderTransformGroup("Projectiles")
                    .AsTransient());
            Container.BindFactory<Vector2, AxeProjectile, AxeProjectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(1)
                    .FromComponentInNewPrefab(axeProjectilePrefab)
                    .UnderTransformGroup("AxeProjectiles")
                    .AsTransient());
            Container.BindFactory<Vector2, ReboundAxeProjectile, ReboundAxeProjectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(1)
                    .FromComponentInNewPrefab(reboundAxeProjectile)
                    .UnderTransformGroup("ReboundAxeProjectiles")
                    .AsTransient());
            Container.BindFactory<Vector2, RotatedProjectile, RotatedProjectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(1)
                    .FromComponentInNewPrefab(rotatedProjectilePrefab)
                    .UnderTransformGroup("RotatedProjectiles")
                    .AsTransient());
            // Mines and knives (next binding) prebuild 5 pooled instances each, the other pools
            // only 1, so the first five of each are ready without instantiating during play.
            Container.BindFactory<Vector2, MineTrap, MineTrap.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(5)
                    .FromComponentInNewPrefab(mineTrap)
                    .UnderTransformGroup("mineTraps")
                    .AsTransient());
            Container.BindFactory<Vector2, KnifeProjectile, KnifeProjectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(5)
                    .FromComponentInNewPrefab(knifeProjectile)
                    .UnderTransformGroup("knifes")
                    .AsTransient());
            Container.BindFactory<Vector2, JumpProjectile, JumpProjectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(1)
                    .FromComponentInNewPrefab(jumpProjectile)
                    .UnderTransformGroup("jumpProjectile")
                    .AsTransient());
            // AsCached keeps one resolved Light2D for this binding; it is not NonLazy, so the
            // hierarchy lookup happens when it is first injected.
            Container.Bind<Light2D>().FromComponentInHierarchy().AsCached();
        }
    }
}
