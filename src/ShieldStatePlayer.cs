/*
 * Handles the player's shield block. OnEnter records the start time and hides the weapon unless it
 * is configured to stay visible; in that case Tick turns the weapon's parent toward the input
 * direction. TryReduceDamage is the damage hook: it blocks a hit when the input facing lines up
 * with the attack closely enough, and passes blocked hits to BlockedDamage. BlockedDamage either
 * cancels the hit inside the stun window or charges stamina and scales the damage by the stamina
 * left. IsCanStun depends on isBlocked, which only TryReduceDamage updates.
 */
using System;
using UnityEngine;

public class ShieldStatePlayer : State
{
    private PlayerStateBehaviour playerContext;
    
    private Animator animator;
    private Managers.StatsManagerPlayer statsManager;
    private Transform parent;
    private Rigidbody2D rb;
    
    private readonly Func<float> speed;
    private readonly Func<bool> isAllowToShowWeapon;

    private float startedTime;

    private string movementAnimationId;
    private string idleAnimationId;
    
    private bool needShowWeapon;

    public override string Id { get; }
    private WeaponView weaponView => playerContext.WeaponView;
    private ShieldView shieldView => playerContext.ShieldView;
    
    private UnityEngine.Vector2 aimDirection => playerContext.TargetManager.Direction.Value;
    private UnityEngine.Vector2 direction => playerContext.PlayerInputManager.Direction.Value;
    private UnityEngine.Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
    private float blockStaminaCostMultiplier => playerContext.StatsManagerPlayer.BlockStaminaCostMultiplier.Value;
    /// <summary>
    /// Starts true and only TryReduceDamage rewrites it, so IsCanStun before any hit uses the
    /// initial or last stored result.
    /// </summary>
    private bool isBlocked = true;

    public ShieldStatePlayer(PlayerStateBehaviour context, Func<float> speed, Func<bool> isAllowToShowWeapon, 
        string id, string movementAnimationId, string idleAnimationId, bool needShowWeapon = false) : base(id, context)
    {
        playerContext = context;
        animator = context.Animator;
        rb = context.Rigidbody;
        statsManager = context.StatsManagerPlayer;
        
        this.isAllowToShowWeapon = isAllowToShowWeapon;
        this.speed = speed;
        parent = context.transform;
        Id = id;

        this.movementAnimationId = movementAnimationId;
        this.idleAnimationId = idleAnimationId;

        this.needShowWeapon = needShowWeapon;
    }

    public override void Tick()
    {
        var aimDirection = this.aimDirection;

        if (aimDirection != UnityEngine.Vector2.zero)
        {
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", aimDirection.x);
            animator.SetFloat("moveY", aimDirection.y);
            animator.SetFloat("directionY", aimDirection.y.ToNearestOne());
        }

        if (needShowWeapon)
        {
            UnityEngine.Vector2 aimDirection1 = direction.normalized;
            float angle = Mathf.Atan2(aimDirection1.y, aimDirection1.x) * Mathf.Rad2Deg;
            // The 90-degree offset points the parent's up axis along the input: direction (1,0)
            // gives angle 0 and a -90° Z rotation, turning up (0,1) toward the right.
            playerContext.Inventory.PrimaryWeaponView.Value.transform.parent.localRotation = Quaternion.AngleAxis(angle - 90, UnityEngine.Vector3.forward);
        }
        
        string nameId = movement != UnityEngine.Vector2.zero ? movementAnimationId : idleAnimationId;
        animator.Play(Animator.StringToHash(nameId)); 
    }

    public override void FixedTick()
    {
        UnityEngine.Vector2 movement = this.movement;
        rb.AddForce(movement * speed());
        rb.velocity = UnityEngine.Vector3.ClampMagnitude(rb.velocity, 6);
    }

    public override void OnEnter()
    {
        startedTime = Time.time;
        if (weaponView != null && !needShowWeapon) weaponView.Hide(true);
    }

    public override void OnExit()
    {
        // Clears the rotation on every exit, whether or not it was set, so the primary weapon view
        // must be present.
        playerContext.Inventory.PrimaryWeaponView.Value.transform.parent.localRotation = Quaternion.AngleAxis(0, UnityEngine.Vector3.forward);
        if(isAllowToShowWeapon() && weaponView != null) weaponView.Show();
    }
    
    public DamageData TryReduceDamage(DamageData damageData)
    {
        if (shieldView == null) return damageData;

        UnityEngine.Vector2 direction;
        
        // A zero attack direction falls back to the vector from the player to the attack position.
        if (damageData.AttackDirection == UnityEngine.Vector2.zero)
        {
            direction = damageData.AttackPosition - parent.position.ToVector2();
        }
        else
        {
            direction = damageData.AttackDirection;
        }
        
        float blockDotProduct = shieldView.Settings.BlockDotProduct;
        // Input direction (0,1) against an attack vector (0,5) normalises to a dot of 1, blocked
        // under a 0.5 threshold; input (1,0) gives 0 and the hit passes through.
        isBlocked = UnityEngine.Vector2.Dot(this.direction, direction.normalized) >= blockDotProduct;

        if (!isBlocked) return damageData;

        return BlockedDamage(damageData);
    }
    
    public bool IsCanStun()
    {
        if(shieldView == null) return false;
        
        // The stun window runs from entry for TimeForStun seconds: entered at 10 with 0.3 allows
        // it until 10.3, and only if the last hit was blocked.
        return Time.time - startedTime <= shieldView.Settings.TimeForStun && isBlocked;
    }

    private DamageData BlockedDamage(DamageData damageData)
    {
        float blockStaminaCost = damageData.Value * blockStaminaCostMultiplier;

        // With damage 20 and multiplier 2 the cost is 40; stamina 10 gives 0.25 and Lerp leaves 15
        // damage. Stamina of 40 or more lets nothing through, because Lerp clamps t to 1.
        float remainingPercent = statsManager.Stamina.Value / blockStaminaCost;
        float remainingDamageValue = Mathf.Lerp(damageData.Value, 0, remainingPercent);

        if (IsCanStun())
        {
            // Within the stun window the hit is absorbed entirely and no stamina is spent.
            damageData.Value = 0;
        }
        else
        {
            // The full cost is charged even when stamina is lower than it.
            statsManager.Stamina.ChangeAt(-blockStaminaCost, false);
            damageData.Value = remainingDamageValue;
        }

        // A hit fully absorbed, whether by stun or by stamina, no longer interrupts the player.
        if (damageData.Value <= 0)
            damageData.IsInterrupt = false;
        
        return damageData;
    }
}
