/*
 * Places mines through the bow view. OnEnter shows the bow, hides the other weapon views, blocks
 * arm switching and caches the bow's maximum charge. Each Tick picks the moving or idle animation
 * and grows the bow's charge. OnExit fires the shot if the injected predicate allows it, then
 * unblocks the arms and resets the charge and the perfect flag. Shoot gets the projectiles from
 * the bow's shoot logic, decrements a Miner's mine count, publishes each projectile on OnShoot and
 * spends stamina. Each of these methods returns early when there is no bow view.
 */
using System;
using Managers;
using Managers.Target;
using Models;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

public class MineStatePlayer : State
{
    /// <summary>
    /// All three subjects are created in the constructor, but only OnShoot is raised by the code
    /// shown.
    /// </summary>
    public Subject<Projectile> OnPerfectShoot;
    public Subject<Projectile> OnChargedShoot;
    public Subject<Projectile> OnShoot;
    private PlayerStateBehaviour playerContext;      
    private Animator animator;
    private Transform transform;
    private Vector2 shootDirection;
    private Func<bool> isAbleToShoot;
    private IFactory<Vector2, Projectile> arrowFactory;
    private TargetManager targetManager;
    private StatsManagerPlayer statsManager;
    private string movementAnimationId;
    private string idleAnimationId;
    private float attackChargeMaxValue;
    private const float delayBetweenShoot = 0.35f;

    public override string Id { get; }
    
    private BowView bowView => playerContext.BowView;
    private WeaponView weaponView => playerContext.WeaponView;
    private BowWeaponView bowWeaponView => playerContext.BowWeaponView;
    private float duration => playerContext.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.Value;
    
    /// <summary>
    /// The threshold is cached in OnEnter, so before the first entry it is 0 and any charge counts
    /// as maximal.
    /// </summary>
    public bool IsMaxCharge => bowView != null && bowView.AttackCharge.Value >= attackChargeMaxValue;
    private float staminaCost => playerContext.StatsManagerPlayer.AttackStaminaCost.Value;
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

    public MineStatePlayer(PlayerStateBehaviour context, IFactory<Vector2, Projectile> arrowFactory, 
         Func<float> speed, Func<bool> isAbleToShoot, string id, string movementAnimationId,
        string idleAnimationId) : base(id, context)
    {
        playerContext = context;        
        animator = context.Animator;
        targetManager = context.TargetManager;
        transform = context.transform;
        statsManager = context.StatsManagerPlayer;
        this.arrowFactory = arrowFactory;
        this.isAbleToShoot = isAbleToShoot;
        this.movementAnimationId = movementAnimationId;
        this.idleAnimationId = idleAnimationId;
        OnPerfectShoot = new Subject<Projectile>();
        OnChargedShoot = new Subject<Projectile>();
        OnShoot = new Subject<Projectile>();
        Id = id;
    }

    public override void Tick()
    {
        var animationId = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
        animator.Play(Animator.StringToHash(animationId));
        if (bowView != null)
        {
            // Charge grows by frame time scaled by the shoot-duration multiplier. For example, a
            // multiplier of 1.5 at 60 fps adds 0.025 per frame, so a 1-second maximum is reached
            // in about 40 frames.
            bowView.AttackCharge.ChangeAt(Time.deltaTime * duration);
        }
    }

    public override void OnEnter()
    {
        if (bowView == null)
        {
            return;
        }
        animator.Play(Animator.StringToHash(idleAnimationId));
        // The maximum is cached per entry, so IsMaxCharge follows the bow that was equipped when
        // the state began.
        attackChargeMaxValue = bowView.Bow.MaxChargeSeconds;
        // This is undone in OnExit, but only when a bow view exists there too.
        playerContext.PlayerArms.SwitchIsBlocked = true;
        bowView.Show();
        bowView.SetActiveLookingDirection(false);
        bowView.SetActiveDirectionalScaling(true);
        playerContext.PlayerArms.Reset();
        if (weaponView != null)
        {
            weaponView.Hide();
        }

        if (bowWeaponView != null)
        {
            bowWeaponView.Hide();
        }
    }

    public override void OnExit()
    {
        if (bowView == null)
        {
            return;
        }

        // The shot happens when the state is left, so leaving the state is the release moment;
        // charge built up before then is consumed by Shoot.
        if (isAbleToShoot())
        {
            Shoot();
        }

        playerContext.PlayerArms.SwitchIsBlocked = false;
        bowView.AttackCharge.Reset();
        bowView.IsPerfectAvailable.Value = false;
    }

    private void Shoot()
    {
        if (bowView == null)
        {
            return;
        }
        
        var projectiles = bowView.Bow.ShootLogic.Shoot(targetManager, arrowFactory, transform.gameObject, statsManager);
        // Only Miner contexts keep a mine count; other contexts shoot without changing any count.
        var miner = playerContext as Miner;
        if (miner != null)
        {
            miner.MineCount.ChangeAt(-1, true);
        }

        foreach (var projectile in projectiles)
        {
            OnShoot.OnNext(projectile);
        }
        
        // Stamina is charged once per Shoot, however many projectiles the shoot logic returned.
        statsManager.Stamina.ChangeAt(-staminaCost);
        bowView.AttackCharge.Reset();
    }
}
