/*
 * Wraps a pooled Zenject factory for rotated projectiles in a ScriptableObject asset. Init binds
 * the factory under this asset's instance ID, backed by a pool that starts with a single prefab
 * instance grouped under "RotatedProjectiles", and then resolves it. Create depends on Init having
 * run first; it takes an instance from the pool and applies the full 3D position.
 */
using Projectiles.RotatedProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.Factories
{
    [CreateAssetMenu(fileName = "NewRotatedProjectileFactory", menuName = "Factory/RotatedProjectile", order = 0)]
    public class RotatedProjectileFactory : ScriptableObject, IFactory<Vector3, Transform, RotatedProjectile>
    {
        [SerializeField]
        private RotatedProjectile projectile;
        
        private RotatedProjectile.Factory factory;

        [Inject]
        private void Init(DiContainer container)
        {
            container
                .BindFactory<Vector2, RotatedProjectile, RotatedProjectile.Factory>()
                .WithId(GetInstanceID())
                .FromMonoPoolableMemoryPool(
                    x => x
                        .WithInitialSize(1)
                        .FromComponentInNewPrefab(projectile)
                        .UnderTransformGroup("RotatedProjectiles")
                        .AsTransient());

            // Looking up by this asset's instance ID returns the binding made just above, not one
            // from another factory asset.
            factory = container.ResolveId<RotatedProjectile.Factory>(GetInstanceID());
        }

        public RotatedProjectile Create(Vector3 position, Transform parent)
        {
            RotatedProjectile rotatedProjectile = factory.Create(position.ToVector2());
            // The factory was given only x and y; this restores the full position including z.
            rotatedProjectile.transform.position = position;
            return rotatedProjectile;
        }
    }
}
