/*
 * The pool spawns the heart under a parent transform, at the parent's position through
 * MyVector.ResetZAxis, and kicks it away. The trigger subscription made in Start lasts for the
 * object's life. For the first player that touches it while it is active, it plays the heal sound,
 * heals, and despawns.
 */
using Custom;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

// A heart dropped by enemies and bosses: the player who touches it gets back a share of his max health.
public class HealthLoot : MonoBehaviour, IPoolable<Transform>
{
    [SerializeField] private float healPercent = 10f;

    private Light2dSinAlpha light2dSinAlpha;
    private Rigidbody2D rigidbody;
    private Pool pool;

    [Inject]
    private void Init(Pool pool)
    {
        this.pool = pool;
    }

    private void Awake()
    {
        light2dSinAlpha = GetComponent<Light2dSinAlpha>();
        rigidbody = GetComponent<Rigidbody2D>();
    }

    public void OnDespawned()
    {
        light2dSinAlpha.Reset();
    }

    public void OnSpawned(Transform parent)
    {
        transform.position = MyVector.ResetZAxis(parent.position, 0);
        transform.SetParent(parent);
        // Normalizing gives a unit direction, so every drop gets the same impulse of 2.5 and only
        // its direction is random.
        rigidbody.AddForce(Random.insideUnitCircle.normalized * 2.5f, ForceMode2D.Impulse);
    }

    private void Start()
    {
        gameObject
            .OnTriggerEnter2DAsObservable()
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null)
            .Where(_ => gameObject != null && gameObject.activeInHierarchy)
            .Subscribe(player =>
            {
                var health = player.StatsManagerPlayer.Health;
                player.AudioManagerFmod.Play(new FmodAudioData("SFX/Heal", player.transform));
                // The heal is healPercent of max health, at least 1. For example, max 150 at 10%
                // heals 15, and max 5 gives 0.5, which is raised to 1.
                health.ChangeAt(Mathf.Max(health.MaxValue.Value * healPercent / 100f, 1f), true);
                pool.Despawn(this);
            }).AddTo(this);
    }

    public class Pool : MyMonoPool<Transform, HealthLoot>
    {
        public override float LifeTime { get; } = 10f;
    }
}
