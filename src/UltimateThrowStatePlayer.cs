/*
 * Runs the ultimate through the state lifecycle. OnEnter plays the idle animation, raises
 * UltimateInProgress, plays the optional sound, resets and hides the bow and shows the weapon.
 * Tick advances the bow's charge each frame and notes when it is full. OnExit lowers the flag,
 * then either throws or shows the weapon again, and finally resets the charge. Throw spends
 * stamina, plays the attack animation, creates the projectile through the ultimate's ThrowLogic,
 * uses the ultimate and emits OnThrow. When the projectile lands, the weapon reappears unless the
 * player is shielding.
 */
using System;
using Managers;
using Models;
using Projectiles.AxeProjectile;
using ScrObj.PlayerEquipments.DamagingEquipments;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The rebound-throw ultimate (<see cref="ReboundThrowUltimate"/>): while the button is held the primary weapon is shown
/// and the throw charges on the bow view's AttackCharge (as AxeThrowState's); on leaving the state with a full charge
/// and the ultimate ready, the weapon is thrown through the ultimate's throw logic (it flies from target to target and comes back), the stamina is paid and the ultimate goes on cooldown.
/// </summary>
public class UltimateThrowStatePlayer : State
{
    /// <summary>
    /// Set once in the constructor to the same id the base registers under.
    /// </summary>
    public override string Id { get; }
    // The bow view's charge is shared with the usual throw (AxeThrowState): only this state's own charge counts.
    public override bool IsPerforming => playerContext.CurrentState.Value == this && bowView != null && bowView.AttackCharge.Value >= bowView.MinChargeSeconds;
    /// <summary>
    /// True from the moment the charge fills until the thrown projectile reports it stopped flying.
    /// </summary>
    public bool IsFlying => isStartFlying || projectile != null && projectile.IsFlying != null && projectile.IsFlying.Value;
    /// <summary>
    /// The delegate is invoked on every read, so the cost can change between reads.
    /// </summary>
    public float StaminaCost => staminaCost();

    public Subject<ReboundAxeProjectile> OnThrow = new Subject<ReboundAxeProjectile>();

    private readonly PlayerStateBehaviour playerContext;
    private readonly IFactory<Vector2, ReboundAxeProjectile> projectileFactory;
    private readonly Func<float> staminaCost;
    private readonly FmodAudioData audioData;
    private readonly string attackAnimationId;
    private readonly string idleAnimationId;
    private ReboundAxeProjectile projectile;
    private bool isStartFlying;

    private WeaponView weaponView => playerContext.WeaponView;
    private BowView bowView => playerContext.BowView;
    private Animator animator => playerContext.Animator;
    private StatsManagerPlayer statsManager => playerContext.StatsManagerPlayer;
    private UltimateManager ultimateManager => playerContext.UltimateManager;
    private Vector2 direction => playerContext.PlayerInputManager.LastDirection.Value;

    public UltimateThrowStatePlayer(PlayerStateBehaviour context, IFactory<Vector2, ReboundAxeProjectile> projectileFactory,
        Func<float> staminaCost, FmodAudioData audioData, string id, string attackAnimationId, string idleAnimationId)
        : base(id, context)
    {
        playerContext = context;
        this.projectileFactory = projectileFactory;
        this.staminaCost = staminaCost;
        this.audioData = audioData;
        this.attackAnimationId = attackAnimationId;
        this.idleAnimationId = idleAnimationId;
        Id = id;
    }

    public override void OnEnter()
    {
        isStartFlying = false;
        animator.Play(Animator.StringToHash(idleAnimationId));
        // Forcing the notification lets subscribers react even when the value is already true.
        ultimateManager.UltimateInProgress.SetValueAndForceNotify(true);

        if (audioData != null)
            playerContext.AudioManagerFmod.Play(audioData);

        if (bowView != null)
        {
            // Starts the charge from zero rather than from what an earlier throw left.
            bowView.AttackCharge.Reset();
            bowView.Hide(true);
        }

        if (weaponView != null)
        {
            weaponView.Show();
            weaponView.PrepareFirstTime(direction);
        }
    }

    public override void Tick()
    {
        // The direction comes from the last input direction's y passed through
        // MyNumber.ToNearestOne.
        animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        if (bowView == null) return;

        // Advances the charge by the frame's elapsed time.
        bowView.AttackCharge.ChangeAt(Time.deltaTime, false);
        isStartFlying = bowView.AttackCharge.IsMaxValue;
    }

    public override void OnExit()
    {
        // Cleared before the early return, so the flag drops even when a view is missing.
        ultimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        if (weaponView == null || bowView == null) return;

        // All three must hold: a full charge, a ReboundThrowUltimate as the weapon's ultimate, and
        // the ultimate available. Otherwise nothing is spent and the weapon just shows again.
        if (bowView.AttackCharge.IsMaxValue && ultimateManager.WeaponUltimate is ReboundThrowUltimate ultimate &&
            ultimateManager.IsAvailable)
        {
            Throw(ultimate);
        }
        else
        {
            weaponView.Show();
        }

        // Reset after Throw has read the charge, so the next entry starts empty.
        bowView.AttackCharge.Reset();
        isStartFlying = false;
    }

    private void Throw(ReboundThrowUltimate ultimate)
    {
        weaponView.Hide(true);
        // A negative change spends the stamina; the cost is read at throw time.
        statsManager.Stamina.ChangeAt(-staminaCost(), false);
        animator.Play(Animator.StringToHash(attackAnimationId));

        projectile = ultimate.ThrowLogic.Throw(playerContext.TargetManager, projectileFactory,
            playerContext.gameObject, weaponView.Weapon);
        ultimateManager.Use();
        OnThrow.OnNext(projectile);

        // First takes only the first time flying turns false, so the weapon is re-shown once per
        // throw.
        projectile.IsFlying
            .Where(isFlying => !isFlying)
            .First()
            .Subscribe(_ =>
            {
                // If the player is shielding at that moment, the weapon stays hidden.
                if (weaponView != null && playerContext.CurrentState.Value is not ShieldStatePlayer)
                    weaponView.Show();
            });
    }
}
