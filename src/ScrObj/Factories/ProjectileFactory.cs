/*
 * Wraps a pooled Zenject factory for generic projectiles in a ScriptableObject asset. Init binds
 * the factory under this asset's instance ID, with a pool that starts at three instances of the
 * serialized prefab grouped under "Projectiles", and then resolves it. Create needs Init to have
 * run; it spawns from the pool and then sets the full 3D position.
 */
using Projectiles;
using UnityEngine;
using Zenject;

namespace ScrObj.Factories
{
    [CreateAssetMenu(fileName = "NewProjectileFactory", menuName = "Factory/Projectile", order = 0)]
    public class ProjectileFactory : ScriptableObject, IFactory<Vector3, Transform, Projectile>
    {
        [SerializeField]
        private Projectile projectile;
        
        private Projectile.Factory factory;

        [Inject]
        private void Init(DiContainer container)
        {
            container
                .BindFactory<Vector2, Projectile, Projectile.Factory>()
                .WithId(GetInstanceID())
                .FromMonoPoolableMemoryPool(
                    x => x
                        .WithInitialSize(3)
                        .FromComponentInNewPrefab(projectile)
                        .UnderTransformGroup("Projectiles")
                        .AsTransient());

            // The same instance ID as the binding selects this asset's factory, keeping it apart
            // from other factory assets in the container.
            factory = container.ResolveId<Projectile.Factory>(GetInstanceID());
        }

        public Projectile Create(Vector3 position, Transform parent)
        {
            Projectile projectile = factory.Create(position.ToVector2());
            // Only the 2D position reaches the factory, so z comes from setting the transform
            // here.
            projectile.transform.position = position;
            return projectile;
        }
    }
}
