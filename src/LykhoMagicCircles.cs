/*
 * Shows a pooled cluster of magic circles with some of them hidden. On spawn every circle is reset
 * and faded out; on the next frame non-core circles are hidden at random until a quota is reached,
 * then the rest fade in and play their explosion animation after a delay. Circles touched by an
 * edge collider are hidden as well and count against the same quota.
 */
using System;
using System.Linq;
using Custom;
using DG.Tweening;
using InsaneScatterbrain.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Random = System.Random;

public class LykhoMagicCircles : MonoBehaviour, IPoolable<Vector3>
{
    [SerializeField] [Header("Главный круг должен быть первым")]
    private MagicCircle[] magicCircles;
    [SerializeField] private int maxDisabledCount = 4;
    [SerializeField] private float appearingAnimationDuration = .3f;
    [SerializeField] private string appearAnimationName = "Appearing";
    [SerializeField] private string explodeAnimationName = "Explode";
    [SerializeField] private float explosionTime = 1f;

    private Subject<Unit> OnSpawn = new Subject<Unit>();

    public const float LifeTime = 2;

    public class Pool : MyMonoPool<Vector3, LykhoMagicCircles>
    {
        public override float LifeTime { get; } = LykhoMagicCircles.LifeTime;
    }

    private const float collisionIntervalAfterSpawn = .1f;
    private int currentDisableCount;
    private float spawnTime;
    private MagicCircle coreCircle;

    /// <summary>
    /// Groups the parts of one circle; this nested struct is distinct from the top-level
    /// MagicCircle component.
    /// </summary>
    [Serializable]
    private struct MagicCircle
    {
        public Animator Animator;
        public Collider2D Collider;
        public SpriteRenderer Renderer;
    }

    private void Awake()
    {
        coreCircle = magicCircles[0];

        // Only non-core circles listen for triggers. A hit from an object carrying an
        // EdgeCollider2D hides that circle and counts toward maxDisabledCount.
        Observable.Merge(magicCircles
                    .Where(x => x.Renderer != magicCircles[0].Renderer).Select(
                        circle => circle.Collider.OnTriggerEnter2DAsObservable()
                            .Select(triggered => (circle.Renderer, triggered))))
                    .Where(tuple => tuple.Item2.GetComponent<EdgeCollider2D>() != null)
                    .Subscribe(tuple =>
                    {
                        currentDisableCount++;
                        tuple.Item1.enabled = false;
                    })
                    .AddTo(this);
    }

    public void OnSpawned(Vector3 position)
    {
        currentDisableCount = 0;
        spawnTime = Time.time;
        transform.position = position;


        magicCircles.ForEach(x =>
        {
            x.Renderer.enabled = true;
            x.Animator.Play(appearAnimationName);
            // A zero-duration fade sets alpha to 0, so the circles stay invisible until the
            // fade-in on the next frame.
            x.Renderer.material.DOFade(0, 0);
        });

        magicCircles[0].Renderer.enabled = true;

        // Because this runs one frame later, circles already hidden by triggers reduce the random
        // ones: with a quota of 4 and one edge-hidden circle, only 3 more are hidden.
        Observable.TimerFrame(1)
            .Do(_=>
            {
                while (currentDisableCount < maxDisabledCount)
                {
                    magicCircles.Shuffle(new Random());

                    // The core circle is recognised by its renderer rather than by its position
                    // and is never hidden here.
                    magicCircles.Where(x => x.Renderer != coreCircle.Renderer).FirstOrDefault(x => x.Renderer.enabled)
                        .Renderer.enabled = false;
                    currentDisableCount++;
                }

                magicCircles.Where(x => x.Renderer.enabled).ForEach(x => { x.Renderer.material.DOFade(1, appearingAnimationDuration); });
            })
            .Delay(TimeSpan.FromSeconds(explosionTime))
           .Subscribe(_ =>
           {
               magicCircles.Where(x => x.Renderer.enabled).ForEach(x => { x.Animator.Play(explodeAnimationName); });
           })
            .AddTo(this);
    }

    public void OnDespawned()
    {
    }
}
