/*
 * Drives a charge-and-throw ultimate. Entering plays the sound, shows a shield held as the
 * secondary weapon, hides the bow view, shows and prepares the weapon view, and marks the ultimate
 * as in progress. Each tick adds frame time to the bow view's charge and updates the flying flag
 * and vertical facing. Exiting performs the throw: it spends stamina, launches a projectile at a
 * distance set by the charge, publishes it through OnThrow, resets the charge and clears the
 * ultimate flag. When that projectile stops flying, the weapon view is shown again unless the
 * player is then in the shield state.
 */
using System;
using FMODUnity;
using Managers;
using Managers.Target;
using Models;
using Projectiles;
using Projectiles.AxeProjectile;
using UniRx;
using UnityEngine;
using Zenject;

public class AxeThrowState : State
{
    public override string Id { get; }
    /// <summary>
    /// Performing starts once the bow view's charge reaches its minimum charge seconds, provided a
    /// weapon view exists.
    /// </summary>
    public override bool IsPerforming => weaponView != null && bowView.AttackCharge.Value >= bowView.MinChargeSeconds;
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is the tick-set flag or, failing that, the
    /// thrown projectile's own flying flag.
    /// </summary>
    public bool IsFlying => isStartFlying || axeProjectile != null && axeProjectile.IsFlying.Value;
    public float StaminaCost => staminaCost();
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
    private WeaponView weaponView => playerContext.WeaponView;
    private BowView bowView => playerContext.BowView;
    private Vector2 direction => playerContext.PlayerInputManager.LastDirection.Value;

    /// <summary>
    /// Emits each projectile created on release.
    /// </summary>
    public Subject<Projectile> OnThrow = new Subject<Projectile>();
    
    private readonly ThrowUltimate throwUltimate;
    private PlayerStateBehaviour playerContext;
    private AxeProjectile axeProjectile;
    private bool isStartFlying;
    private readonly Transform playerTransform;
    private TargetManager targetManager;
    private PlayerInputManager playerInputManager;
    private readonly IFactory<Vector2, AxeProjectile> projectileFactory;
    private readonly Func<float> staminaCost;
    private Animator animator;
    private StatsManagerPlayer statsManager;
    private readonly AudioSource audioSource;
    private readonly FmodAudioData audioData;
    private readonly string attackAnimationId;
    private readonly string idleAnimationId;

    public AxeThrowState(PlayerStateBehaviour context, ThrowUltimate throwUltimate, IFactory<Vector2, AxeProjectile> projectileFactory,
        Func<float> staminaCost, FmodAudioData audioData, string id, string attackAnimationId, string idleAnimationId) : base(id, context)
    {
        playerContext = context;
        this.throwUltimate = throwUltimate;
        animator = context.Animator;
        this.statsManager = context.StatsManagerPlayer;
        this.playerInputManager = context.PlayerInputManager;
        this.targetManager = context.TargetManager;
        playerTransform = context.transform;
        this.projectileFactory = projectileFactory;
        this.staminaCost = staminaCost;
        this.audioSource = context.AudioContainer.commonAudioSource;
        this.audioData = audioData;
        this.attackAnimationId = attackAnimationId;
        this.idleAnimationId = idleAnimationId;
        Id = id;
    }

    public override void OnEnter()
    {
        // Cleared so a flag left over from an earlier entry does not report flying before this
        // charge qualifies.
        isStartFlying = false;
        animator.Play(Animator.StringToHash(idleAnimationId));
        OnEnterPreparing();
        // Force-notify pushes the value to subscribers even when it is already true.
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);
    }
    
    public override void Tick()
    {
        TickPreparing();
        // Flying is flagged as soon as the bow charge passes its minimum or the weapon view's own
        // charge is at its maximum.
        isStartFlying = IsPerforming || weaponView.AttackCharge.IsMaxValue;
        animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
    }

    public override void OnExit()
    {
        // Without a weapon view, exit does nothing at all: no stamina is spent, no throw happens,
        // and the ultimate flag stays set.
        if(weaponView == null) return;
        
        weaponView.Hide(true);
        // Stamina is charged on release rather than on entry, using the cost delegate's value at
        // that moment.
        statsManager.Stamina.ChangeAt(-staminaCost(), false);
        Throw();
        animator.Play(Animator.StringToHash(attackAnimationId));
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        isStartFlying = false;
    }

    private void OnEnterPreparing()
    {
        var normalizedDirection = direction;
        // Randomises pitch by up to five percent either way and sets a fixed volume on the shared
        // source.
        audioSource.pitch = UnityEngine.Random.Range(.95f, 1.05f);
        audioSource.volume = 0.3f;

        if (audioData != null)
        {
            playerContext.AudioManagerFmod.Play(audioData);
        }

        var secondaryWeaponView =  playerContext.Inventory.SecondaryWeaponView.Value;

        if (secondaryWeaponView != null)
        {
            if (secondaryWeaponView is ShieldView sv)
            {
                sv.Show();
            }
        }
        
        if (bowView != null)
            bowView.Hide(true);

        if (weaponView != null)
        {
            weaponView.Show();
            weaponView.PrepareFirstTime(normalizedDirection);
        }
    }
    
    private void TickPreparing()
    {
        // Charge accumulates real frame time, so the hold length decides the throw distance.
        bowView.AttackCharge.ChangeAt(Time.deltaTime, false);
    }

    private void Throw()
    {
        // Without a bow view there is no charge to read, so nothing is thrown.
        if (bowView == null)
            return;

        var bow = bowView.Bow;
        // For example, bow min 0.5 s, max 2 s and a 1.25 s charge give 0.5, so the distance is
        // midway between the ultimate's min and max; charge below the minimum clamps to the
        // minimum distance.
        var charge = Mathf.InverseLerp(bow.MinChargeSeconds, bow.MaxChargeSeconds, bowView.AttackCharge.Value);
        var distance = Mathf.Lerp(throwUltimate.MinChargeThrowDistance, throwUltimate.MaxChargeThrowDistance, charge);

        axeProjectile = throwUltimate.ThrowLogic.Throw(targetManager, playerInputManager, projectileFactory,
            playerTransform.gameObject, statsManager, throwUltimate, distance);
        OnThrow.OnNext(axeProjectile);
        // Reset only after the distance is computed, so the next entry starts charging afresh.
        bowView.AttackCharge.Reset();
        
        // Where plus First takes only the first false value and then completes, so a single
        // landing re-shows the weapon.
        axeProjectile.IsFlying
            .Where(isFlying => !isFlying)
            .First()
            .Subscribe(_ =>
            {
                // Exact type comparison, so a subclass of the shield state would not block
                // re-showing the weapon.
                if(playerContext.CurrentState.Value.GetType() != typeof(ShieldStatePlayer))
                    weaponView.Show();
            });
    }
}
