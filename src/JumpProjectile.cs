/*
 * An area stun projectile. SetDirection records the owner and schedules a single Explosion about
 * 10 ms later, then despawns the stun effect and disposes the projectile lifeTime seconds after
 * that. Explosion places a stun VFX at the owner, finds communicating colliders on the enemy,
 * ghost-enemy and rigid layers within Radius, and damages and stuns each one. Damage comes from
 * the owner's player stats, its value is replaced by DamageAdditive, and the owner's OnPreHit
 * observers may adjust it. Damaged hits are sent to OnHit and the owner's OnHit; the full target
 * array goes to OnJumpHit.
 */
using System;
using System.Linq;
using Communicate;
using Factories;
using Managers;
using Models;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

public class JumpProjectile : Projectile
{
    public float DamageModifier { get; set; } = 1;
    
    public float Radius;
    public float StunForce;
    public float StunDuration;
    public bool WithAudio;
    public StateReactionType stateReactionType = StateReactionType.NonStopping;

    private GameObject owner;
    private Rigidbody2D rb;
    public Subject<IDamagable[]> OnJumpHit = new();
    private Vector3 targetDirection;
    private AudioManagerFmod audioManager;
    private PlayStunVFX.Pool stunVFXPool;
    private PlayStunVFX vfxStun;
    private float spawnTime;
    private float lifeTime;

    [Inject]
    private void Init(AudioManagerFmod audioManager, PlayStunVFX.Pool stunVFXPool)
    {
        rb = GetComponent<Rigidbody2D>();
        this.audioManager = audioManager;
        this.stunVFXPool = stunVFXPool;
    }

    /// <summary>
    /// The subscription is added to disposable, so disposing early cancels both the explosion and
    /// the cleanup.
    /// </summary>
    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        this.owner = owner;

        // FirstOrDefault keeps a single emission. Delay starts counting after Explosion, so
        // cleanup comes about 10 ms + lifeTime after this call.
        Observable.Timer(TimeSpan.FromMilliseconds(10))
            .FirstOrDefault()
            .Do(_ => Explosion())
            .Delay(TimeSpan.FromSeconds(lifeTime))
            .Subscribe(_ =>
            {
                stunVFXPool.Despawn(vfxStun);
                Dispose();
            })
            .AddTo(disposable);
    }

    private void Explosion()
    {
        vfxStun = stunVFXPool.Spawn();
        vfxStun.transform.position = owner.transform.position;
        // The VFX scale is half the radius; for example, Radius 4 gives a scale of 2 on every
        // axis.
        vfxStun.transform.localScale = Vector3.one * (Radius / 2);

        // Every ICommunicate found must also be an IDamagable, because the filter casts to it. The
        // owner's own GameObject is excluded.
        var enemies = Physics2D.OverlapCircleAll(transform.position, Radius,
                LayerMask.GetMask("Enemy", "GhostEnemy", "Rigid")).Select(
                collider => collider.GetComponent<ICommunicate>())
            .Where(x => x != null && ((IDamagable)x).GameObject != owner && gameObject.activeInHierarchy)
            .ToArray();
        // The owner must carry a PlayerStateBehaviour, since its stats build the damage data.
        var stateBehaviour = owner.GetComponent<PlayerStateBehaviour>();
        var statsManagerPlayer = stateBehaviour.StatsManagerPlayer;

        foreach (ICommunicate enemy in enemies)
        {
            DamageData dd = statsManagerPlayer
                .GetDamageData(
                    ColorStorage.Effects.White,
                    transform.position,
                    true,
                    enemy, stateReactionType, targetDirection, DamageSource.SecondarySkill);
            // The value computed from stats is replaced by DamageAdditive.
            dd.Value = DamageAdditive;
            dd.AttackDirection = (enemy.GameObject.transform.position - transform.position);
            dd.AttackDirection = dd.AttackDirection.normalized;
            dd.DamageSource = this;
            var ownerState = owner?.GetComponent<StateBehaviour>();
            if (ownerState != null)
            {
                // OnPreHit subscribers get the damage data before it is dealt and can change it.
                ownerState.OnPreHit.OnNext(dd);
            }
            
            var damageResponse = enemy.DealDamage(dd);
            // The stun is applied whether or not the damage landed, and only when the target has a
            // behaviour manager.
            enemy.GetBehaviorManager()?.Stun(owner.transform, StunForce, StunDuration,
                new[]
                {
                    new FmodAudioData("SFX/ShieldBlock", enemy.GameObject.transform),
                    new FmodAudioData("SFX/ShieldStun", enemy.GameObject.transform)
                }, 20f);
            if (damageResponse.IsDamaged)
            {
                OnHit.OnNext(damageResponse);
                ownerState.OnHit.OnNext(damageResponse);
            }
        }

        // The array holds every target found, including targets that took no damage.
        OnJumpHit.OnNext(enemies);
        if (WithAudio)
        {
            var data = new FmodAudioData("SFX/AOE/AoeStun",
                transform);
            audioManager.Play(data);
        }
    }

    public class Factory : ObservableFactory<Vector2, JumpProjectile>
    {
    }
}
