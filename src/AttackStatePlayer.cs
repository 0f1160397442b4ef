/*
 * Runs one player melee attack as a timed state. Entering spends stamina, captures the aim
 * direction, pushes the body with an impulse scaled by weapon charge, places and turns the hit
 * point, sets animator parameters, and starts the animation and sound. The state counts as
 * performing until the stats' attack duration plus an extra delay has passed since entry. Exiting
 * hides the hit point, undoes the sprite-layer shift made on entry and, if that time has not yet
 * run out, signals an interruption. Body directional transforms are switched off on entry and
 * switched back on at exit only for weapon-rotating attacks.
 */
using System;
using FMODUnity;
using Managers;
using Managers.Target;
using Models;
using UniRx;
using UnityEngine;

public class AttackStatePlayer : State
{
    public override string Id { get; }
    /// <summary>
    /// Compares against the time stamped in OnEnter, and duration is re-read from the stats on
    /// every check, so a stat change during the swing moves the end time.
    /// </summary>
    public override bool IsPerforming => Time.time <= startTime + duration;
    public Func<float> StaminaCost { get; private set; }
    public IObservable<Unit> OnInterrupted => onInterrupted;
    public IObservable<Unit> OnEnterState => onEnter;
    public IObservable<Unit> OnExitState => onExit;
    /// <summary>
    /// Captured once at entry; the layer changes at entry and at exit both use this value, so they
    /// cancel even if the live aim moves mid-attack.
    /// </summary>
    public Vector2 Direction { get; private set; }

    /// <summary>
    /// Resolved through the delegate on every access, so it always reflects whatever weapon the
    /// player holds at that moment.
    /// </summary>
    public WeaponView CurrentWeaponView => currentWeaponView.Invoke();
    private Vector2 direction => player.TargetManager.Direction.Value;
    
    private PlayerStateBehaviour player;
    private Animator animator;
    private Rigidbody2D rb;
    private readonly Transform attackPoint;
    private readonly AudioSource audioSource;
    private EffectManager effectManager;
    private readonly Subject<Unit> onInterrupted = new Subject<Unit>();
    private readonly Subject<Unit> onEnter = new Subject<Unit>();
    private readonly Subject<Unit> onExit = new Subject<Unit>();
    private DirectionalTransform[] bodyDirectionalTransforms;
    private Models.FmodAudioData fmodAudioData;
    private readonly StatsManagerPlayer statsManager;
    private readonly string animatorId;
    private float duration => player.StatsManagerPlayer.AttackStats.AttackDuration.Value + additionalDuration;
    private float additionalDuration;
    private AttackDirection attackDirection;
    private readonly float attackPointOffset;
    private float startTime;
    private bool rotateWeapon;
    private Func<WeaponView> currentWeaponView;
    private float attackForceMultiplier;

    public AttackStatePlayer(PlayerStateBehaviour player, DirectionalTransform[] bodyDirectionalTransforms, 
        Func<float> staminaCost, Func<WeaponView> currentWeaponView, FmodAudioData fmodAudioData, string id, string animatorId = null, 
        bool rotateWeapon = false, float additionalDuration = 0, float attackPointOffset = 6,
        AttackDirection attackDirection = AttackDirection.Forward, float attackForceMultiplier = 1) : base(id, player)
    {
        this.player = player;
        animator = player.Animator;
        rb = player.Rigidbody;
        attackPoint = player.AttackPoint;
        statsManager = player.StatsManagerPlayer;
        audioSource = player.AudioContainer.commonAudioSource;
        StaminaCost = staminaCost;
        this.attackPointOffset = attackPointOffset;
        this.bodyDirectionalTransforms = bodyDirectionalTransforms;
        this.fmodAudioData = fmodAudioData;
        // Falls back to the state id when no separate animation state name is given.
        this.animatorId = animatorId ?? id;
        this.rotateWeapon = rotateWeapon;
        this.additionalDuration = additionalDuration;
        this.currentWeaponView = currentWeaponView;
        this.attackDirection = attackDirection;
        this.attackForceMultiplier = attackForceMultiplier;
        Id = id;
    }

