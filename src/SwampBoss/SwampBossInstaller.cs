/*
 * Binds the swamp boss scene: boss stats and validator, effect and stats managers, the player from
 * PlayersManager, both boss parts, the boss damage text manager and projectile factories. The
 * unnamed factory pools the shockwave prefab, each prefab in projectiles gets a pool keyed by its
 * instance id, and the drowner projectile gets an unpooled factory with its own id. Start then
 * toggles every pooled child once.
 */
#region

using UnityEngine;
using Zenject;

#endregion

namespace SwampBoss {
    public class SwampBossInstaller : MonoInstaller<SwampBossInstaller> {
        [SerializeField] private int projectileInitialCount;

        [SerializeField] private ScrObj.Stats stats;

        [SerializeField] private Projectiles.Projectile[] projectiles;
        [SerializeField] private Projectiles.Projectile shockwave;
        [SerializeField] private Custom.SoundWave soundWave;
        [SerializeField] private Projectiles.DrownerProjectile drownerProjectile;
        [SerializeField] private Enemies.Bosses.SwampBoss.SmawpBossTail swampBossTail;
        [SerializeField] private Enemies.Bosses.SwampBoss.SwampBossHead swampBossHead;

        /// <summary>
        /// Field-injected from the parent context, so it must be set before InstallBindings reads
        /// playersManager.Player.
        /// </summary>
        [Inject] private Managers.PlayersManager playersManager;

        // Pool settings
        private const string projectilesParentName = "Projectiles";

        /// <summary>
        /// Explicitly installs Zenject bindings for the SwampBossInstaller.
        /// </summary>
        public override void InstallBindings() {
            Container.BindInterfacesAndSelfTo<Custom.Validators.DefaultStatsValidator>().AsSingle();

            Container.BindInterfacesAndSelfTo<ScrObj.Stats>().FromInstance(stats).AsSingle();

            Container.Bind<EffectManager>().AsSingle();
            Container.Bind<Managers.StatsManager>().AsSingle();

            // Both behaviour types resolve to the same player, so the damage text manager receives
            // the player's behaviour; its override positions text by the hit target instead.
            Container.Bind<StateBehaviour>().FromInstance(playersManager.Player);
            Container.Bind<PlayerStateBehaviour>().FromInstance(playersManager.Player);

            Container.Bind<Custom.SoundWave>().FromInstance(soundWave).AsSingle();

            Container.Bind<Enemies.Bosses.SwampBoss.SmawpBossTail>()
                .FromInstance(swampBossTail).AsSingle().NonLazy();

            Container.Bind<Enemies.Bosses.SwampBoss.SwampBossHead>()
                .FromInstance(swampBossHead).AsSingle().NonLazy();

            // Binding the interfaces lets Zenject call Initialize and Dispose on it; NonLazy
            // creates it even without a consumer.
            Container.BindInterfacesAndSelfTo<Managers.SwampBossDamageTextManager>().AsSingle().NonLazy();

            Container.BindFactory<Vector2, Projectiles.Projectile, Projectiles.Projectile.Factory>()
                .FromMonoPoolableMemoryPool(x => x.WithInitialSize(projectileInitialCount)
                    .FromComponentInNewPrefab(shockwave)
                    .UnderTransformGroup(projectilesParentName)
                    .AsCached());

            foreach (Projectiles.Projectile projectile in projectiles) {
                // Consumers resolve a prefab's pool by passing that prefab's GetInstanceID as the
                // id.
                Container.BindFactory<Vector2, Projectiles.Projectile, Projectiles.Projectile.Factory>()
                    .WithId(projectile.GetInstanceID())
                    .FromMonoPoolableMemoryPool(x => x.WithInitialSize(projectileInitialCount)
                        .FromComponentInNewPrefab(projectile)
                        .UnderTransformGroup(projectilesParentName)
                        .AsTransient());
            }

            // Not pooled: each Create instantiates a new drowner prefab under the same group.
            Container.BindFactory<Vector2, Projectiles.Projectile, Projectiles.Projectile.Factory>()
                .WithId(drownerProjectile.GetInstanceID())
                .FromComponentInNewPrefab(drownerProjectile)
                .UnderTransformGroup(projectilesParentName)
                .AsTransient();
        }

        /// <summary>
        /// Performs pre-initialization logic to ensure the pool contains the necessary number of objects.
        /// </summary>
        public override void Start() {
            base.Start();

            // Only direct children of the group found under this object's transform are visited.
            foreach (Transform projectileTransform in transform.Find(projectilesParentName)) {
                // To create objects
                projectileTransform.gameObject.SetActive(true);
                // To write them into the pool
                projectileTransform.gameObject.SetActive(false);
            }
        }
    }
}
