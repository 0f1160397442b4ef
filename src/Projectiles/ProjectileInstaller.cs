/*
 * Registers factories for three projectile prefabs, each backed by a Zenject memory pool filled
 * with projectileInitialCount instances grouped under a Projectiles transform. Start then
 * activates and deactivates each child of that group once. This runs every pooled instance's
 * enable and disable callbacks, and Awake if it has not run yet, before play continues.
 */
using UnityEngine;
using Zenject;
using Custom;

namespace Projectiles
{
    public class ProjectileInstaller : MonoInstaller<ProjectileInstaller>
    {
        [SerializeField]
        private SwampBossPechenegArrow swampBossPechenegArrow;

        [SerializeField]
        private SwampBossSlugBubble swampBossSlugBubble;

        [SerializeField]
        private ExplodableBarrelSplinter explodableBarrelSplinter;

        [SerializeField]
        private int projectileInitialCount = 40;

        private const string projectilesParentName = "Projectiles";

        public override void InstallBindings()
        {
            BindProjectile<SwampBossPechenegArrow, SwampBossPechenegArrow.Factory>(swampBossPechenegArrow);
            BindProjectile<SwampBossSlugBubble, SwampBossSlugBubble.Factory>(swampBossSlugBubble);
            BindProjectile<ExplodableBarrelSplinter, ExplodableBarrelSplinter.Factory>(explodableBarrelSplinter);
        }

        public override void Start()
        {
            base.Start();
            // Needs a child named Projectiles under this installer, because transform.Find returns
            // null otherwise.
            foreach (Transform child in transform.Find(projectilesParentName))
            {
                child.gameObject.SetActive(true);
                child.gameObject.SetActive(false);
            }
        }
        private void BindProjectile<TProjectile, TFactory>(Projectile projectile)
            where TProjectile : Projectile
            where TFactory : PlaceholderFactory<Vector2, TProjectile>
        {
            // AsCached gives each binding a single pool, so every use of TFactory draws from the
            // same prefab instances, 40 by default.
            Container
                .BindFactory<Vector2, TProjectile, TFactory>()
                .FromMonoPoolableMemoryPool(x => x
                    .WithInitialSize(projectileInitialCount)
                    .FromComponentInNewPrefab(projectile)
                    .UnderTransformGroup($"{projectilesParentName}")
                    .AsCached());
        }
    }
}
