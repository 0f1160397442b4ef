/*
 * Prepares a melee attack across one or more primary-hand weapon views. The constructor takes a
 * snapshot of the views and publishes the first as the dynamic weapon view. Each OnEnter moves
 * round-robin to the next view, starts a perfect timer over its charge range, shows it, plays its
 * prepare motion (or a thrust-close animation for rotating weapons) and raises sorting layers.
 * Tick grows the current view's charge, updates perfect availability, turns twin weapons toward
 * the aim and drives animation, while FixedTick allows optional movement. OnExit restores audio,
 * applies the perfect multiplier, lowers the layers again and returns the weapon unless the
 * previous state was an attack.
 */
using System;
using System.Linq;
using Managers;
using Models;
using UnityEngine;

public class PrepareStatePlayer : State
{
    private Animator animator;
    private readonly AudioSource audioSource;
    private readonly FmodAudioData audioData;

    private PlayerStateBehaviour playerContext;      
    
    private readonly Func<float> maxChargeDamageMultiplier;
    private readonly Func<float> perfectTimingDuration;
    private readonly Func<float> perfectMultiplier;   
    private Rigidbody2D rb;
    private readonly string idleAnimationId;
    private readonly string movementAnimationId;
    private readonly Func<float> speed;
    private readonly PerfectTimer perfectTimer;
    private bool rotateWeapon;
    private bool isTwin;
    private WeaponView[] weaponViews;

    public WeaponView CurrentWeaponView;

    private int index;

    public override string Id { get; }

    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
    private BowView bowView => playerContext.BowView;
    /// <summary>
    /// True only for damaging equipment whose charge has reached the first-skill minimum charge
    /// stat.
    /// </summary>
    public bool HasCharged => playerContext.WeaponView != null 
     && playerContext.WeaponView.Equipment is DamagingEquipment
     && playerContext.WeaponView.AttackCharge.Value >= playerContext.StatsManagerPlayer.FirstSkillMinCharge.Value;

    private Vector2 direction => playerContext.TargetManager.Direction.Value;
    private bool isAttacking => playerContext.PlayerInputManager.Attack.Value;
    /// <summary>
    /// Chooses between PrepareFirstTime and Prepare in OnEnter. Coming from ReturnStatePlayer
    /// counts as a repeat preparation.
    /// </summary>
    private bool isFirstPreparing => playerContext.StateMachine.previousState.Value is not ReturnStatePlayer;
    /// <summary>
    /// Checked in OnExit. After an AttackStatePlayer the weapon is not returned from its prepare
    /// pose.
    /// </summary>
    private bool isResetOnExit => playerContext.StateMachine.previousState.Value is not AttackStatePlayer;
    private bool hasPerfect => playerContext.HasPerfectAttack;

    /// <summary>
    /// Unlike the availability flag set in Tick, this also requires the attack input to be
    /// released.
    /// </summary>
    public bool IsPerfect => playerContext.WeaponView != null 
                              && perfectTimer.IsPerfect 
                              && !isAttacking 
                              && CurrentWeaponView.HasPerfect
                              && hasPerfect;

    public PrepareStatePlayer(PlayerStateBehaviour context, FmodAudioData audioData, Func<float> maxChargeDamageMultiplier, 
        Func<float> perfectTimingDuration, Func<float> perfectMultiplier, string id, 
        Func<float> speed = null, string movementAnimationId = null, string idleAnimationId = null, bool rotateWeapon = false,
        bool isTwin = false) 
        : base(id, context)
    {
        playerContext = context;        
        animator = context.Animator;
        audioSource = context.AudioContainer.commonAudioSource;
        rb = context.Rigidbody;
        this.speed = speed;
        this.audioData = audioData;
        this.maxChargeDamageMultiplier = maxChargeDamageMultiplier;
        this.perfectTimingDuration = perfectTimingDuration;
        this.perfectMultiplier = perfectMultiplier;    
        this.idleAnimationId = idleAnimationId ?? id;
        this.movementAnimationId = movementAnimationId;
        this.rotateWeapon = rotateWeapon;
        this.isTwin = isTwin;
        Id = id;
        perfectTimer = new PerfectTimer();

        // Entries that are not WeaponView become null through the as-cast, and an empty list makes
        // the next line throw.
        weaponViews = context.Inventory.PrimaryHandView.EquipmentViews
            .Select(x => x as WeaponView).ToArray();
        // The index starts at 0 to match this view, so the first OnEnter already moves on when
        // there are several views.
        CurrentWeaponView = weaponViews[0];
        context.Inventory.DynamicWeaponView.SetValueAndForceNotify(weaponViews[0]);
    }