    public override void OnEnter()
    {
        onEnter.OnNext(Unit.Default);
        startTime = Time.time;
        // Stamina is taken at entry, using the cost delegate's value at that instant.
        statsManager.Stamina.ChangeAt(-StaminaCost(), false);
        Direction = direction;
        var parent = CurrentWeaponView.transform.parent;
        var normalizedDirection = Direction.normalized;
        // Angle in degrees from the positive x axis; for example aim (0,1) gives 90 and aim (-1,0)
        // gives 180.
        var attackAngle = Mathf.Atan2(normalizedDirection.y, normalizedDirection.x) * Mathf.Rad2Deg;

        if (CurrentWeaponView != null)
        {
            var weapon = CurrentWeaponView.Weapon;
            // InverseLerp maps held time into 0..1 and clamps it; for example min 0.2 s, max 1.2 s
            // and a 0.7 s hold give 0.5, so the force lands halfway between the weapon's min and
            // max charge force.
            var charge = Mathf.InverseLerp(weapon.MinChargeSeconds, weapon.MaxChargeSeconds,
                CurrentWeaponView.AttackCharge.Value);
            var force = Mathf.Lerp(weapon.MinChargeAttackForce, weapon.MaxChargeAttackForce, charge);

            // The direction is normalised, so only the charge force and the multiplier set the
            // impulse size.
            rb.AddForce(Direction.normalized * force * attackForceMultiplier, ForceMode2D.Impulse);
            CurrentWeaponView.Attack(Direction, attackDirection);
        }

        if (attackPoint != null)
        {
            attackPoint.gameObject.SetActive(true);
            attackPoint.localPosition = GetAttackPointPosition(Direction);
            var axis = Vector3.forward;
            // Turns the hit point about the z axis so it faces the aim angle computed above.
            attackPoint.localRotation = Quaternion.AngleAxis(attackAngle, axis);
        }

        if (rotateWeapon)
        {
            if (player is Rogue)
            {
                // For a Rogue the animator gets Back when the weapon view needs a perk and Forward
                // otherwise, passed as the enum's number.
                AttackDirection direction = CurrentWeaponView.NeedCreatePerk ? AttackDirection.Back: AttackDirection.Forward;
                animator.SetFloat("attackDirection", (int)direction);
            }
            
            var axis = Vector3.forward;
            // Subtracts 90 degrees, so aiming straight up (90) leaves the parent unrotated and
            // aiming right (0) turns it to -90.
            parent.localRotation = Quaternion.AngleAxis(attackAngle - 90, axis);
        }
        else
        {
            // Non-rotating attacks take the direction parameter from the weapon view and also get
            // a rounded vertical aim.
            animator.SetFloat("attackDirection", (int)CurrentWeaponView.AttackDirection);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(Direction.y));
        }

        animator.Play(Animator.StringToHash(animatorId));
        player.AudioManagerFmod.Play(fmodAudioData);
        
        // Adds the primary-weapon layer offset on every sorting; OnExit subtracts the same amount
        // with the same Direction, so the two calls must stay paired.
        player.PrimaryDirectionalSpriteSortings.ForEach(x => 
            x.AddLayer(player.AdditionalLayerForPrimaryWeapon, Direction));
        DisablePlayerRotation();
    }

    public override void OnExit()
    {
        onExit.OnNext(Unit.Default);

        if (rotateWeapon)
        {
            EnablePlayerRotation();

            if (currentWeaponView != null)
                currentWeaponView().IsPerfectAvailable.Value = false;
        }
        
        attackPoint.gameObject.SetActive(false);

        player.PrimaryDirectionalSpriteSortings.ForEach(x => 
            x.AddLayer(-player.AdditionalLayerForPrimaryWeapon, Direction));

        // Still inside the duration at exit means another state cut the attack short, so the
        // interruption is raised after the exit notice.
        if (IsPerforming)
            onInterrupted?.OnNext(Unit.Default);
    }

    /// <summary>
    /// The new sound is used from the next entry on.
    /// </summary>
    public void ChangeSound(Models.FmodAudioData data)
    {
        fmodAudioData = data;
    }

    /// <summary>
    /// Shrinks the unit direction by attackPointOffset, then stretches it. For upward aim, x is
    /// doubled and widened by the vertical part and y is multiplied by 2.5. Otherwise only x is
    /// doubled. With the default offset 6, aim (0,1) becomes (0, 0.1667) and returns (0, 0.4167);
    /// aim (1,0) returns (0.3333, 0).
    /// </summary>
    private Vector2 GetAttackPointPosition(Vector2 direction)
    {
        var normalizedDirection = direction.normalized / attackPointOffset;
        var x = normalizedDirection.y > 0 ? 
            normalizedDirection.x * 2 * (1 + normalizedDirection.y * 5) : 
            normalizedDirection.x * 2;
        var y = normalizedDirection.y > 0 ? normalizedDirection.y * 2.5f : normalizedDirection.y;
        
        normalizedDirection = new Vector2(x, y);
        return normalizedDirection;
    }

    private void DisablePlayerRotation()
    {
        foreach (var transform in bodyDirectionalTransforms)
            transform.enabled = false;
    }
    
    private void EnablePlayerRotation()
    {
        foreach (var transform in bodyDirectionalTransforms)
        {
            transform.enabled = true;
            // Each transform is refreshed right after re-enabling, so the facing catches up with
            // the aim at once.
            transform.UpdateTransform();
        }
    }
}
