/*
 * Wraps a pooled Zenject factory for axe projectiles in a ScriptableObject asset. Init registers
 * the factory under this asset's instance ID, backed by a pool that starts with three instances of
 * the serialized prefab, then resolves it for later use. Init must run before Create is called.
 * Create spawns from the pool and sets the full 3D position.
 */
using Projectiles.AxeProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.Factories
{
    [CreateAssetMenu(fileName = "NewAxeProjectileFactory", menuName = "Factory/AxeProjectile", order = 0)]
    public class AxeProjectileFactory : ScriptableObject, IFactory<Vector3, Transform, AxeProjectile>
    {
        [SerializeField]
        private AxeProjectile projectile;
        
        private AxeProjectile.Factory factory;

        [Inject]
        private void Init(DiContainer container)
        {
            container
                .BindFactory<Vector2, AxeProjectile, AxeProjectile.Factory>()
                .WithId(GetInstanceID())
                .FromMonoPoolableMemoryPool(
                    x => x
                        .WithInitialSize(3)
                        .FromComponentInNewPrefab(projectile)
                        .UnderTransformGroup("AxeProjectiles")
                        .AsTransient());

            // Resolving with the same instance ID used in the binding picks this asset's factory,
            // so several factory assets can share one container.
            factory = container.ResolveId<AxeProjectile.Factory>(GetInstanceID());
        }

        public AxeProjectile Create(Vector3 position, Transform parent)
        {
            AxeProjectile axeProjectile = factory.Create(position.ToVector2());
            // The pooled factory receives only x and y, so the full Vector3 is applied to the
            // transform here.
            axeProjectile.transform.position = position;
            return axeProjectile;
        }
    }
}
