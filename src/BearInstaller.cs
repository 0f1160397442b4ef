/*
 * Binds a Zenject factory that builds projectiles from a pooled prefab and passes a Vector2 to
 * each spawn.
 */
using Projectiles;
using Zenject;
using UnityEngine;

public class BearInstaller: MonoInstaller<BearInstaller>
{
    [SerializeField] private Projectile projectile;
    public override void InstallBindings()
    {
        Container.BindFactory<Vector2, Projectile, Projectile.Factory>()
            .FromMonoPoolableMemoryPool(x =>
            {
                // Three instances are created up front.
                x.WithInitialSize(3)

                    .FromComponentInNewPrefab(projectile)
                    .UnderTransformGroup("Projectiles")
                    .AsTransient();
            });
    }
}
