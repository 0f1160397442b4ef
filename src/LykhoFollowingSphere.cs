/*
 * Runs a pooled sphere enemy through a timed life cycle each time it is spawned. Injection stores
 * the player manager and the pool, and draws a random speed bonus once. OnSpawned moves the sphere
 * to the given point, rebuilds its states, targets the player and starts one reactive chain. The
 * chain appears the sphere, has it follow until its lifetime ends or its attack point touches
 * something damageable, shakes it in idle, explodes through the damager, and finally returns it to
 * the pool. OnDespawned cancels that chain and stops the flying sound.
 */
using System;
using System.Collections.Generic;
using Communicate;
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Models;
using Zenject;
using Managers;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;
using UniRx.Triggers;
using Random = UnityEngine.Random;

public class LykhoFollowingSphere : EnemyStateBehaviour, IPoolable<Vector3>
{
    [SerializeField] private float standartLifeTime = 7f;
    
    [SerializeField] private float standartShakeTime = 3f;
    [SerializeField] private float shakePower = 3f;
    
    
    /// <summary>
    /// Every timer in OnSpawned is divided by this, so a value of 2 halves each phase; a 7 second
    /// lifetime becomes 3.5.
    /// </summary>
    [field: SerializeField, Header("Модификатор скорости")] private float SpeedModifier { get; set; } = 1f;
    
    [SerializeField, Header("Настройки VFX")] private GameObject appearingVFX;
    [SerializeField] private GameObject flyingVFX;
    [SerializeField] private GameObject explodeVFX;
    [SerializeField] private OverlapDamager damager;
    
    [SerializeField, Header("Настройки StateBehavior")] private float randomSpeed = 3f;
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private float accelerationFollowState = 8f;
    [SerializeField] private float accelerationRetreatState = 8f;
    [SerializeField] private float stopDistancePrepareState = 3.5f;
    [SerializeField] private float durationPrepareState = 0.3f;
    [SerializeField] private float durationAttackHoldState = 1f;
    [SerializeField] private float forceAttackState = 10f;
    [SerializeField] private float durationAttackState = 0.32f;
    [SerializeField] private float audioStepEscapeState = 0.5f;
    [SerializeField] private float durationDamageState = 0.3f;
    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private int speedOffsetAfterDamageState = 2;
    [SerializeField] private float durationAfterDamageState = 0.3f;
    
    [SerializeField, Header("Настройки по умолчанию")] private float standartAppearingAnimationTime;
    [SerializeField] private int stopDistanceComingState;
    [SerializeField] private float audioStepIdleState;

    
    /// <summary>
    /// Seconds between the explosion and the return to the pool, before division by SpeedModifier.
    /// </summary>
    private const float timeForDespawn = 2.0f;
    private Animator appearingAnimator;
    private string attackHoldStateId = "AttackHold";
    private string attackHoldAnimationId = "Hold";
    private bool isDamaged;
    private PlayersManager playersManager;
    protected override List<string> uniqueKeys { get; } = new (){"Retreat", "AttackHold"};
    
    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AdditionalStateAI AttackHoldState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    protected override bool canWaterInteraction => false;
    public RetreatStateAI RetreatState { get; private set; }

    /// <summary>
    /// The pool this sphere returns itself to at the end of its chain.
    /// </summary>
    private Pool selfPool;

    private float randomSpeedModifier;
    private EventInstance flySound;
    /// <summary>
    /// Holds the OnSpawned chain. It is cleared rather than disposed on despawn, so the next spawn
    /// can add to it again.
    /// </summary>
    private CompositeDisposable disposable = new ();

