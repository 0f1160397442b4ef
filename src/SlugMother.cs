/*
 * Configures a slug enemy that follows a randomly chosen spawn point instead of the player target.
 * It has coming, idle, waiting, follow, prepare, attack, damage and death states. Zenject injects
 * an enemy factory and a bubble pool into fields. Start picks the follow point after the base
 * start runs. ConfigureStates builds the states and fills the default slots, and it adds no
 * transitions or health subscription of its own.
 */
using UnityEngine;
using Zenject;

public sealed class SlugMother : EnemyStateBehaviour
{
    [SerializeField] private EnemyStateBehaviour slug;
    
    [SerializeField] private int stopDistanceComingState;
    [SerializeField] private float durationComingState = 0.7f;
    
    [SerializeField] private float audioStepIdleState;
    [SerializeField] private float audioStepWaitingState;
    
    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 5;
    
    [SerializeField] private float durationPrepareState = 0.4f;
    
    [SerializeField] private float forceAttackState = 1;
    [SerializeField] private float durationAttackState = 0.3f;
    
    [SerializeField] private float durationDamageState = 0.3f;

    public IdleStateAI IdleState { get; private set; }

    public ComingStateAI ComingState { get; private set; }

    public IdleStateAI WaitingState { get; private set; }

    public FollowStateAI FollowState { get; private set; }
    
    public PrepareStateAI PrepareState { get; private set; }

    public AttackStateAI AttackState { get; private set; }

    public DamageState DamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    
    /// <summary>
    /// The point the follow state moves toward. It is set in Start and read through a lambda, so a
    /// later assignment takes effect the next time the state reads it.
    /// </summary>
    public Transform FollowTarget;
    
    private EnemyFactory enemyFactory;
    private SlugBubble.Pool slugPool;
    
    /// <summary>
    /// Reports false to the base class for water interaction.
    /// </summary>
    protected override bool canWaterInteraction => false;

    /// <summary>
    /// Called by Zenject during injection, and it only stores the two dependencies.
    /// </summary>
    [Inject]
    private void Init(EnemyFactory enemyFactory, SlugBubble.Pool slugPool)
    {
        this.enemyFactory = enemyFactory;
        this.slugPool = slugPool;
    }

    protected override void Start()
    {
        base.Start();
        
        // The integer overload of Random.Range excludes the upper bound, so the index lies in
        // 0..Length-1; with three spawn points it is 0, 1 or 2. An empty array makes the indexing
        // throw.
        FollowTarget = spawnPoints[Random.Range(0, spawnPoints.Length)];
    }

    public override string GetVoiceSoundPath() => "Actors/Enemies/SlugMother/Damage";

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Coming",
                transform: transform),
            () => stopDistanceComingState, durationComingState, "Coming");
        
        IdleState = new IdleStateAI(this, null, 
            () => audioStepIdleState, "Idle", null, null, true);
        
        // A second idle state with its own audio step and the Idle2 label.
        WaitingState = new IdleStateAI(this, null, 
            () => audioStepWaitingState, "Idle2", null, null, true);

        FollowState = new FollowStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Sliming",
                transform: transform),
            () => audioStepFollowState, () => accelerationFollowState, 
            "Walking", () => FollowTarget);

        // The prepare stop distance is drawn anew on every call, somewhere between 1 and 1.3.
        PrepareState = new PrepareStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Prepare",
                transform: transform),
            () => Random.Range(1f, 1.3f), durationPrepareState, "Prepare");

        // The attack reuses the direction recorded during preparation, with a default force of 1.
        AttackState = new AttackStateAI(this, null,
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Attack",
                transform: transform),
            () => PrepareState.LastDirection, forceAttackState, durationAttackState, "Attack");

        DamageState = new DamageState(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Hitting", 
                transform: transform),
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Damage", 
                transform: transform),
            durationDamageState);

        DeathState = new DeathStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/SlugMother/Death", 
                transform: transform), "Death");
        
        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;
    }
}