    public override void Tick()
    {       
        CurrentWeaponView.AttackCharge.ChangeAt(Time.deltaTime);
        // Recomputed every tick so the weapon can show when a perfect release is possible; OnExit
        // overwrites it with the final result.
        CurrentWeaponView.IsPerfectAvailable.Value = perfectTimer.IsPerfect 
                                                      && CurrentWeaponView.HasPerfect 
                                                      && hasPerfect;
        if (isTwin)
        {
            var normalized = direction.normalized;
            // Atan2 measures from the +x axis, and subtracting 90 aligns the weapons' local up
            // axis with the aim. Aim (0,1) gives 0 degrees and aim (1,0) gives -90.
            var angle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg;
            weaponViews.ForEach(x => x.transform.parent.localRotation = 
                Quaternion.AngleAxis(angle - 90f, Vector3.forward));
        }
        
        animator.SetFloat("moveX", direction.x);
        animator.SetFloat("moveY", direction.y);
        animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));

        var animationId = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
        animator.Play(Animator.StringToHash(animationId));
    }

    public override void FixedTick()
    {
        // Without a speed delegate the body is not pushed during preparation.
        if (speed == null)
        {
            return;
        }
        var move = movement;
        rb.AddForce(move * speed());
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6);
    }

    public override void OnEnter()
    {
        var direction = this.direction;
        // A pitch varied by up to 5 percent and a lowered volume last until OnExit sets both back
        // to 1.
        audioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        audioSource.volume = 0.3f;
        CurrentWeaponView = GetNextView();
        if (weaponViews.Length > 1)
        {
            // With a single view, the constructor has already published it.
            playerContext.Inventory.DynamicWeaponView.SetValueAndForceNotify(CurrentWeaponView);
        }

        if (audioData != null)
        {
            playerContext.AudioManagerFmod.Play(audioData);
        }

        var shield = playerContext.Inventory.SecondaryWeaponView.Value;
        if (shield != null)
        {
            if (shield is ShieldView shieldView)
            {
                shieldView.Show();
            }
        }
        
        if (bowView != null)
        {
            bowView.Hide();
        }

        if (isTwin)
        {
            weaponViews.ForEach(x=> x.Show());
        }

        // The perfect timer restarts on each entry, spanning 0 to the view's maximum charge with
        // the window length from the delegate.
        perfectTimer.Start(0, CurrentWeaponView.AttackCharge.MaxValue.Value, perfectTimingDuration());
        
        if (!rotateWeapon)
        {
            CurrentWeaponView.Show();
            if (isFirstPreparing)
            {
                CurrentWeaponView.PrepareFirstTime(direction);
            }
            else
            {
                CurrentWeaponView.Prepare(direction);
            }

            animator.Play(Animator.StringToHash(idleAnimationId));
            animator.SetFloat("attackDirection", (int) CurrentWeaponView.AttackDirection);
        }
        else
        {
            if (playerContext is Rogue) 
            {
                // Rogues take the attack direction from the view: Outside when it needs to create
                // a perk, Inside otherwise.
                var atkDir = CurrentWeaponView.NeedCreatePerk ? AttackDirection.Outside : AttackDirection.Inside;
                animator.SetFloat("attackDirection", (int) atkDir);
            }            
            CurrentWeaponView.Animation.PlayPrepareThrustClose(Id);
        }

        // OnExit subtracts the same amount, so entries and exits must pair to keep the layers
        // balanced.
        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x => x.AddLayer(playerContext.AdditionalLayerForPrimaryWeapon, direction));
    }

    public override void OnExit()
    {
        audioSource.pitch = 1;
        audioSource.volume = 1;
        // Runs before the return below, while the previous-state checks still hold.
        ApplyPerfectModifier();
        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x => x.AddLayer(-playerContext.AdditionalLayerForPrimaryWeapon, direction));
        if (isResetOnExit && CurrentWeaponView != null)
        {
            CurrentWeaponView.ReturnFromPrepare(direction);
        }
    }

    private void ApplyPerfectModifier()
    {
        var isPerfect = IsPerfect;
        if (CurrentWeaponView != null)
        {
            CurrentWeaponView.IsPerfectAvailable.Value = isPerfect;
            if (IsPerfect)
            {
                // Written only on a perfect release. For example, multipliers of 2 and 1.5 give a
                // charge modifier of 3; otherwise the modifier is left unchanged.
                CurrentWeaponView.ChargeModifier.Value = maxChargeDamageMultiplier() * perfectMultiplier();
            }
        }
    }

    private WeaponView GetNextView()
    {
        // Wraps round-robin. With 3 views, successive entries pick 1, 2, 0, 1, and with one view
        // it always picks 0.
        if (index < weaponViews.Length - 1)
        {
            index++;
        }
        else
        {
            index = 0;
        }

        return weaponViews[index];
    }
}
