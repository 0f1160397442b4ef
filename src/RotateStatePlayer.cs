/*
 * Drives the rotating weapon ultimate. OnEnter hides the pointer; with a weapon view it hides the
 * weapon, spends the ultimate, flags it in progress and adds a multiplicative speed modifier.
 * Whether or not a weapon view exists, it hides the bow, charges stamina, starts the ultimate's
 * rotation logic and locks targeting. Tick aims the body animator along the target direction and
 * picks a move or idle state, while FixedTick applies input force with a speed cap of 6. OnExit
 * reverses the entry changes: pointer and weapon shown, target unlocked, modifier removed,
 * in-progress flag cleared.
 */
using System;
using Models;
using Projectiles.RotatedProjectile;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;

public class RotateStatePlayer : State
{
    private readonly PlayerStateBehaviour playerContext;
    
    private readonly UnityEngine.Transform playerTransform;
    private readonly Managers.Target.PlayerTargetManager targetManager;
    private readonly Animator animator;
    private readonly Rigidbody2D rigidbody;
    private readonly Managers.StatsManagerPlayer statsManager;
    private readonly PlayerInputManager playerInputManager;
    private readonly IFactory<UnityEngine.Vector2, RotatedProjectile> projectileFactory;
    private readonly Func<float> staminaCost;
    private readonly Func<float> speed;
    
    private readonly GameObject pointer;

    private readonly string idleAnimatorId;
    private readonly string movementAnimationId;
    
    private RotatedProjectile rotatedProjectile;
    private float startTime;
    
    private RotateUltimate ultimate;
    private ModifiableValueData speedModifier;
    
    public override string Id { get; }
    /// <summary>
    /// Ends at once without a weapon view; otherwise the duration is re-read from the ultimate on
    /// every check.
    /// </summary>
    public override bool IsPerforming => weaponView != null && Time.time <= startTime + duration;
    public float StaminaCost => staminaCost();

    private WeaponView weaponView => playerContext.WeaponView;
    private BowView bowView => playerContext.BowView;

    private UnityEngine.Vector2 aimDirection => playerContext.TargetManager.Direction.Value;
    /// <summary>
    /// The cast throws if the current weapon ultimate is not a RotateUltimate, so this state relies
    /// on one being equipped.
    /// </summary>
    private float duration => ((RotateUltimate)playerContext.UltimateManager.WeaponUltimate).Duration;
    private UnityEngine.Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

    public RotateStatePlayer(PlayerStateBehaviour context,
        IFactory<UnityEngine.Vector2, RotatedProjectile> projectileFactory, 
        Func<float> staminaCost, Func<float> speed,
        string id, string movementAnimationId, string idleAnimatorId = null) : base(id, context)
    {
        playerContext = context;
        animator = context.Animator;
        rigidbody = context.Rigidbody;
        // The `as` cast yields null for other target managers; OnEnter and OnExit set IsLocked on
        // it, so a PlayerTargetManager is required.
        targetManager = context.TargetManager as Managers.Target.PlayerTargetManager;
        playerTransform = context.transform;
        playerInputManager = context.PlayerInputManager;
        pointer = context.Pointer;
        statsManager = context.StatsManagerPlayer;
        
        this.staminaCost = staminaCost;
        this.projectileFactory = projectileFactory;
        this.speed = speed;
        this.movementAnimationId = movementAnimationId;
        this.idleAnimatorId = idleAnimatorId;
        
        Id = id;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        pointer.SetActive(false);
        
        if (weaponView != null)
        {
            weaponView.Hide(false);
            playerContext.UltimateManager.Use();
            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);
            ultimate = playerContext.UltimateManager.WeaponUltimate as RotateUltimate;
            
            // Keyed by this state's type and applied as a multiplier: Speed 5 with increment 1.5
            // gives a force factor of 7.5, though FixedTick still caps velocity at 6.
            speedModifier = new ModifiableValueData(GetType(), ultimate.MovementSpeedIncrement, ModifiableValueData.ModifierType.Multiply);
            statsManager.Speed.AddModifier(speedModifier);
        }

        if (bowView != null) bowView.Hide(true);
        
        // Charged on every entry, whether or not a weapon view exists.
        statsManager.Stamina.ChangeAt(-staminaCost(), false);
        
        // Must follow the block above, because Rotate reads ultimate.RotationLogic, which is
        // assigned there.
        Rotate();
        targetManager.IsLocked = true;
    }

    public override void OnExit()
    {
        pointer.SetActive(true);
        if (weaponView != null) weaponView.Show();
        
        targetManager.IsLocked = false;
        statsManager.Speed.DeleteModifier(speedModifier);
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);    
    }

    public override void Tick()
    {
        UnityEngine.Vector2 aimDirection = this.aimDirection;

        // A zero aim vector leaves the animator's last facing parameters untouched.
        if (aimDirection != UnityEngine.Vector2.zero)
        {
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", aimDirection.x);
            animator.SetFloat("moveY", aimDirection.y);
            animator.SetFloat("directionY", aimDirection.y.ToNearestOne());
        }
        
        var nameId = movement != UnityEngine.Vector2.zero ? movementAnimationId : idleAnimatorId;
        animator.Play(Animator.StringToHash(nameId));
    }

    public override void FixedTick()
    {
        rigidbody.AddForce(movement * statsManager.Speed.Value);
        rigidbody.velocity = UnityEngine.Vector3.ClampMagnitude(rigidbody.velocity, 6);
    }

    private void Rotate()
    {
        if (weaponView != null)
        {
            var weapon = weaponView.Weapon;
            // The rotation logic receives the managers, the projectile factory, the player object
            // and the weapon, and returns the projectile it creates.
            rotatedProjectile = ultimate.RotationLogic.Rotate(targetManager, playerInputManager, projectileFactory,
                playerTransform.gameObject, statsManager,
                weapon);
            
        }
    }
}
