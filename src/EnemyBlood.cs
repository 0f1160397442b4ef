/*
 * A pooled blood splash. Spawning moves it, plays its particles and shows a random sprite from
 * bloodSprites on the child named GFX. Despawning clears rotation so a reused instance starts
 * upright.
 */
using Custom;
using UnityEngine;
using Zenject;

public class EnemyBlood : MonoBehaviour, IPoolable<Vector3>
{
    public class Pool : MyMonoPool<Vector3, EnemyBlood>
    {
    }

    [SerializeField] private ParticleSystem bloodParticles;

    [SerializeField] private Sprite[] bloodSprites;

    private SpriteRenderer gfx;

    void Awake()
    {
        gfx = transform.Find("GFX").GetComponent<SpriteRenderer>();
    }

    public void OnDespawned()
    {
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
    }

    public void OnSpawned(Vector3 position)
    {
        transform.position = position;
        bloodParticles.Play();
        // The int form of Range excludes the upper bound, so every index can come up. An empty
        // array has no valid index.
        gfx.sprite = bloodSprites[Random.Range(0, bloodSprites.Length)];
    }
}
