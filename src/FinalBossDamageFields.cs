/*
 * A pooled ring-shaped attack for the final boss that follows a parent transform every frame. It
 * fades in using the preview color. After attackingSpawnTime seconds plus two frames it switches
 * to the attacking color, and while attacking it damages the player on an interval. Damage only
 * happens when the player's distance from the centre is strictly between the inner and outer
 * radii. At two seconds plus two frames it reverts to the preview color and stops attacking.
 */
using System.Linq;
using Custom;
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public class FinalBossDamageFields : MonoBehaviour, IPoolable<Vector3, float, Transform>
{
    [SerializeField]
    private float animationDuration = 0.6f;
    [SerializeField]
    private float attackingSpawnTime = 1f;
    [SerializeField]
    private float damage = 10f;
    [SerializeField]
    private float damageInterval = 0.6f;

    [SerializeField]
    private SpriteRenderer renderer;
    [SerializeField]
    private Color previewColor;
    [SerializeField]
    private Color attackingColor;

    [SerializeField]
    private Curcle circleSettings;
    /// <summary>
    /// Ring bounds in world units, measured from the object's position.
    /// </summary>
    [System.Serializable]
    struct Curcle
    {
        public float InnerDistance;
        public float OuterDistance;
    }

    private PlayersManager playersManager;
    private Transform parent;

    private bool isAttacking;

    #region Pool Settings
    /// <summary>
    /// These constants are exposed to the pool through the Pool overrides below.
    /// </summary>
    public const float LifeTime = 2.0f;
    public const float DespawnTime = 0.6f;
    public class Pool : MyMonoPool<Vector3, float, Transform, FinalBossDamageFields>
    {
        public override float LifeTime { get; } = FinalBossDamageFields.LifeTime;
        public override float DespawnTime { get; } = FinalBossDamageFields.DespawnTime;
    }
    #endregion

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        this.playersManager = playersManager;
    }

    private void Awake()
    {
        // Checks only playersManager.Player. With InnerDistance 1 and OuterDistance 3, a distance
        // of 2 hits, while 0.5 or exactly 3 does not.
        Observable
            .Interval(System.TimeSpan.FromSeconds(damageInterval))
            .Where(_ => isAttacking)
            .Subscribe(_ => 
            {
                var player = playersManager.Player;
                var distance = Vector2.Distance(transform.position, player.transform.position);
                if (distance < circleSettings.OuterDistance && distance > circleSettings.InnerDistance)
                {
                    player.DealDamage(new DamageData(damage, 0, 0, Color.white, transform.position));
                }
            })
            .AddTo(this);

        // Once a parent is set, the position is overwritten every frame, which replaces the
        // position given at spawn.
        Observable
            .EveryUpdate()
            .Where(_ => parent != null)
            .Subscribe(_ => transform.position = parent.transform.position)
            .AddTo(this);
    }

    public void OnSpawned(Vector3 position, float step, Transform parent)
    {
        this.parent = parent;
        transform.position = position;
        transform.localScale = Vector3.one * step;
        renderer.color = previewColor;
        // A zero-duration fade sets alpha to 0 at once, so the next fade always starts from
        // transparent.
        renderer.DOFade(0f, 0f);
        renderer.DOFade(1f, attackingSpawnTime);
        Observable
            .Timer(System.TimeSpan.FromSeconds(attackingSpawnTime))
            .DelayFrame(2)
            .First()
            .Subscribe(_ =>
            {
                renderer.DOColor(attackingColor, animationDuration);
                isAttacking = true;
            })
            .AddTo(this);

        // The end time is a fixed 2 seconds, unlike the configurable start time. With the default
        // attackingSpawnTime of 1, the attacking window lasts about one second.
        Observable
            .Timer(System.TimeSpan.FromSeconds(2))
            .DelayFrame(2)
            .First()
            .Subscribe(_ =>
            {
                renderer.DOColor(previewColor, animationDuration);
                isAttacking = false;
            });
    }

    public void OnDespawned() 
    {
        // Stops interval damage at once, even if the end timer has not fired yet.
        isAttacking = false;
    }
}