    [Inject]
    private void Init(
        PlayersManager playersManager, 
        Pool pool)
    {
        this.playersManager = playersManager;
        this.selfPool = pool;
        
        // Drawn once at injection and kept across pool reuse; with Speed 4 and randomSpeed 3 it
        // falls between 4 and 7.
        randomSpeedModifier = Random.Range(StatsManager.Speed.Value, StatsManager.Speed.Value + randomSpeed);
        
        appearingAnimator = appearingVFX.GetComponent<Animator>();
    }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Likho/Damage";
    }

    /// <summary>
    /// Called on every spawn, so the states are rebuilt each time the sphere is reused.
    /// </summary>
    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this, null, stopDistance: () => stopDistanceComingState, duration: durationComingState);
        
        IdleState = new IdleStateAI(this, null, audioStep: () => audioStepIdleState); 
        
        // Follow speed adds the scaled random bonus to base speed, for example 4 + 5 × 1 = 9.
        FollowState = new FollowStateAI(
            this,
            stepAudioDataShot: null,
            audioStep: () => audioStepFollowState,
            acceleration: () => accelerationFollowState,
            speed: () => StatsManager.Speed.Value + randomSpeedModifier * SpeedModifier);
        
        // Heads for a spawn point picked at random each time the target lambda is read.
        EscapeState = new FollowStateAI(
            this,
            null,
            () => audioStepEscapeState,
            () => accelerationRetreatState,
            "Retreat",
            () => spawnPoints[Random.Range(0, spawnPoints.Length)],
            null,
            null,
            null,
            "Walking");
        
        PrepareState = new PrepareStateAI(
            this, 
            null,
            stopDistance: () => stopDistancePrepareState, 
            duration: durationPrepareState,
            "Prepare",
            null,
            true,
            null);
        
        AttackHoldState = new AdditionalStateAI(this, 
            audioData: null,
            duration: durationAttackHoldState,
            id: attackHoldStateId,
            animatorId: attackHoldAnimationId);
     
        AttackState = new AttackStateAI(
            this,
            null,
            null,
            direction: () => (Target.Value.transform.position - transform.position).normalized,
            force: forceAttackState,
            duration: durationAttackState,
            "Attack",
            null,
            11f,
            ForceMode2D.Impulse,
            0f,
            true,
            true,
            null);

        DamageState = new DamageState(
            this,
            hitAudioData: null,
            voiceAudioData: null,
            duration: durationDamageState);
        
        // Speed is base speed divided by speedOffsetAfterDamageState, for example 4 / 2 = 2, with
        // a fixed one-second duration.
        RetreatState = new RetreatStateAI(
            this,
            null,
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => 1f,
            "Retreat2",
            true,
            "Retreat",
            null);
            
        DeathState = new DeathStateAI(this, null);
            
        // EscapeState, not RetreatState, is the default retreat, so retreating sends the sphere
        // toward a random spawn point.
        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = EscapeState; 
        IdleStateDefault = IdleState; 
    }

    /// <summary>
    /// Empty override, so stat changes run no handling for this sphere.
    /// </summary>
    protected override void StatsManagerHandle() { }

    public void OnSpawned(Vector3 position)
    {
        // All three effects are hidden first, so a reused sphere does not keep the explosion or
        // flying effect from its last life.
        appearingVFX.SetActive(false);
        explodeVFX.SetActive(false);
        flyingVFX.SetActive(false);
        
        AudioManagerFmod.Play(new FmodAudioData("Actors/Enemies/Likho/CastSphere", transform));

        isDamaged = false;
       
        transform.position = position;
        // States are rebuilt before Target is set; the attack direction lambda reads Target only
        // when it runs.
        ConfigureStates();
        Target.Value = playersManager.Player.transform;
        appearingVFX.SetActive(true);
        // Animator speed is the appear time times SpeedModifier, for example 1 × 2 = 2, while the
        // appear phase below lasts that time divided by it.
        appearingAnimator.speed = standartAppearingAnimationTime * SpeedModifier;
        
        // Emits true whenever AttackPoint's trigger meets a collider with an IDamagable component
        // while this object is active.
        var collision = AttackPoint
            .gameObject
            .OnTriggerEnter2DAsObservable()
            .Where(_ => gameObject.activeInHierarchy)
            .Select(collider => (collider.GetComponent<IDamagable>(), collider))
            .Where(c => c.Item1 != null)
            .SelectTo(true);
        
        Observable
            .Timer(TimeSpan.FromSeconds(standartAppearingAnimationTime / SpeedModifier))
            .Do(_ =>
            {
                appearingVFX.gameObject.SetActive(false);
                flyingVFX.gameObject.SetActive(true);
                StateMachine.SetState(FollowState);
                AudioManagerFmod.Play(new FmodAudioData("Actors/Enemies/Likho/SpheresSpawn", transform));
                flySound = AudioManagerFmod.Play(new FmodAudioData("Actors/Enemies/Likho/SphereFly", transform));
            })
            .SelectManyLatest(_ => 
                Observable.Merge(
                        Observable.Timer(TimeSpan.FromSeconds(standartLifeTime / SpeedModifier))
                            .SelectTo(true), collision)
                    .First()
            ) 
            .Do(_ =>
            {
                // Shake, idle and the shake sound start together, and the next timer waits the
                // same shake duration before exploding.
                isDamaged = true;
                transform.DOShakePosition(standartShakeTime / SpeedModifier, shakePower, 10);
                StateMachine.SetState(IdleState);
                AudioManagerFmod.Play(new FmodAudioData("Actors/Enemies/Likho/SphereShake", transform));
            })
            .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(standartShakeTime / SpeedModifier)))
            .Do(_ => 
            {
                flyingVFX.gameObject.SetActive(false);
                explodeVFX.gameObject.SetActive(true);
            
                // Damage is applied once, when the explosion effect is shown.
                damager.Damage();
                AudioManagerFmod.Play(new FmodAudioData("Actors/Enemies/Likho/SphereExplosion", transform));
            })
            .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(timeForDespawn / SpeedModifier)))
            .Do(_ => selfPool.Despawn(this))
            .Subscribe()
            .AddTo(disposable);
    }

    public void OnDespawned()
    {
        // Clearing stops any pending timers, so a sphere despawned early never explodes or
        // despawns twice.
        disposable?.Clear();
        // The flying sound fades out, and then its instance is released.
        flySound.stop(STOP_MODE.ALLOWFADEOUT);
        flySound.release();
    }
    
    /// <summary>
    /// Empty as well; the target is assigned once per spawn in OnSpawned instead.
    /// </summary>
    protected override void TargetHandle() { }
    
    /// <summary>
    /// Health never changes through this check, whatever the value.
    /// </summary>
    public override bool IsChangingHealthAllowed(float value) => false;

    /// <summary>
    /// Pool keyed by spawn position, matching the Vector3 argument of OnSpawned.
    /// </summary>
    public class Pool : MyMonoPool<Vector3, LykhoFollowingSphere> {}
}
