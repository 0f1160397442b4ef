/*
 * Sets up an enemy that follows its target and then runs one of two prepare-and-attack pairs, a
 * normal attack or a shield charge, picked by distance. After either attack it retreats. While the
 * current state is FollowState or PrepareSkillState, or no state is set, health changes are
 * refused and each hit plays a parry sound, though the hit still reaches the base DealDamage.
 * ConfigureStates must run first, because it fills immuneStateIds, which the immunity check reads.
 * Two reactive subscriptions tied to disposable handle death once health reaches zero and step
 * sounds during the shield charge.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public sealed class PechenegShield : EnemyStateBehaviour
{
    [SerializeField] private float audioStepIdleState;

    [SerializeField] private float audioStepFollowState = 1;
    [SerializeField] private int accelerationFollowState = 8;
    
    [SerializeField] private float stopDistancePrepareState = 0.25f;
    [SerializeField] private float durationPrepareState = 0.3f;

    [SerializeField] private float stopDistancePrepareSkillState = 1f;
    [SerializeField] private float durationPrepareSkillState = 0.6f;
    
    [SerializeField] private int forceAttackState = 3;
    [SerializeField] private float durationAttackState = 0.3f;
    
    [SerializeField] private int forceAttackSkillState = 50;
    [SerializeField] private float durationAttackSkillState = 0.3f;
    [SerializeField] private float audioStepAttackSkillState = 0.3f;
    
    [SerializeField] private int attackPointOffsetAttackState = 8;
    
    [SerializeField] private float audioStepRetreatState = 0.5f;
    [SerializeField] private float durationDamageState = 0.3f;
    [SerializeField] private float durationRetreatState = 1f;

    /// <summary>
    /// Holds the ids of the states in which the enemy is immune. It stays null until
    /// ConfigureStates fills it, so isImmunity must not be read with a non-null state before then.
    /// </summary>
    private string[] immuneStateIds;
    private Models.FmodAudioData parrying;
    // При взаимодействии с укреплением измени это число
    private const float stopDistanceModifier = 1.5f;
    /// <summary>
    /// Holds the accumulated charge time at which the last shield step sound played; the step timer
    /// compares against it.
    /// </summary>
    private float lastStepTime;
    
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public PrepareStateAI PrepareSkillState { get; private set; }
    public AttackStateAI AttackSkillState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    
    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/PechenegShield/Damage";
    }

    public override void ConfigureStates()
    {
        // Kept in a field because DealDamage replays this same audio data on every parried hit.
        parrying = new Models.FmodAudioData("Actors/Enemies/PechenegShield/Shield", transform);
        IdleState = new IdleStateAI(
            this,
            null,
            () => audioStepIdleState,
            "Idle"
        );

        FollowState = new FollowStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepFollowState,
            () => accelerationFollowState,
            "Walking"
        );

        // Stop distances and step intervals are passed as lambdas and read on each call, while
        // durations and forces are passed as values. Inspector edits to fields such as
        // durationPrepareState or forceAttackState after ConfigureStates are therefore not seen by
        // states already built.
        PrepareState = new PrepareStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/Prepare", transform),
            () => stopDistancePrepareState,
            durationPrepareState,
            "Prepare"
        );

        // The attack direction is whatever PrepareState recorded as LastDirection.
        AttackState = new AttackStateAI(
            this,
            null,
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/Attack", transform),
            () => PrepareState.LastDirection,
            forceAttackState,
            durationAttackState,
            "Attack",
            attackPointOffset: attackPointOffsetAttackState
        );

        RetreatState = new RetreatStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value,
            () => durationRetreatState,
            "Retreat"
        );

        DamageState = new DamageState(
            this,
            new Models.FmodAudioData("Actors/Enemies/Hitting", transform),
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/Damage", transform),
            durationDamageState,
            "Damage"
        );
        
        DeathState = new DeathStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/Death", transform),
            "Death"
        );

        PrepareSkillState = new PrepareStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/PrepareShield", transform),
            () => stopDistancePrepareSkillState,
            durationPrepareSkillState,
            "PrepareSkill"
        );
        
        // The skill attack takes its direction from PrepareSkillState rather than PrepareState and
        // pushes with forceAttackSkillState (50) as ForceMode2D.Force.
        AttackSkillState = new AttackStateAI(
            this,
            null,
            new Models.FmodAudioData("Actors/Enemies/PechenegShield/Shield", transform),
            () => PrepareSkillState.LastDirection,
            forceAttackSkillState,
            durationAttackSkillState,
            "AttackSkill",
            forceMode: ForceMode2D.Force,
            attackPointOffset: attackPointOffsetAttackState
        );
        
        // Built after the states exist because it needs their Id values.
        immuneStateIds = new[] { FollowState.Id, PrepareSkillState.Id };

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        // This enemy has no coming state, so the coming default falls back to IdleState.
        ComingStateDefault = IdleState;

        // Skip(1) drops the first emitted health value. Any later value at or below zero switches
        // to DeathState after a 100 ms delay.
        StatsManager.Health
                    .ObservableValue
                    .Skip(1)
                    .Where(health => health <= 0)
                    .Delay(TimeSpan.FromMilliseconds(100))
                    .Subscribe(_ => StateMachine.SetState(DeathState))
                    .AddTo(disposable);

        // Time is summed only over frames spent in AttackSkillState, because Where runs before
        // Scan, and the sum is never reset between charges. With a 0.3 step, a sum of 0.31 passes
        // 0 + 0.3, so ShieldStep plays and lastStepTime becomes 0.31; the next sound waits for a
        // sum of at least 0.61.
        Observable.EveryUpdate()
                  .Where(_ => CurrentState.Value == AttackSkillState)
                  .Scan(0f, (t, _) => t += Time.deltaTime)
                  .Where(x => x >= lastStepTime + audioStepAttackSkillState)
                  .Subscribe(x =>
                   {
                       lastStepTime = x;
                       AudioManagerFmod.Play(new Models.FmodAudioData("Actors/Enemies/PechenegShield/ShieldStep", transform));
                   })
                  .AddTo(disposable);
        
        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null
        );

        AddTransition(
            FollowState,
            PrepareState,
            () =>
            {
                // The converted distance must lie between CurrentStopDistance and
                // CurrentStopDistance + stopDistanceModifier. With a stop distance of 0.25 the
                // window is 0.25 to 1.75, so a raw distance of 2.0 converts to 1.5 and passes.
                float distance = (Target.Value.position - transform.position).magnitude;
                // NOTE: magic number 0.5 - target size
                float convertedDistance = (float) (distance - 0.5);
                return convertedDistance >= PrepareState.CurrentStopDistance &&
                       convertedDistance <= PrepareState.CurrentStopDistance + stopDistanceModifier;
            }
        );
        
        AddTransition(
            FollowState,
            PrepareSkillState,
            () =>
            {
                // This is the same test with the skill stop distance. At 1 the window is 1 to 2.5,
                // which is raw 1.5 to 3.0. Raw distances from 1.5 to 2.25 satisfy both this and
                // the PrepareState check, so the transition taken there depends on how the state
                // machine evaluates them.
                float distance = (Target.Value.position - transform.position).magnitude;
                // NOTE: magic number 0.5 - target size
                float convertedDistance = (float)(distance - 0.5);
                return convertedDistance >= PrepareSkillState.CurrentStopDistance &&
                       convertedDistance <= PrepareSkillState.CurrentStopDistance + stopDistanceModifier;
            }
        );

        AddTransition(
            RetreatState,
            FollowState,
            () => !RetreatState.IsPerforming
        );

        AddTransition(
            PrepareState,
            AttackState,
            () => !PrepareState.IsPerforming
        );

        // Both attacks and DamageState end in RetreatState, and RetreatState returns to
        // FollowState once it stops performing.
        AddTransition(
            AttackState,
            RetreatState,
            () => !AttackState.IsPerforming
        );

        AddTransition(
            PrepareSkillState,
            AttackSkillState,
            () => !PrepareSkillState.IsPerforming
        );

        AddTransition(
            AttackSkillState,
            RetreatState,
            () => !AttackSkillState.IsPerforming
        );
        
        AddTransition(
            DamageState,
            RetreatState,
            () => !DamageState.IsPerforming
        );
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        // Any health change is refused while immune, before the base rule is consulted.
        return !isImmunity && base.IsChangingHealthAllowed(value);
    }

    /// <summary>
    /// A null current state also counts as immune.
    /// </summary>
    private bool isImmunity => CurrentState.Value is null || immuneStateIds.Contains(CurrentState.Value.Id);

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        if (isImmunity)
        {
            // Only immune hits reach this block. The voice source gets a random pitch between 0.95
            // and 1.05 and a volume of 1.4 before the parry sound plays.
            AudioContainer.voiceAudioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
            AudioContainer.voiceAudioSource.volume = 1.4f;
            AudioManagerFmod.Play(parrying);
        }

        // Immune hits are passed to the base as well; the override only adds the parry sound.
        return base.DealDamage(damageData);
    }
}
