using Custom;
using UnityEngine;
using Zenject;

// The slash of Koshchei's sword: shown at the player, turned along the aim direction, for the pool's lifetime.
public class KoshcheiSwordArtifactVFX : MonoBehaviour, IPoolable<Vector3, Vector2>
{
    [SerializeField] private ParticleSystem particles;

    public void OnSpawned(Vector3 position, Vector2 direction)
    {
        transform.position = position;
        // Turns local +X along the aim, so direction (0, 1) gives 90°. A zero vector gives
        // Atan2(0, 0) = 0, which faces +X.
        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);

        if (particles != null)
            particles.Play();
    }

    public void OnDespawned()
    {
        if (particles != null)
            particles.Stop();
    }

    public class Pool : MyMonoPool<Vector3, Vector2, KoshcheiSwordArtifactVFX>
    {
        public override float LifeTime => 1f;
    }
}
