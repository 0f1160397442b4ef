using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>A lava blob that a LavaTrap throws at the player: it flies to the point where the player stood and splashes
/// there (or where it is when its life time ends), hurting the players within its radius, then goes back to its pool.</summary>
public class LavaProjectile : Projectiles.Projectile
{
    [SerializeField] private float speed = 6f;
    [SerializeField] private float radius = 1f;
    [SerializeField] private float damage = 10f;

    public Vector3 TargetPosition { get; set; }

    private GameObject owner;
    private bool isFlying;

    /// <summary>
    /// The direction is ignored, and the blob flies to TargetPosition, which must be set before the
    /// first Update. If it has not arrived within lifeTime, the timer splashes it where it is.
    /// </summary>
    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        this.owner = owner;
        isFlying = true;
        Observable.Timer(TimeSpan.FromSeconds(lifeTime))
            .Where(_ => isFlying)
            .Subscribe(_ => Splash())
            .AddTo(disposable);
    }

    private void Update()
    {
        if (!isFlying) return;

        transform.position = Vector3.MoveTowards(transform.position, TargetPosition, speed * Time.deltaTime);
        // This is a squared threshold, so arrival means within 0.01 units.
        if ((transform.position - TargetPosition).sqrMagnitude < 0.0001f)
        {
            Splash();
        }
    }

    private void Splash()
    {
        // Cleared first so that neither Update nor the timer splashes a second time.
        isFlying = false;
        // Several colliders of one player map to one PlayerStateBehaviour, and Distinct hits that
        // player once. The owner is skipped.
        var players = Physics2D.OverlapCircleAll(transform.position, radius, LayerMask.GetMask("Player"))
            .Select(collider => collider.GetComponentInParent<PlayerStateBehaviour>())
            .Where(player => player != null && player.gameObject != owner)
            .Distinct();
        foreach (var player in players)
        {
            var damageData = new DamageData(damage, 0, 0, Color.white, transform.position, true);
            OnPreHit.OnNext(damageData);
            OnHit.OnNext(player.DealDamage(damageData));
        }
        Dispose();
    }

    public override void OnDespawned()
    {
        isFlying = false;
        owner = null;
    }

    public class Factory : Factories.ObservableFactory<Vector2, LavaProjectile>
    {
    }
}
