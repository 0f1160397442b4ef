/*
 * Binds a pooled factory for lava projectiles under this object's Projectiles child. Before
 * binding, it switches each existing child of that group on and then off.
 */
using UnityEngine;
using Zenject;

public class LavaTrapInstaller : MonoInstaller<LavaTrapInstaller>
{
    [SerializeField] private LavaProjectile lavaProjectile;
    [SerializeField] private int projectileInitialCount = 5;

    private const string projectilesParentName = "Projectiles";
    
    public override void InstallBindings()
    {
        // Needs a child named Projectiles, and every child ends up inactive.
        foreach (Transform child in transform.Find(projectilesParentName))
        {
            child.gameObject.SetActive(true);
            child.gameObject.SetActive(false);
        }

        BindProjectile<LavaProjectile, LavaProjectile.Factory>(lavaProjectile);
    }

    private void BindProjectile<TProjectile, TFactory>(Projectiles.Projectile projectile) 
        where TFactory : PlaceholderFactory<Vector2, TProjectile>
        where TProjectile : Projectiles.Projectile
    {
        Container.BindFactory<Vector2, TProjectile, TFactory>()
            .FromMonoPoolableMemoryPool(x =>
            {
                // Pre-creates projectileInitialCount instances (5 by default) under that same
                // group. The cached binding makes one pool serve every request.
                x.WithInitialSize(projectileInitialCount)
                    .FromComponentInNewPrefab(projectile)
                    .UnderTransformGroup(projectilesParentName)
                    .AsCached();
            });
    }
}
