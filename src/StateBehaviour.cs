/*
 * Base for actors driven by a StateMachine, which is ticked every frame and every physics step
 * while the actor is enabled. DealDamage pushes damage through StatsManager, picks a damage
 * reaction, and raises the pre-damage, after-damage and death subjects. A trigger on the attack
 * point turns contacts with damagable colliders into melee hits, each target at most once until
 * the attack point is disabled. Starting two seconds after Start, a grounded counter that drops to
 * zero starts the subclass's WaterHandling coroutine. Drown supplies a shared drowning sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Communicate;
using Custom.Validators;
using Effects.Base;
using Effects.Concrete;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using States;

public abstract class StateBehaviour : MonoBehaviour, IStatsValidator, ICommunicate
{
    public ReadOnlyReactiveProperty<State> CurrentState;
    public ReadOnlyReactiveProperty<Vector2> LastDirection;

    public State StateDefault;
    public DamageState DamageStateDefault;
    public State IdleStateDefault;
    public State ComingStateDefault;

    /// <summary>
    /// Grounded counter read by the water check in Start. A change to a value of zero or below,
    /// outside dash and jump states, counts as having left the ground.
    /// </summary>
    public readonly ReactiveProperty<int> isGroundedIndex = new(0);

    public Dictionary<string, State> States { get; } = new();

    protected virtual List<string> uniqueKeys { get; } = new();
    private List<string> defaultKeys { get; } = new()
    {
        "Coming", "Idle", "Walking", "Prepare", "Attack", "Damage", "Death"
    };

    /// <summary>
    /// Builds a new list on each access, with the seven default keys first and then the subclass's
    /// unique keys.
    /// </summary>
    public List<string> Keys => defaultKeys.Concat(uniqueKeys).ToList();

    public Subject<DamageResponseData> AfterDamage { get; } = new();

    public Subject<DamageResponseData> OnHit = new();
    public Subject<DamageResponseData> OnKill = new();

    public ReactiveProperty<DamageData> LastDamageData { get; protected set; } = new();
    public Subject<DamageData> OnPreDamage { get; } = new();

    public Subject<DamageData> OnPreHit = new();
    public Subject<DamageData> OnDied = new();

    public Subject<DamageData> OnPreMeleeAttack = new();
    public Subject<DamageResponseData> OnMeleeAttack = new();

    public Subject<DamageData> OnPreArrowHit = new();
    public Subject<DamageResponseData> OnArrowHit = new();

    public Subject<DamageResponseData> OnSpecialHit = new();

    public Subject<Tuple<DamageData, bool>> OnBlocked = new();

    protected bool isStateMachineEnabled = true;

    /// <summary>
    /// Targets already hit during the current attack-point activation, used so that multiple
    /// trigger entries from one target deal damage only once.
    /// </summary>
    private readonly HashSet<IDamagable> ObjectsUnderAttack = new();

    protected readonly (float intensity, float time) cameraShakeParams = (3f, .2f);

    public Managers.ResourcesManager ResourcesManager { get; private set; }
    public AudioManagerFmod AudioManagerFmod { get; private set; }

    public AudioContainer AudioContainer { get; private set; }
    public Rigidbody2D Rigidbody { get; private set; }
    public SpriteRenderer SpriteRenderer { get; private set; }
    public SpriteRenderer[] SpriteRenderers { get; private set; }
    public StateManager StateManager { get; private set; }

    [field: SerializeField, Header("Костыль для Кощея")]
    public Transform AttackPoint { get; private set; }

    public BehaviorTree BehaviorTree { get; private set; }
    public Animator Animator { get; private set; }
    public Collider2D Collider { get; private set; }
    public StatsManager StatsManager { get; protected set; }
    public EffectManager EffectManager { get; private set; }
    public bool IsTargetable { get; protected set; } = true;
    public bool IsDamagable { get; protected set; } = true;
    public UIActorManager UiActorManager { get; private set; }
    public StateMachine StateMachine { get; private set; }

    public abstract void ConfigureStates();

    private IObservable<long> updateStream;
    private IObservable<long> fixedUpdateStream;

    public Type Type => GetType();
    public virtual bool IsTriggeredByTraps => true;

    protected virtual bool canWaterInteraction => true;
    protected bool canWaterHandling;

    protected GlobalEventManager globalEventManager;

    [Inject]
    public void Init(StatsManager statsManager, AudioManagerFmod audioManager, Managers.ResourcesManager resourcesManager,
        EffectManager effectManager, GlobalEventManager globalEventManager)
    {
        StatsManager = statsManager;
        AudioManagerFmod = audioManager;
        ResourcesManager = resourcesManager;
        EffectManager = effectManager;
        this.globalEventManager = globalEventManager;
    }

    protected virtual void Awake()
    {
        AudioContainer = GetComponentInChildren<AudioContainer>();
        Rigidbody = GetComponent<Rigidbody2D>();
        SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // Includes inactive children but leaves out any renderer whose sprite is named
        // "PlayerPointer", so Drown does not hide that sprite.
        SpriteRenderers = GetComponentsInChildren<SpriteRenderer>(true)
            .Where(x => x.sprite == null || x.sprite.name != "PlayerPointer")
            .ToArray();
        Animator = GetComponentInChildren<Animator>();
        Collider = GetComponent<Collider2D>();
        UiActorManager = GetComponent<UIActorManager>();
        StateManager = GetComponent<StateManager>();
        BehaviorTree = GetComponent<BehaviorTree>();

        updateStream = Observable.EveryUpdate();
        fixedUpdateStream = Observable.EveryFixedUpdate();


        // A serialized AttackPoint takes priority; otherwise a direct child named "Attack Point"
        // is used. StatsManagerHandle dereferences it, so one of the two must exist.
        if (AttackPoint == null)
            AttackPoint = transform.Find("Attack Point");

        StateMachine = new StateMachine();
        // Mirrors the state machine's current state as a read-only view, so transitions happen
        // only through StateMachine or ChangeState.
        CurrentState = StateMachine.currentState.ToReadOnlyReactiveProperty();

        // Compares positions in consecutive frames and keeps the last non-zero normalized
        // movement. For example, moving from (0,0) to (2,0) gives (1,0), and standing still keeps
        // that value. It starts at (0,0) until the first movement.
        LastDirection = Observable.EveryUpdate()
            .Select(_ => transform.position.ToVector2())
            .Pairwise((previous, current) => (current - previous).normalized)
            .Where(x => x != Vector2.zero)
            .ToReadOnlyReactiveProperty(Vector2.zero)
            .AddTo(this);
    }

    protected virtual void Start()
    {
        TickStateMachine();
        StatsManagerHandle();

        // The two-second delay keeps spawn-time grounding changes from counting.
        // DistinctUntilChanged makes the check react only to changes, so a counter that goes from
        // 1 to 0 fires once rather than every frame. The remaining filters skip the check while
        // the actor is inactive, while water handling is off, and while a death state is active.
        Observable.Timer(TimeSpan.FromSeconds(2))
            .SelectManyLatest(_ => Observable.EveryUpdate()
                .WithLatestFrom(isGroundedIndex, (_, isGrounded) => isGrounded)
                .Where(_ => CurrentState.Value != null &&
                            CurrentState.Value.GetType() != typeof(DashStatePlayer) &&
                            CurrentState.Value.GetType() != typeof(JumpStatePlayer))
                .DistinctUntilChanged())
            .Where(_ => gameObject.activeInHierarchy && canWaterHandling && StatsManager.Health.Value >= 0 &&
                        CurrentState.Value.GetType() != typeof(DeathStateAI) &&
                        CurrentState.Value.GetType() != typeof(DeathStatePlayer))
            .Where(x => x <= 0)
            .Subscribe(_ =>
            {
                MainThreadDispatcher.StartCoroutine(WaterHandling());
            }).AddTo(this);
    }

    /// <summary>
    /// Re-enabling restores ticking and resets water handling to the subclass's canWaterInteraction
    /// setting. OnDisable turns both off.
    /// </summary>
    protected virtual void OnEnable()
    {
        isStateMachineEnabled = true;
        canWaterHandling = canWaterInteraction;
    }

    protected virtual void OnDisable()
    {
        canWaterHandling = false;
        isStateMachineEnabled = false;
    }

    protected virtual void StatsManagerHandle()
    {
        // Disabling the attack point ends an attack, so the next activation can hit the same
        // targets again.
        AttackPoint.gameObject.OnDisableAsObservable()
            .Subscribe(_ => ObjectsUnderAttack.Clear()).AddTo(this);

        AttackPoint.OnTriggerEnter2DAsObservable()
            .Where(_ => gameObject.activeInHierarchy)
            .Select(collider => (collider.GetComponent<IDamagable>(), collider))
            .Where(c => c.Item1 is { IsDamagable: true } && !ObjectsUnderAttack.Contains(c.Item1))
            .Subscribe(tuple =>
            {
                ObjectsUnderAttack.Add(tuple.Item1);

                DamageData damageData = StatsManager.GetDamageData(
                    ColorStorage.Effects.White, transform.position, true, tuple.Item1, StateReactionType.Default, default);
                damageData.DamageSource = this;
                damageData.StatDamageSource = DamageSource.FirstSkill;

                // Pre-hit subjects fire before DealDamage, so subscribers can still change
                // damageData. Camera shake and OnMeleeAttack use the target's response.
                OnPreMeleeAttack?.OnNext(damageData);
                OnPreHit.OnNext(damageData);
                DamageResponseData damageResponse = tuple.Item1.DealDamage(damageData);
                ShakeCamera(damageResponse);
                OnMeleeAttack?.OnNext(damageResponse);
            }).AddTo(this);
    }

    protected abstract void ShakeCamera(DamageResponseData response);

    /// <summary>
    /// Deals the water damage, hides all sprites and stops the state machine, then removes the
    /// splash effect after one second. The sprites and the state machine are not re-enabled here.
    /// The effect is parented to this actor, so it follows the actor's movement.
    /// </summary>
    public IEnumerator Drown(DamageData waterDamageData)
    {
        DealDamage(waterDamageData);
        SpriteRenderers.ForEach(x => x.enabled = false);
        isStateMachineEnabled = false;
        ResourcesManager.Effects.TryGetValue("Water Splash", out GameObject effect);
        GameObject effectInstance = Instantiate(effect, transform.position, Quaternion.identity, gameObject.transform);
        FmodAudioData downingData = new FmodAudioData("Actors/WaterDown", this.transform);
        AudioManagerFmod.Play(downingData);
        yield return new WaitForSeconds(1);
        Destroy(effectInstance);
    }

    protected abstract IEnumerator WaterHandling();

    /// <summary>
    /// Update ticks and fixed-update ticks share the isStateMachineEnabled gate, which Drown and
    /// OnDisable switch off.
    /// </summary>
    private void TickStateMachine()
    {
        updateStream
            .Where(_ => isStateMachineEnabled)
            .Subscribe(_ => StateMachine.Tick()).AddTo(this);

        fixedUpdateStream
            .Where(_ => isStateMachineEnabled)
            .Subscribe(_ => StateMachine.FixedTick()).AddTo(this);
    }

    /// <summary>
    /// Passes the transition through to StateMachine unchanged; delay and disposable are optional
    /// and default to null.
    /// </summary>
    protected void AddTransition(State from, State to, Func<bool> condition, TimeSpan? delay = null,
        Component disposable = null)
    {
        StateMachine.AddTransition(from, to, condition, delay, disposable);
    }


    protected void AddRandomTransition(State from, State[] to, Func<bool> condition, TimeSpan? delay = null,
        Component disposable = null)
    {
        StateMachine.AddRandomTransition(from, to, condition, delay, disposable);
    }

    protected void AddAnyTransition(State[] to, Func<bool> condition, TimeSpan? delay = null, Component disposable = null)
    {
        StateMachine.AddAnyTransition(to, condition, delay, disposable);
    }

    protected virtual FmodAudioData GetDamageAudio()
    {
        return default;
    }

    /// <summary>
    /// Returns false without touching the state machine when IsChangeStateAllowed rejects the
    /// state. The base implementation accepts every state.
    /// </summary>
    public bool ChangeState(State state)
    {
        bool isAllowed = IsChangeStateAllowed(state);
        if (isAllowed)
            StateMachine.SetState(state);
        return isAllowed;
    }

    protected virtual bool IsChangeStateAllowed(State state)
    {
        return true;
    }

    public abstract string GetHitSoundPath();
    public abstract string GetVoiceSoundPath();

    /// <summary>
    /// The player is looked up in PlayerAudio under the Knight type, and any other actor in
    /// EnemyAudio under its own runtime type. A missing type or key logs a warning and returns
    /// null.
    /// </summary>
    public UnityEngine.AudioClip TryGetAudioClass(string key)
    {
        var dictionary = this is PlayerStateBehaviour ? ResourcesManager.PlayerAudio : ResourcesManager.EnemyAudio;
        var type = this is PlayerStateBehaviour ? typeof(Knight) : GetType();

        dictionary.TryGetValue(type, out var audioClasses);
        if (audioClasses != null)
        {
            audioClasses.TryGetValue(key, out var voice);
            if (voice != null) return voice;

            Debug.LogWarning($"{type} {key} not found");
            return null;
        }

        Debug.LogWarning($"{type} class not found");
        return null;
    }

    /// <summary>
    /// While a ShieldEffect is active, this returns false, so DealDamage skips any hit reaction.
    /// </summary>
    public virtual bool IsChangingHealthAllowed(float value)
    {
        return !EffectManager.Contains(typeof(ShieldEffect));
    }

    public virtual bool IsChangingMaxHealthAllowed(ModifiableValueData data)
    {
        return true;
    }

    public virtual bool IsChangingSpeedAllowed(ModifiableValueData data)
    {
        return true;
    }

    public virtual bool IsChangingDamageAllowed(ModifiableValueData data)
    {
        return true;
    }

    public virtual bool IsChangingCritDataAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsChangingDodgePercentAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsChangingDefenceAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsModifiersChangingAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsChangingAttackChargeAllowed(float data)
    {
        return true;
    }

    public bool IsChangingMaxAttackChargeAllowed(ModifiableValueData data)
    {
        return true;
    }

    /// <summary>
    /// Health is reduced before any reaction is chosen. A reaction runs only if health changes are
    /// allowed, the damage is marked as interrupting, and the response reports real damage.
    /// AfterDamage is raised for every call, even when no reaction runs.
    /// </summary>
    public virtual DamageResponseData DealDamage(DamageData damageData)
    {
        OnPreDamage.OnNext(damageData);
        LastDamageData.Value = damageData;
        DamageResponseData response = StatsManager.ReduceHealth(damageData);

        // A stunned actor is never knocked into the damage state. The hit is switched to the
        // tint-only reaction so the stun continues.
        if (CurrentState.Value is StunState)
            damageData.StateReactionType = StateReactionType.NonStopping;

        if (IsChangingHealthAllowed(response.DamageAmount) && damageData.IsInterrupt && response.IsDamaged)
        {
            switch (damageData.StateReactionType)
            {
                case StateReactionType.Default:
                    ChangeState(DamageStateDefault);
                    break;
                case StateReactionType.AltDamageState:
                    StateManager.Damage(GetDamageAudio(), DamageStateDefault.Duration, damageData.Color);
                    break;
                case StateReactionType.NonStopping:
                    DealNonStoppingDamage(DamageStateDefault.Duration);
                    break;
            }
        }

        AfterDamage.OnNext(response);

        // The death notifications fire on any call that leaves health at zero or below.
        if (StatsManager.Health.Value <= 0)
        {
            OnDied.OnNext(damageData);
            if (this is PlayerStateBehaviour)
                TelraRix.EventManager.SendPlayerDied(GetType().ToString());
            else
                TelraRix.EventManager.SendEnemyDied(GetType().ToString());
        }

        return response;
    }

    public GameObject GameObject => gameObject;

    public IBehaviorManager GetBehaviorManager()
    {
        return StateManager;
    }

    public virtual StatsManager GetStats()
    {
        return StatsManager;
    }

    /// <summary>
    /// Uses an exact type match, so subclasses of StunState do not count here, unlike the `is`
    /// check in DealDamage.
    /// </summary>
    public bool IsStunned => CurrentState.Value.GetType() == typeof(StunState);

    public void AddEffect(Effect effect)
    {
        EffectManager.AddEffect(effect, this);
    }

    public void RemoveEffect(Effect effect)
    {
    }

    public void RemoveEffect(string effectId)
    {
        EffectManager.RemoveEffect(effectId);
    }

    public bool Equals(ICommunicate other)
    {
        return this == other;
    }

    public virtual List<string> GetStates()
    {
        return States.Keys.ToList();
    }

    /// <summary>
    /// Actors without a BehaviorTree are skipped silently.
    /// </summary>
    public void TrySetActiveTree(bool isActive)
    {
        if (BehaviorTree != null)
        {
            BehaviorTree.enabled = isActive;
        }
    }

    /// <summary>
    /// Reacts to a hit without changing state: tints the main sprite, plays the hit and voice
    /// sounds, and removes the tint after the given number of seconds.
    /// </summary>
    protected void DealNonStoppingDamage(float duration)
    {
        DamageStateDefault.InsertColorMaterial(SpriteRenderer);
        AudioManagerFmod.Play(new FmodAudioData(GetHitSoundPath(), transform));
        AudioManagerFmod.Play(new FmodAudioData(GetVoiceSoundPath(), transform));
        Observable.Timer(TimeSpan.FromSeconds(duration)).Take(1)
            .Subscribe(_ => { DamageStateDefault.RemoveColorMaterial(SpriteRenderer); });
    }
}
