/*
 * Runs the shield ultimate. OnEnter flags the ultimate in progress; when the weapon ultimate is a
 * ShieldUltimate it also grants damage immunity and copies its duration and cost. Use hides the
 * weapon and spawns a shield magnet under the player; caught enemies are reparented under the
 * magnet. It subscribes per-frame animator facing and per-physics-step thrust along the target
 * direction, then triggers the ultimate and spends stamina. Every subscription goes into one
 * CompositeDisposable; OnExit clears it and knocks back living caught enemies. It then restores
 * aim settings, despawns the magnet and clears the in-progress flag.
 */
using System;
using System.Linq;
using Communicate;
using Effects.Concrete;
using JetBrains.Annotations;
using Managers.Target;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using Animator = UnityEngine.Animator;

public class ShieldUltimateStatePlayer : State
{
    /// <summary>
    /// Assigned only when a ShieldUltimate is equipped, otherwise it keeps its previous value,
    /// starting at 0.
    /// </summary>
    private float duration;

    private String id;
    private String attackAnimationId;
    private String idleAnimationId;
    private int staminaCost;

    private UnityEngine.Vector2 direction;
    private UnityEngine.Vector2 velocity;
    
    private UnityEngine.Animator animator;
    private Managers.StatsManagerPlayer statsManager;
    private TargetManager targetManager;

    private readonly UnityEngine.Transform playerTransform;

    private PlayerStateBehaviour player;

    private FmodAudioData audioData;

    private readonly AudioSource audioSource;
    
    private DirectionalTransform[] bodyDirectionalTransforms;
    
    private float startTime;
    /// <summary>
    /// Shared across entries; Clear in OnExit disposes the current subscriptions but leaves the
    /// container usable for the next entry.
    /// </summary>
    private CompositeDisposable disposable = new CompositeDisposable();

    private ShieldMagnet.Pool shieldMagnetPool;
    private ShieldMagnet shieldMagnet;
    private ShieldUltimate shieldUltimate;
    private EffectFactory effectFactory;
    
    public override string Id => id;
    public int StaminaCost => staminaCost;
    public override bool IsPerforming => Time.time <= startTime + duration;
    
    private WeaponView weaponView => player.WeaponView;

    public ShieldUltimateStatePlayer(PlayerStateBehaviour player, FmodAudioData audioData,
        ShieldMagnet.Pool shieldMagnetPool, EffectFactory effectFactory, DirectionalTransform[] bodyDirectionalTransforms,
        String id, String attackAnimationId, String idleAnimationId) : base(id, player)
    {
        this.player = player;
        
        animator = player.Animator;
        statsManager = player.StatsManagerPlayer;
        targetManager = player.TargetManager;
        playerTransform = player.transform;

        audioSource = player.AudioContainer.commonAudioSource;
        this.audioData = audioData;

        this.attackAnimationId = attackAnimationId;
        this.idleAnimationId = idleAnimationId;
        this.id = id;

        this.shieldMagnetPool = shieldMagnetPool;
        this.effectFactory = effectFactory;
        
        this.bodyDirectionalTransforms = bodyDirectionalTransforms;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        player.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);
        if (player.UltimateManager.WeaponUltimate is ShieldUltimate shieldUltimate)
        {
            player.DamageImmunity = true;
            duration = shieldUltimate.Duration;
            // Must be set before Use, which charges this cost.
            staminaCost = shieldUltimate.Cost;
        }
        Use();
    }

    public override void OnExit()
    {
        weaponView.Show();
        player.DamageImmunity = false;
        
        disposable.Clear();
        
        // The field is assigned only in Use and kept between entries, so this checks whether any
        // entry found a ShieldUltimate.
        if (shieldUltimate != null)
        {
            // One knockback effect instance is created and added to every surviving caught enemy.
            var knockbackEffect = effectFactory.Create(typeof(KnockbackEffect), shieldUltimate.KnockbackLevel, player);
            
            shieldMagnet.PushEnemies();
            // Null-conditional access treats an enemy with no current state as alive, so only
            // those in DeathStateAI are skipped.
            shieldMagnet.caughtEnemies.Where(x => x.CurrentState?.Value?.GetType() != typeof(DeathStateAI))                
                .ForEach(x => x.AddEffect(knockbackEffect));

            if (player.TargetManager is PlayerTargetManager playerTargetManager)
            {
                playerTargetManager.SmoothModifier = 0;
                playerTargetManager.IsNeedAimHelp = true;
            }

            
            shieldMagnetPool.Despawn(shieldMagnet);
            player.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        }
    }

    private void Use()
    {
        animator.Play(Animator.StringToHash(idleAnimationId));
        weaponView.Hide(true);
        
        if (player.UltimateManager.WeaponUltimate is ShieldUltimate shieldUltimate)
        {
            this.shieldUltimate = shieldUltimate;
            shieldMagnet = shieldMagnetPool.Spawn(player, shieldUltimate.DamageInterval, shieldUltimate.Duration,
                shieldUltimate.MagnetRadius, shieldUltimate.MagnetForse);
            shieldMagnet.transform.SetParent(playerTransform);
            // Fires for each enemy added after subscribing, parenting it to the magnet so it
            // travels with the player.
            shieldMagnet.caughtEnemies.ObserveAdd().Subscribe(x => x.Value.transform.SetParent(shieldMagnet.transform))
                .AddTo(disposable);

            Observable.EveryUpdate().Subscribe(_ =>
            {
                animator.SetFloat("moveX", targetManager.Direction.Value.x);
                animator.SetFloat("moveY", targetManager.Direction.Value.y);
                animator.SetFloat("directionY", targetManager.Direction.Value.y.ToNearestOne());
            }).AddTo(disposable);
            
            // Every physics step reapplies smoothing 0.5 and disables aim help, which OnExit sets
            // back to 0 and true.
            Observable.EveryFixedUpdate().Select(_ =>
                    player.PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.KeyboardAndMouse)
                .Subscribe(isKeyboardAndMouse =>
                {
                    if (player.TargetManager is PlayerTargetManager playerTargetManager)
                    {
                        playerTargetManager.SmoothModifier = 0.5f;
                        playerTargetManager.IsNeedAimHelp = false;
                    }
                    
                    // Force is the normalised target direction times speed times RunSpeed: speed 5
                    // and RunSpeed 2 push with 10.
                    player.Rigidbody.AddForce(player.TargetManager.Direction.Value.normalized 
                                              * player.StatsManagerPlayer.Speed.Value * shieldUltimate.RunSpeed);
                }).AddTo(disposable);

            shieldUltimate.Use();
            player.StatsManagerPlayer.Stamina.ChangeAt(-staminaCost);
        }
    }

    private void DisablePlayerRotation()
    {
        // Turns off each body directional transform so the body stops re-facing.
        foreach (DirectionalTransform bodyDirectionalTransform in bodyDirectionalTransforms)
        {
            bodyDirectionalTransform.enabled = false;
        }
    }
    
    private void EnablePlayerRotation()
    {
        // Re-enables each transform and refreshes it right away so the body snaps to the current
        // facing.
        foreach (DirectionalTransform bodyDirectionalTransform in bodyDirectionalTransforms)
        {
            bodyDirectionalTransform.enabled = true;
            bodyDirectionalTransform.UpdateTransform();
        }
    }
}
