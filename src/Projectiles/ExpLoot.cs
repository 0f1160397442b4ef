/*
 * Pooled experience pickup. OnSpawned places it at the given transform, parents it there and
 * pushes it in a random direction. A trigger subscription set up in Start awards 50 experience
 * when a player touches it, plays a pickup sound and returns the loot to the pool. OnDespawned
 * resets its light pulse.
 */
using FMODUnity;
using UnityEngine;
using Zenject;
using UniRx;
using UniRx.Triggers;
using Custom;
using Architecture;
using Models;

namespace Projectiles
{
    public class ExpLoot : MonoBehaviour, IPoolable<Transform>
    {

        public class Pool : MyMonoPool<Transform, ExpLoot>
        {
            public override float LifeTime { get; } = 10;
        }

        private Light2dSinAlpha light2dSinAlpha;
        private Rigidbody2D rigidbody;
        private int Exp = 50;
        private Pool pool;
        private GameManager gameManager;

        /// <summary>
        /// Supplies the pool the trigger handler despawns into and the game manager whose Exp it
        /// raises.
        /// </summary>
        [Inject]
        private void Init(Pool pool, GameManager gameManager)
        {
            this.pool = pool;
            this.gameManager = gameManager;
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
        public void OnSpawned(Transform transform)
        {
            this.transform.position = MyVector.ResetZAxis(transform.position);
            this.transform.SetParent(transform);
            // Normalizing the random point gives a unit direction, so every drop gets the same
            // push strength, 2.5, in a random direction.
            rigidbody.AddForce(Random.insideUnitCircle.normalized * 2.5f, ForceMode2D.Impulse);
        }

        void Start()
        {
            // The activeInHierarchy check ignores triggers on a pickup that is no longer active,
            // such as one already returned to the pool.
            this.OnTriggerEnter2DAsObservable()
                .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
                .Where(player => player != null)
                .Where(_ => gameObject != null && gameObject.activeInHierarchy)
                .Subscribe(player =>
                {
                    player.AudioManagerFmod.Play(new FmodAudioData("SFX/Score", player.transform, null));
                    gameManager.Exp.Value += Exp;

                    pool.Despawn(this);
                })
                .AddTo(this);
        }
    }
}
