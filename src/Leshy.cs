/*
 * Builds this enemy's state machine. It creates each AI state with its sound, timing values and
 * animation name, then adds transitions that run a cycle: arrive, idle, follow, wait near the
 * target, appear, prepare, attack, retreat, disappear and follow again. A separate damage branch
 * leads through a slowed retreat into disappearing. While the current state is one of the hidden
 * states, the enemy cannot be targeted or damaged, its health bar is hidden and it moves to the
 * Default layer. Death is entered from a delayed health subscription, not from a transition.
 */
using System;
using System.Linq;
using DG.Tweening;
using Models;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

public sealed class Leshy : EnemyStateBehaviour
{
    [SerializeField]
    private float durationComingState = 0.3f;
    [SerializeField]
    private int stopDistanceComingState;
    [SerializeField]
    private float audioStepIdleState = 0.4f;

    [SerializeField]
    private float audioStepWaitingState = 0.4f;

    [SerializeField]
    private float audioStepFollowState = 0.5f;
    [SerializeField]
    private int accelerationFollowState = 8;

    [SerializeField]
    private float durationAppearState = 0.3f;

    [SerializeField]
    private float durationDisappearState = 0.3f;

    [SerializeField]
    private float stopDistancePrepareState = 1.3f;
    [SerializeField]
    private float durationPrepareState = 0.3f;

    [SerializeField]
    private float forceAttackState = 11f;
    [SerializeField]
    private float durationAttackState = 0.3f;
    [SerializeField]
    private float attackPointOffsetAttackState = 8f;

    [SerializeField]
    private float audioStepRetreatState = 0.5f;

    [SerializeField]
    private float durationDamageState = 0.3f;

    [SerializeField]
    private float audioStepAfterDamageState = 0.5f;
    [SerializeField]
    private float speedOffsetAfterDamageState = 2f;

    [SerializeField]
    private float durationAfterDamageState = 0.25f;

    private StateBehaviour targetStateBehaviour;

    /// <summary>
    /// Damage sources that may still change health while the enemy is immune;
    /// IsChangingHealthAllowed checks the last damage's source against this list.
    /// </summary>
    private DamageSource[] AllowedSources =
    {
        DamageSource.BleedingEffect,
        DamageSource.FireEffect,
        DamageSource.CurseEffect
    };

    private const float appearDelay = 0.3f; // между приближением лешего и появлением

    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public IdleStateAI WaitingState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public AdditionalStateAI AppearState { get; private set; }
    public AdditionalStateAI DisappearState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    /// <summary>
    /// True both when no state is set yet and when the current state's Id is in immuneStateIds.
    /// </summary>
    private bool isImmunity => CurrentState.Value == null || immuneStateIds.Contains(CurrentState.Value.Id);

    private string[] immuneStateIds;

