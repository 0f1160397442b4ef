using UnityEngine;
using Zenject;

namespace Custom
{
    /// <summary>A light glare that a GlareGenerator shows at its place while the place is on screen.</summary>
    public class PoolableGlare : MonoBehaviour, IPoolable<Vector3>
    {
        public void OnSpawned(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Nothing to reset: the pool deactivates the glare and puts it back under its parent.
        /// </summary>
        public void OnDespawned()
        {
        }

        public class Pool : MyMonoPool<Vector3, PoolableGlare>
        {
        }
    }
}
