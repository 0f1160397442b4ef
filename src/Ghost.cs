/*
 * Defines a ghost enemy as a state machine. ConfigureStates builds its states, sets the defaults
 * the base class falls back to, and adds one transition from coming to idle. The current state
 * decides whether the ghost can be hurt. In the listed immune states only bleeding, fire and curse
 * damage passes IsChangingHealthAllowed, and a subscription hides the health bar and turns
 * targeting and damage off. Entering death disables targeting and the rigid trigger for good,
 * while Appear and Disappear toggle the main collider.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public sealed class Ghost : EnemyStateBehaviour
{
	/// <summary>
	/// PrepareDistance is also the stop distance of both follow states.
	/// </summary>
	[field: SerializeField] public float AttackDistance { get; private set; } = 2.0f;
	[field: SerializeField] public float PrepareDistance { get; private set; } = 3.0f;
	
	[SerializeField, Header("Coming")]
	private int stopDistanceComingState;
	[SerializeField] private float durationComingState = 0.54f;
	
	[SerializeField, Header("Follow")]
	private float audioStepFollowState = 0.5f;
	[SerializeField] private float accelerationFollowState = 8;
	
	[SerializeField, Header("Prepare")]
	private float stopDistancePrepareState = 3.5f;
	[SerializeField] private float durationPrepareState = 1f;
	
	[SerializeField, Header("Attack")]
	private int forceAttackState = 0;
	[SerializeField] private float durationAttackState = 0.8f;
	
	[SerializeField, Header("Appearance")]
	private float durationAppearState = 0.6f;
	[SerializeField] private float durationDisAppearState = 0.6f;
	[field: SerializeField] public float AppearWaitTimeRandomMin { get; private set; } = 1.5f;
	[field: SerializeField] public float AppearWaitTimeRandomMax { get; private set; } = 3.0f;


	[SerializeField, Header("Retreat")]
	private float audioStepRetreatState = 0.5f;
	[SerializeField] private float multiplyerSpeedRetreatState = 0.5f;
	[SerializeField] private float durationRetreatStateMin = 0.5f;
	[SerializeField] private float durationRetreatStateMax = 1.5f;
	
	/// <summary>
	/// Turned off on the first entry into DeathState.
	/// </summary>
	[SerializeField] public Collider2D GhostRigidTrigger;
	[SerializeField] private Transform aroundTargetTransform;
	public Transform AroundTargetTransform => aroundTargetTransform;

	private PechenegArrow.Pool arrowPool;
	
	private string[] immuneStateIds;
	/// <summary>
	/// Damage sources that still pass IsChangingHealthAllowed while the ghost is in an immune
	/// state.
	/// </summary>
	private DamageSource[] AllowedSources = {DamageSource.BleedingEffect, DamageSource.FireEffect, DamageSource.CurseEffect};
	
	private DamageSource[] allowedSources = {DamageSource.BleedingEffect, DamageSource.FireEffect, DamageSource.CurseEffect};
	
	private const string AroundStateId = "AroundState";
	private const string AppearStateId = "AppearState";
	private const string DisAppearStateId = "DisAppearState";
	/// <summary>
	/// True when no state is set or the current state's Id is in immuneStateIds. For example,
	/// FollowState (built with id Walking) is immune and AttackState is not. immuneStateIds is
	/// filled only by ConfigureStates, so it must run before a non-null state is checked.
	/// </summary>
	private bool isImmunity => CurrentState.Value == null || immuneStateIds.Contains(CurrentState.Value.Id);
	/// <summary>
	/// Health may change when the ghost is vulnerable, or when the last damage came from an allowed
	/// source, and only if the base check also agrees. LastDamageData is read only in the immune
	/// case.
	/// </summary>
	public override bool IsChangingHealthAllowed(float value) => (!isImmunity || AllowedSources.Contains(LastDamageData.Value.StatDamageSource)) && base.IsChangingHealthAllowed(value);

	[Inject]
	private void Init(PechenegArrow.Pool arrowPool) 
	{
		this.arrowPool = arrowPool;
	}

	/// <summary>
	/// Ids used by this enemy, returned as a new list on each read.
	/// </summary>
	protected override List<string> uniqueKeys => new () { AroundStateId, AppearStateId, DisAppearStateId, "Retreat" };
	public ComingStateAI ComingState { get; private set; }
	public IdleStateAI IdleState { get; private set; }
	public FollowStraightStateAI AroundState { get; private set; }
	public FollowStraightStateAI FollowState { get; private set; }
	public PrepareStateAI PrepareState { get; private set; }
	public AttackStateAI AttackState { get; private set; }
	public RetreatStateAI RetreatState { get; private set; }
	public DamageState DamageState { get; private set; }
	public DeathStateAI DeathState { get; private set; }
	public AdditionalStateAI AppearState { get; private set; }
	public AdditionalStateAI DisAppearState { get; private set; }
	protected override bool canWaterInteraction => false;

	public override string GetVoiceSoundPath()
	{
        return "Actors/Enemies/Ghost/Damage";
	}
	
	public override void ConfigureStates()
	{
		// The stop distance is read through a lambda on each use, while the duration is passed as
		// a value here.
		ComingState = new ComingStateAI(this, new FmodAudioData("Actors/Enemies/Likho/Coming", transform), stopDistance: () => stopDistanceComingState, duration: durationComingState);
	    
        IdleState = new IdleStateAI(this, null, audioStep: () => 0f);
	    
        FollowState = new FollowStraightStateAI(this,
            new FmodAudioData("Actors/Enemies/Ghost/Fly", transform),
            audioStep: () => audioStepFollowState,
            acceleration: () => accelerationFollowState,
            stopDistance: () => PrepareDistance,
            id: "Walking");
        
        // Same movement settings as FollowState, but aimed at aroundTargetTransform with its own
        // id and animator id.
        AroundState = new FollowStraightStateAI(this,
	        new FmodAudioData("Actors/Enemies/Ghost/Fly", transform),
	        audioStep: () => audioStepFollowState,
	        acceleration: () => accelerationFollowState,
	        stopDistance: () => PrepareDistance,
	        id: AroundStateId,
	        target: () => aroundTargetTransform,
	        animatorId: "Additional");

        PrepareState = new PrepareStateAI(
            this, 
            new FmodAudioData("Actors/Enemies/Ghost/Prepare", transform),
            stopDistance: () => stopDistancePrepareState, 
            duration: durationPrepareState,
            "Prepare",
            null,
            false,
            null);

        // Direction is recomputed on each call as the unit vector from the ghost to Target, so
        // Target.Value must be set whenever the state asks for it.
        AttackState = new AttackStateAI(
            this,
            null,
            voiceAudioData: new FmodAudioData("Actors/Enemies/Ghost/Attack", transform),
            direction: () => (Target.Value.transform.position - transform.position).normalized,
            force: forceAttackState,
            duration: durationAttackState,
            "Attack",
            null,
            11f,
            ForceMode2D.Impulse,
            0f,
            false,
            false,
            null);
        
        // Each read of duration draws a new random length between the min and max fields, for
        // example 0.5 to 1.5 seconds.
        RetreatState = new RetreatStateAI(this,
            audioStep: () => audioStepRetreatState,
            speed: () => StatsManager.Speed.Value * multiplyerSpeedRetreatState,
            duration: () => UnityEngine.Random.Range(durationRetreatStateMin, durationRetreatStateMax),
            id: "Retreat",
            audioData: new FmodAudioData("Actors/Enemies/Ghost/Fly", transform));
        
        DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform), new FmodAudioData("Actors/Enemies/Ghost/Damage", transform), 0.3f);
        
        DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/Ghost/Death", transform));
        
        AppearState = new AdditionalStateAI(this, new FmodAudioData("Actors/Enemies/Leshy/Disappear", transform),
            duration: durationAppearState,
            id: AppearStateId,
            animatorId: "Additional2");
        
        DisAppearState = new AdditionalStateAI(this, new FmodAudioData("Actors/Enemies/Leshy/Disappear", transform),
            duration: durationDisAppearState,
            id: DisAppearStateId,
            animatorId: "Additional3");
        
        // AroundState, AppearState and DisAppearState are not among these defaults.
        ComingStateDefault = ComingState;
        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;

        // Built after all states exist because it reads their Ids. Prepare, attack, retreat,
        // damage and death are left out, so the ghost is vulnerable in them.
        immuneStateIds = new[]
        {
	        ComingState.Id,
	        IdleState.Id, 
	        FollowState.Id, 
	        AppearState.Id, 
	        DisAppearState.Id,
	        AroundState.Id,
        };
        
        // On each state change, targeting, damageability and the health slider follow the immunity
        // of the new state.
        CurrentState
	        .Where(x => x != null)
	        .Subscribe(currentState =>
	        {
		        IsTargetable = !isImmunity;
		        IsDamagable = !isImmunity;
		        
		        UiActorManager.SetHealthSliderVisibility(!isImmunity);
	        }).AddTo(disposable);

        // First() makes this run once, on the first entry into DeathState.
        CurrentState
	        .Where(x => x == DeathState)
	        .First()
	        .Subscribe(_ =>
            {
                IsTargetable = false;
                GhostRigidTrigger.enabled = false;
            }).AddTo(disposable);

		// Once the coming state stops performing, the ghost drops to idle.
		AddTransition(ComingState, IdleState, () => !ComingState.IsPerforming);
    }
    
	/// <summary>
	/// Enables the main collider, and Disappear below turns it off again.
	/// </summary>
	public void Appear()
	{
		Collider.enabled = true;
	}

	public void Disappear()
	{
		Collider.enabled = false;
	}
}
