/*
 * A Zenject installer that binds the grain projectile factory to a prewarmed memory pool, with new
 * instances grouped under "Projectiles".
 */
using Projectiles;
using Projectiles.ProjectileConstructor.Flyers;
using UnityEngine;
using Zenject;

public class QuestableSirinInstaller : MonoInstaller<QuestableSirinInstaller>
{
    [SerializeField] private QuestableGrain grainProjectile;

    [SerializeField] private int projectileInitialCount = 5;
    private const string projectilesParentName = "Projectiles";

    public override void InstallBindings()
    {
        // This requires a child named "Projectiles". Each child under it is switched on so Unity
        // runs Awake on its components if it has not yet, then left inactive.
        foreach (Transform projectileHolder in transform.Find(projectilesParentName))
        {
            projectileHolder.gameObject.SetActive(true);
            projectileHolder.gameObject.SetActive(false);
        }

        BindProjectile<QuestableGrain, QuestableGrain.Factory>(grainProjectile);
    }

    /// <summary>
    /// The prefab is passed as the base Projectile type. AsCached shares one pool for the factory,
    /// and WithInitialSize creates projectileInitialCount instances up front (5 by default).
    /// </summary>
    private void BindProjectile<TProjectile, TFactory>(Projectile projectile) where TProjectile : Projectile where TFactory : PlaceholderFactory<Vector2, TProjectile>
    {
        Container.BindFactory<Vector2, TProjectile, TFactory>().FromMonoPoolableMemoryPool(x => x.WithInitialSize(projectileInitialCount)
            .FromComponentInNewPrefab(projectile)
            .UnderTransformGroup(projectilesParentName)
            .AsCached());
    }

}