    public override bool IsChangingHealthAllowed(float value)
    {
        // An immune enemy only accepts health changes from the listed sources. In either case the
        // base check must also pass.
        return ((!isImmunity) || AllowedSources.Contains(LastDamageData.Value.StatDamageSource)) && base.IsChangingHealthAllowed(value);
    }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Leshy/Damage";
    }

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Leshy/Coming", transform),
            () => stopDistanceComingState,
            durationComingState,
            "Coming"
        );

        IdleState = new IdleStateAI(
            this,
            null,
            () => audioStepIdleState,
            "Idle"
        );

        WaitingState = new IdleStateAI(
            this,
            null,
            () => audioStepWaitingState,
            "Idle2",
            null,
            "Idle"
        );

        FollowState = new FollowStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepFollowState,
            () => accelerationFollowState,
            "Walking"
        );

        AppearState = new AdditionalStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Leshy/Coming", transform),
            durationAppearState,
            "Additional"
        );

        DisappearState = new AdditionalStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Leshy/Disappear", transform),
            durationDisappearState,
            "Additional2"
        );

        PrepareState = new PrepareStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Leshy/Prepare", transform),
            () => stopDistancePrepareState,
            durationPrepareState,
            "Prepare"
        );

        // The direction is read lazily from PrepareState.LastDirection, so the attack uses
        // whatever direction the prepare phase settled on.
        AttackState = new AttackStateAI(
            this,
            null,
            new FmodAudioData("Actors/Enemies/Leshy/Attack", transform),
            () => PrepareState.LastDirection,
            forceAttackState,
            durationAttackState,
            "Attack",
            null,
            attackPointOffsetAttackState
        );

        // The speed comes from the current Speed stat on each call. AfterDamageState passes
        // durationAfterDamageState in the third delegate's slot; here that delegate returns a new
        // random value in [1, 1.5] each time it is called.
        RetreatState = new RetreatStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value,  
            () => UnityEngine.Random.Range(1f, 1.5f),
            "Retreat2",
            true
        );

        DamageState = new DamageState(
            this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/Leshy/Damage", transform),
            durationDamageState,
            "Damage"
        );

        // Speed is the stat divided by speedOffsetAfterDamageState. With Speed 4 and the default
        // offset 2, the retreat after damage runs at 2.
        AfterDamageState = new RetreatStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => durationAfterDamageState,
            "Retreat",
            true,
            "Retreat2"
        );

        DeathState = new DeathStateAI(
            this,
            new FmodAudioData("Actors/Enemies/Leshy/Death", transform),
            "Death"
        );

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;

        // Timer shared with the WaitingState→AppearState condition below. A value of -1 means no
        // same-direction period is being timed.
        float lastIsSameDirectionTime = -1;
        // Prepare, Attack, Retreat, Damage, AfterDamage and Death are not listed. The enemy can be
        // hit only in those states, that is, after it has appeared.
        immuneStateIds = new[]
        {
            ComingState.Id,
            IdleState.Id,
            WaitingState.Id,
            FollowState.Id,
            AppearState.Id,
            DisappearState.Id
        };

        // Caches the target's StateBehaviour so the per-check direction test does not call
        // GetComponent each time. It becomes null when the target is cleared.
        Target.Subscribe(x =>
        {
            targetStateBehaviour = x == null ? null : x.GetComponent<StateBehaviour>();
        }).AddTo(disposable);
        // Runs on every non-null state change, so targetability, damageability, health bar
        // visibility and physics layer always match the immunity of the new state.
        CurrentState.Where(x => x != null).Subscribe(currentState =>
        {
            IsTargetable = !isImmunity;
            IsDamagable = !isImmunity;
            UiActorManager.SetHealthSliderVisibility(!isImmunity);

            gameObject.layer = isImmunity ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Enemy");
        }).AddTo(disposable);
        // Skip(1) ignores the value emitted on subscription. Each later value at or below zero
        // then switches to DeathState after 100 ms.
        StatsManager.Health.ObservableValue.Skip(1).Where(health => health <= 0).Delay(TimeSpan.FromMilliseconds(100)).Subscribe(_ => StateMachine.SetState(DeathState)).AddTo(disposable);

        AddTransition(
            ComingState,
            IdleState,
            () => !ComingState.IsPerforming
        );

        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null
        );

        // Returns false when the agent is off the NavMesh. The stop distance comes from
        // PrepareState, so waiting begins where a lunge can start.
        AddTransition(
            FollowState,
            WaitingState,
            () => Agent.isOnNavMesh ? FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance : false
        );

        AddTransition(
            WaitingState,
            AppearState,
            () =>
            {
                // The dot product is at least zero when the target's last movement direction does
                // not point back toward this enemy. If the target has no StateBehaviour, the zero
                // vector gives 0, which counts as the same direction.
                var isSameDirection = Vector2.Dot(MyVector.ToVector2(Target.Value.position - transform.position), targetStateBehaviour?.LastDirection.Value ?? Vector2.zero) >= 0;

                // The time is recorded only on the first check of an uninterrupted same-direction
                // period. Any opposite-direction check resets it.
                if (isSameDirection && lastIsSameDirectionTime < 0)
                {
                    lastIsSameDirectionTime = Time.time;
                }
                else if (!isSameDirection)
                {
                    lastIsSameDirectionTime = -1;
                }

                // The same direction must hold for longer than appearDelay. If it first holds at
                // time 10.0, the enemy appears on the first check after 10.3.
                return isSameDirection && Time.time > lastIsSameDirectionTime + appearDelay;
            }
        );

        AddTransition(
            AppearState,
            PrepareState,
            () => !AppearState.IsPerforming
        );

        // The 0.5 margin keeps the enemy from switching back and forth. With a stop distance of
        // 1.3, it resumes following only once the target is more than 1.8 away.
        AddTransition(
            WaitingState,
            FollowState,
            () => (Target.Value.position - transform.position).magnitude - 0.5 > PrepareState.CurrentStopDistance
        );

        AddTransition(
            PrepareState,
            AttackState,
            () => !PrepareState.IsPerforming
        );

        AddTransition(
            AttackState,
            RetreatState,
            () => !AttackState.IsPerforming
        );

        AddTransition(
            RetreatState,
            DisappearState,
            () => !RetreatState.IsPerforming
        );

        // Closes the attack cycle. After vanishing, the enemy follows the target again while
        // immune.
        AddTransition(
            DisappearState,
            FollowState,
            () => !DisappearState.IsPerforming
        );

        // Damage branch: once the hit reaction ends, the enemy backs off slowly and then
        // disappears, rejoining the main cycle.
        AddTransition(
            DamageState,
            AfterDamageState,
            () => !DamageState.IsPerforming
        );

        AddTransition(
            AfterDamageState,
            DisappearState,
            () => !AfterDamageState.IsPerforming
        );
    }
}
