using System;
using Custom;
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>Likho's damage ring: spawned on Likho and following it, it shows as a warning first, then hurts the player
/// standing inside the ring (between its inner and outer distance) every interval while it is attacking; the pool takes
/// it back after its life time.</summary>
public class LykhoDamageFields : MonoBehaviour, IPoolable<Vector3, Transform>
{
    public const float LifeTime = 3.0f;
    public const float DespawnTime = 0.6f;

    [SerializeField] private float warningTime = 1f;
    [SerializeField] private float attackTime = 1.4f;
    [SerializeField] private float colorChangeDuration = 0.6f;
    [SerializeField] private float damage = 10f;
    [SerializeField] private float damageInterval = 0.5f;
    [SerializeField] private float innerDistance = 1f;
    [SerializeField] private float outerDistance = 3f;
    [SerializeField] private SpriteRenderer fieldRenderer;
    [SerializeField] private Color warningColor = new Color(1f, 0.5f, 0f, 0.5f);
    [SerializeField] private Color attackingColor = Color.red;

    private PlayersManager playersManager;
    private Transform parent;
    private readonly CompositeDisposable disposable = new CompositeDisposable();

    public bool IsAttacking { get; private set; }

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        this.playersManager = playersManager;
    }

    private void Update()
    {
        if (parent != null)
        {
            // Follows Likho every frame; parent is cleared on despawn.
            transform.position = parent.position;
        }
    }

    public void OnSpawned(Vector3 position, Transform parent)
    {
        this.parent = parent;
        transform.position = position;
        IsAttacking = false;

        if (fieldRenderer != null)
        {
            fieldRenderer.color = warningColor;
            // Starts transparent so the warning fades in over warningTime.
            fieldRenderer.DOFade(0f, 0f);
            fieldRenderer.DOFade(warningColor.a, warningTime);
        }

        Observable.Timer(TimeSpan.FromSeconds(warningTime))
            .Subscribe(_ =>
            {
                IsAttacking = true;
                if (fieldRenderer != null) fieldRenderer.DOColor(attackingColor, colorChangeDuration);
            })
            .AddTo(disposable);

        // Ticks start when the warning ends and repeat every damageInterval. With the defaults
        // they fall at 1.0, 1.5 and 2.0 s, up to three hits before the attack ends at 2.4 s.
        Observable.Timer(TimeSpan.FromSeconds(warningTime), TimeSpan.FromSeconds(damageInterval))
            .Where(_ => IsAttacking)
            .Subscribe(_ => DamagePlayerInside())
            .AddTo(disposable);

        Observable.Timer(TimeSpan.FromSeconds(warningTime + attackTime))
            .Subscribe(_ =>
            {
                IsAttacking = false;
                if (fieldRenderer != null) fieldRenderer.DOColor(warningColor, colorChangeDuration);
            })
            .AddTo(disposable);
    }

    public void OnDespawned()
    {
        // Clear disposes the timers but leaves the container usable, so a reused instance gets
        // none of the old ones.
        disposable.Clear();
        IsAttacking = false;
        parent = null;
    }

    private void DamagePlayerInside()
    {
        var player = playersManager.Player;
        if (player == null) return;

        var distance = Vector2.Distance(transform.position, player.transform.position);
        // The bounds are strict: no damage exactly at the inner or outer distance (1 and 3 units
        // by default).
        if (distance < outerDistance && distance > innerDistance)
        {
            player.DealDamage(new DamageData(damage, 0, 0, Color.white, transform.position, true));
        }
    }

    public class Pool : MyMonoPool<Vector3, Transform, LykhoDamageFields>
    {
        /// <summary>
        /// 3 s is longer than warning plus attack, which is 2.4 s with the defaults.
        /// </summary>
        public override float LifeTime { get; } = LykhoDamageFields.LifeTime;
        public override float DespawnTime { get; } = LykhoDamageFields.DespawnTime;
    }
}
