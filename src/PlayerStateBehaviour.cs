/*
 * Abstract Unity player component on top of StateBehaviour, with its managers and services handed
 * in through Zenject's Init. Awake finds child objects. Start configures states, wires the
 * projectile-hit, temperature and low-stamina streams, then loads saved data from the first
 * GameData value that passes the IsAutoLoad filter and finally raises IsInited. As
 * IPlayerStatsValidator it allows or blocks health and stamina changes based on the current state
 * type or Id. Revive chains a fake death into a DOTween sequence. SaveResettable and Load form a
 * matching save/restore pair, and per-base data is kept separately in resettableBaseData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Custom;
using Custom.Validators;
using Custom.Values;
using Actors.Enemies.Bosses;
using Architecture;
using Blessings;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Effects.Base;
using Enemies.Bosses.SwampBoss;
using FMODUnity;
using FunkyCode;
using InsaneScatterbrain.MapGraph;
using Modifiers;
using Models;
using Models.Memento;
using Managers;
using Managers.Target;
using Projectiles;
using ScrObj;
using Sirenix.Utilities;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Player;
using Achievements;
using DG.Tweening.Plugins.Core.PathCore;
using States.Player;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine.Serialization;
using Hub;
using UnityEngine.VFX;
using Zenject;

/// <summary>
/// Subclasses supply SetIdle and the charge and prepare queries. The rest of the player behaviour
/// shared by every player type lives here.
/// </summary>
public abstract class PlayerStateBehaviour : StateBehaviour,
    IPlayerStatsValidator
{
    [SerializeField] private FunkyCode.Light2D reviveLight;
    public Usable TouchedUsableObject;
    public bool DamageImmunity;
    public Subject<Projectile> OnPerfectShoot { get; } = new Subject<Projectile>();
    public Subject<Projectile> OnAltShoot { get; } = new Subject<Projectile>();
    public Subject<Projectile> OnShoot { get; } = new Subject<Projectile>();
    public Subject<Projectile> OnChargedShoot { get; } = new Subject<Projectile>();
    public Subject<(float intensity, float time)> OnCameraShake { get; } = new Subject<(float intensity, float time)>();
    public Subject<IActionable> OnObjectAction { get; } = new Subject<IActionable>();
    /// <summary>
    /// Fed by IsChangingStaminaAllowed with true whenever a stamina cost cannot be paid. Start
    /// throttles it so the "not enough stamina" text spawns at most once per second.
    /// </summary>
    private Subject<bool> OnStaminaLow = new Subject<bool>();
    public StatsManagerPlayer StatsManagerPlayer { get; protected set; }
    public PlayerInputManager PlayerInputManager { get; protected set; }
    public ArtifactManager ArtifactManager { get; private set; }
    public BuffManager BuffManager { get; private set; }
    public PerkManager PerkManager { get; private set; }
    public RaceUpgradePerkManager RaceUpgradePerkManager { get; private set; }
    public PlayerTalentManager PlayerTalentManager { get; private set; }
    public TalentManager TalentManager { get; private set; }
    public UpgradeTreeManager UpgradeTreeManager { get; private set; }
    public ComboManager ComboManager { get; private set; }
    public ModifiableManager ModifiableManager { get; private set; }
    public BlessingsManager BlessingsManager { get; private set; }
    public UltimateManager UltimateManager { get; private set; }
    public PlayerColorManager ColorManager { get; private set; }
    public PlayerInventory Inventory { get; private set; }
    public ITriggersHandler TriggersCollection { get; private set; }
    public PostProcessManager PostProcessManager => postProcessManager;
    /// <summary>
    /// These three are constant true, so the virtual IsCanPerfect* methods return true unless a
    /// subclass overrides them.
    /// </summary>
    public bool HasPerfectAttack => true;
    public bool HasPerfectShoot => true;
    public bool HasPerfectBlock => true;
    /// <summary>
    /// Start reads this inside a Where filter on each GameData emission, so the save is applied
    /// only from an emission that happens while this is true.
    /// </summary>
    public bool IsAutoLoad = true;
    public Subject<string> OnPoiApplyed = new Subject<string>();
    /// <summary>
    /// Set to true as the last step of Start, after states, subscriptions and loading are in place.
    /// </summary>
    public ReactiveProperty<bool> IsInited = new ReactiveProperty<bool>();
    public int AdditionalLayerForPrimaryWeapon = 2;
    public GameObject Pointer { get; private set; }
    public TargetManager TargetManager { get; private set; }
    public PlayerStats PlayerStats { get; private set; }
    public PlayerArms PlayerArms { get; private set; }
    public FunkyCode.Light2D Lighter { get; private set; }
    public CameraManager CameraManager { get; private set; }
    public PlayersSettings PlayersSettings { get; private set; }
    public GameManager GameManager { get; private set; }
    /// <summary>
    /// These four cast the currently equipped view with 'as', so each one is null while a view of
    /// another type is equipped.
    /// </summary>
    public WeaponView WeaponView => Inventory.PrimaryWeaponView.Value as WeaponView;
    public BowWeaponView BowWeaponView => Inventory.PrimaryWeaponView.Value as BowWeaponView;
    public BowView BowView => Inventory.SecondaryWeaponView.Value as BowView;
    public ShieldView ShieldView => Inventory.SecondaryWeaponView.Value as ShieldView;
    public AudioListener Listener { get; private set; }
    [SerializeField] public CameraTargetMoveType CameraTargetMoveType = CameraTargetMoveType.Aim;
    public bool BowLookingDirection = true;
    /// <summary>
    /// Runtime type name of the concrete subclass, not of this abstract class.
    /// </summary>
    public string PlayerName => GetType().Name;
    public DirectionalSpriteSorting[] PrimaryDirectionalSpriteSortings;
    public DirectionalTransform[] BodyDirectionalTransforms;
    public KoshcheiSwordArtifactVFX.Pool KoshcheiSwordArtifactVFXPool { get; private set; }
    public Subject<Sprite> OnRevive = new Subject<Sprite>();
    protected StudioListener audioListener;
    [SerializeField] private SpriteRenderer palleteRenderer;
    [SerializeField] private GameObject pointer;
    public bool TargetIgnoreDirection;
    private LocationManager locationManager;
    private PlayersManager playersManager;
    private HubBirdItem hubBirdItem;
    private HubItemManager hubItemManager;
    private DayCycleManager dayCycleManager;
    private PostProcessManager postProcessManager;
    private FlyingNotificationText.Pool textPool;
    public SpriteRenderer PalleteRenderer => palleteRenderer;
    /// <summary>
    /// Seconds that must pass after the last SetTemperature or SetMaxTemperature call before
    /// temperature starts to decay.
    /// </summary>
    [SerializeField] private float reduceTemperatureDelay = 1f;
    private string staminaNotEnoughKey = "General/StaminaNotEnough";
    /// <summary>
    /// False while the fire effect key is present in EffectDict, so temperature holds its value as
    /// long as that effect is active.
    /// </summary>
    private bool canReduceTemperature => !EffectManager.EffectDict.ContainsKey(fireEffect);
    /// <summary>
    /// Seconds the Damage post-process preset stays applied after a damaging hit.
    /// </summary>
    private float damagePostProcessDuration = 0.2f;
    [InjectOptional]
    public MapGraphManager MapGraphManager;
    public InsaneScatterbrain.MapGraph.MapData MapData;
    private GameObject ui;
    /// <summary>
    /// Key matched against EffectDict both by canReduceTemperature and by the add-stream in
    /// TemperatureHandle, so it must equal the key the effect manager uses.
    /// </summary>
    private const string fireEffect = "Effects.Concrete.FireEffect";
    /// <summary>
    /// Time.time of the last explicit temperature set. Starting at 0 means decay is allowed once
    /// Time.time passes reduceTemperatureDelay.
    /// </summary>
    private float lastSetTemperature = 0f;
    /// <summary>
    /// TemperatureHandle assigns a fresh instance during Start, replacing any earlier value.
    /// </summary>
    public RechargableValue Temperature;
    private UIManager uiManager;
    public UIManager UiManager => uiManager;

    /// <summary>
    /// One entry per base id, created lazily by GetData and replaced wholesale by
    /// LoadResettableBaseData.
    /// </summary>
    private List<ResettableBaseData> resettableBaseData = new List<ResettableBaseData>();
    public EffectFactory EffectFactory { get; private set; }
    private InvulnerabilityVFX.Pool invulnerabilityVfxPool;
    /// <summary>
    /// The single VFX instance taken from the pool for the length of a revive sequence. It is
    /// cleared when the sequence ends.
    /// </summary>
    private InvulnerabilityVFX invulnerabilityVfx;

    /// <summary>
    /// Zenject method injection that stores each dependency for use from Awake and Start onward.
    /// Start dereferences several of these fields, so injection has to happen before Start runs.
    /// </summary>
    [Inject]
    public void Init(
        TargetManager targetManager,
        PlayerInputManager playerInputManager,
        StatsManagerPlayer statsManagerPlayer,
        PerkManager perkManager,
        RaceUpgradePerkManager raceUpgradePerkManager,
        PlayerTalentManager playerTalentManager,
        TalentManager talentManager,
        AchievementManager achievementManager,
        UpgradeTreeManager upgradeTreeManager,
        ComboManager comboManager,
        ModifiableManager modifiableManager,
        ArtifactManager artifactManager,
        BuffManager buffManager,
        BlessingsManager blessingsManager,
        UltimateManager ultimateManager,
        PlayerColorManager colorManager,
        PlayerInventory playerInventory,
        ITriggersHandler triggersCollection,
        GameManager gameManager,
        LocationManager locationManager,
        FunkyCode.Light2D light2D,
        EffectFactory effectFactory,
        StudioListener audioListener,
        PlayersManager playersManager,
        HubBirdItem hubBirdItem,
        HubItemManager hubItemManager,
        PlayerStats playerStats,
        DayCycleManager dayCycleManager,
        PostProcessManager postProcessManager,
        FlyingNotificationText.Pool textPool,
        CameraManager cameraManager,
        PlayersSettings playersSettings,
        MapData mapData,
        InvulnerabilityVFX.Pool invulnerabilityVfxPool,
        UIManager uiManager,
        KoshcheiSwordArtifactVFX.Pool koshcheiSwordArtifactVFXPool)
    {
        TargetManager = targetManager;
        PlayerInputManager = playerInputManager;
        // The base StatsManager and StatsManagerPlayer point to the same instance, so base-class
        // stat logic and player code share one set of stats.
        StatsManager = StatsManagerPlayer = statsManagerPlayer;
        PerkManager = perkManager;
        RaceUpgradePerkManager = raceUpgradePerkManager;
        PlayerTalentManager = playerTalentManager;
        TalentManager = talentManager;
        UpgradeTreeManager = upgradeTreeManager;
        ComboManager = comboManager;
        ArtifactManager = artifactManager;
        BuffManager = buffManager;
        BlessingsManager = blessingsManager;
        UltimateManager = ultimateManager;
        ColorManager = colorManager;
        Inventory = playerInventory;
        TriggersCollection = triggersCollection;
        ModifiableManager = modifiableManager;
        Lighter = light2D;
        CameraManager = cameraManager;
        PlayersSettings = playersSettings;
        GameManager = gameManager;
        this.locationManager = locationManager;
        EffectFactory = effectFactory;
        this.playersManager = playersManager;
        this.hubBirdItem = hubBirdItem;
        this.hubItemManager = hubItemManager;
        this.dayCycleManager = dayCycleManager;
        this.postProcessManager = postProcessManager;
        this.audioListener = audioListener;
        this.textPool = textPool;
        this.invulnerabilityVfxPool = invulnerabilityVfxPool;
        this.uiManager = uiManager;
        MapData = mapData;
        PlayerStats = playerStats;
        KoshcheiSwordArtifactVFXPool = koshcheiSwordArtifactVFXPool;
    }

    protected override void Awake()
    {
        base.Awake();
        PlayerArms = GetComponentInChildren<PlayerArms>();
        // Includes inactive children but drops any DirectionalTransform that has a BowView below
        // it, even an inactive one, so bow transforms are kept out of the body list.
        BodyDirectionalTransforms = GetComponentsInChildren<DirectionalTransform>(true)
            .Where(transform => transform.GetComponentInChildren<BowView>(true) == null).ToArray();
        // First throws if no active LookingDirectionView named "Pointer" exists, because this
        // overload skips inactive children. This Pointer is separate from the serialized pointer
        // field that SetActive toggles.
        Pointer = GetComponentsInChildren<LookingDirectionView>().First(component => component.name == "Pointer")
            .gameObject;
        // Transform.Find only searches direct children here. If no "[UI]" child exists, reading
        // .gameObject throws.
        ui = transform.Find("[UI]").gameObject;
        Listener = GetComponent<AudioListener>();
    }

    protected override void Start()
    {
        // States are configured before the base Start runs, so the base sees the full state set.
        ConfigureStates();
        base.Start();
        ProjectileHitHandle();
        // Creates Temperature, so any code touching Temperature has to run after this point.
        TemperatureHandle();
        // First completes the subscription after a single passing emission, so later GameData
        // changes do not reload the player.
        GameManager.GameData
            .Where(a => IsAutoLoad)
            .First()
            .Subscribe((data) =>
            {
                // A missing GameData, missing resettable data or missing player data all fall
                // through to a fresh inventory setup.
                if (data?.ResettableGameData?.ResettablePlayerData == null)
                {
                    Inventory.LoadFirstTime();
                }
                else
                {
                    // Per-base data is restored before player data, and both are read from the
                    // current GameData value.
                    LoadResettableBaseData(GameManager.GameData.Value.ResettableGameData.ResettableBaseDatas);
                    Load(GameManager.GameData.Value.ResettableGameData.ResettablePlayerData);
                }
            })
            .AddTo(this);
        // The light is enabled in every scene whose name is not in this list.
        Lighter.enabled =
            SceneManager.GetActiveScene().name is not (
                "WastelandGeneration" or "WastelandBossLocation" or "WastelandBase" or "WastelandEliteLocation" or
                "CastleGeneration" or "CastleEliteLocation");
        // A snapshot of the primary weapon's sorting components taken once, after loading has had
        // a chance to set the weapon. It needs PrimaryWeaponView.Value to be non-null here.
        PrimaryDirectionalSpriteSortings = Inventory.PrimaryWeaponView.Value.GetComponentsInChildren<DirectionalSpriteSorting>();
        // ThrottleFirst passes a true value and then drops the rest for one second. For example,
        // failed checks at 0 s, 0.3 s and 1.2 s show the text at 0 s and at 1.2 s.
        OnStaminaLow
            .Where(x => x)
            .ThrottleFirst(TimeSpan.FromSeconds(1f))
            .Subscribe(x =>
            {
                textPool.Spawn(transform.position, Architecture.LocalizationManager.GetText(staminaNotEnoughKey), Color.white);
            })
            .AddTo(this);
        IsInited.Value = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs on every enable, including the first, so modifiers start from a reset state each
        // time the object is activated.
        ModifiableManager.Reset();
    }

    protected override FmodAudioData GetDamageAudio()
    {
        return new FmodAudioData("Actors/Players/Hitting", transform);
    }

    private void ProjectileHitHandle()
    {
        // Each collection holds a target for about 0.05 s. Every Add schedules its own removal
        // through a one-shot Timer inside SelectMany.
        ReactiveCollection<GameObject> damagedObjects = new ReactiveCollection<GameObject>();
        ReactiveCollection<GameObject> killedObjects = new ReactiveCollection<GameObject>();

        //Если не сделать таким образом то событие будет спамить, нужно будет переделывать определение попадания
        damagedObjects.ObserveAdd()
            .SelectMany(x => Observable.Timer(TimeSpan.FromSeconds(0.05f)).Select((_) => x).First())
            .Subscribe(x => damagedObjects.Remove(x.Value))
            .AddTo(this);
        killedObjects.ObserveAdd()
            .SelectMany(x => Observable.Timer(TimeSpan.FromSeconds(0.05f)).Select((_) => x).First())
            .Subscribe(x => killedObjects.Remove(x.Value))
            .AddTo(this);

        // Primary and alternate projectile hits are merged. A target already in damagedObjects is
        // filtered out, so hits on the same target at 0 s and 0.03 s add it once, and a hit at
        // 0.06 s adds it again.
        TriggersCollection.OnProjectileHit
            .Merge(TriggersCollection.OnAltProjectileHit)
            .Where(x => x.DamageResponseData.IsDamaged)
            .Where(x => !damagedObjects.Contains(x.Target))
            .Subscribe(x =>
            {
                damagedObjects.Add(x.Target);
            })
            .AddTo(this);

        // Same time window as above, but applied only to hits that killed their target.
        TriggersCollection.OnProjectileHit
            .Merge(TriggersCollection.OnAltProjectileHit)
            .Where(x => x.DamageResponseData.IsKilled)
            .Where(x => !killedObjects.Contains(x.Target))
            .Subscribe(x => killedObjects.Add(x.Target))
            .AddTo(this);
    }

    protected override IEnumerator WaterHandling()
    {
        // In the ForestBase generation type, water causes no drowning at all.
        if (locationManager.CurrentGenerationType == "ForestBase")
        {
            yield break;
        }

        // Looked up by a scene search rather than through the injected MapGraphManager field. If
        // none exists, the coroutine only waits one frame.
        MapGraphManager graphGeneration = FindObjectOfType<MapGraphManager>();

        if (graphGeneration != null)
        {
            DamageData damageData = new DamageData(20f, 0f, 0f, ColorStorage.Effects.White, transform.position, true,
                this, null, StateReactionType.NonStopping, new Vector2(), false, null, DamageSource.Water);

            // Taken before Drown so that exactly the renderers visible at this moment are
            // re-enabled afterwards.
            SpriteRenderer[] enabledSpriteRenderers = SpriteRenderers.Where(x => x.enabled).ToArray();

            yield return StartCoroutine(Drown(damageData));

            // Picks the ground position nearest to the player. If GroundPositions is empty,
            // FirstOrDefault yields Vector2.zero.
            Vector2 targetPosition = graphGeneration.GroundPositions
                .OrderBy(point => Vector2.Distance(point, transform.position))
                .FirstOrDefault();

            // Assigning a Vector2 to the position sets z to 0.
            transform.position = targetPosition;

            enabledSpriteRenderers.ForEach(x => { x.enabled = true; });

            // Turns the state machine back on once the teleport and renderer restore are done.
            isStateMachineEnabled = true;
        }

        yield return null;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        DamageResponseData damageResponseData = base.DealDamage(damageData);

        // The damage post-process preset is shown only when the base reports that damage was
        // actually applied, not for blocked or ignored hits.
        if (damageResponseData.IsDamaged)
        {
            postProcessManager.SetPreset(PostProcessManager.PostProcessPreset.Damage, damagePostProcessDuration);
        }

        return damageResponseData;
    }

    private void SetMaxTemperature()
    {
        Temperature.ChangeTo(Temperature.MaxValue.Value, true);
        // Resetting the timestamp pauses decay for reduceTemperatureDelay seconds.
        lastSetTemperature = Time.time;
    }

    public void SetTemperature(float value)
    {
        // ChangeAt is a relative change, the same call the decay uses with a negative delta. The
        // timestamp reset postpones decay.
        Temperature.ChangeAt(value, true);
        lastSetTemperature = Time.time;
    }

    private void TemperatureHandle()
    {
        IObservable<DictionaryAddEvent<string, Effect>> isEffectExists = EffectManager.EffectDict
            .ObserveAdd().Where(x => x.Key.Equals(fireEffect));

        float maxTemperature = 0.9f;
        float minTemperature = 0.001f;

        // Built from a 0.9 maximum and a 0.001 minimum with three predicates that all return
        // false.
        Temperature = new(maxTemperature,
            minTemperature,
            x => false,
            x => false, x => false);

        // Decay runs every frame at deltaTime per frame, that is one unit per second. Starting
        // from 0.9, it reaches the floor about 0.9 s after the 1 s delay, unless fire is active.
        Observable.EveryUpdate()
            .Where(_ => Time.time > lastSetTemperature + reduceTemperatureDelay)
            .Where(_ => Temperature.Value > minTemperature && canReduceTemperature)
            .Subscribe(_ => { Temperature.ChangeAt(-(Time.deltaTime), true); })
            .AddTo(this);

        Temperature.ObservableValue
            .Subscribe(x =>
            {
                // Clamped so the fire preset never receives a value below the 0.001 floor.
                if (x < minTemperature)
                    x = minTemperature;

                postProcessManager.SetFirePreset(x);
            }).AddTo(this);

        // Each time the fire effect is added to EffectDict, temperature jumps to its maximum and
        // the decay delay restarts.
        isEffectExists.Subscribe(x => { SetMaxTemperature(); }).AddTo(this);
    }

    public void Revive(float healthPercent = 1f, Sprite sprite = null)
    {
        // Health is set to a sliver first, and DamageImmunity then blocks health changes through
        // IsChangingHealthAllowed until the revive sequence ends.
        StatsManagerPlayer.Health.ChangeTo(0.1f, true);
        DamageImmunity = true;
        OnRevive.OnNext(sprite);

        // Half-speed time lasts through the fake death and is restored to 1 by the first callback
        // of the revive sequence.
        Time.timeScale = 0.5f;

        StateManager.FakeDeath(2f, () =>
        {
            // The sequence runs on the fixed update loop after the 2 s fake death.
            DoReviveLight(healthPercent, 1).Play().SetUpdate(UpdateType.Fixed);
            AudioManagerFmod.Play(new FmodAudioData("UI/Quests/MainQuestCompleted", transform));
        });
    }

    private Tween DoReviveLight(float healthPercent, float duration)
    {
        Sequence sequence = DOTween.Sequence();

        // Computed when the sequence is built. For example, a max health of 100 with healthPercent
        // 0.5 gives a target of 50.
        float healthToSet = StatsManagerPlayer.Health.MaxValue.Value * healthPercent;

        sequence.AppendCallback(() =>
        {
            Time.timeScale = 1f;
            invulnerabilityVfx = invulnerabilityVfxPool.Spawn(transform);
            invulnerabilityVfx.Show(true);
        });
        // The sequence fades the light in, then tweens health from its current value to the
        // target, then fades the light out, each step over duration. From Revive that is about 3 s
        // in total.
        sequence.Append(DOTween.ToAlpha(() => reviveLight.color, x => reviveLight.color = x, 1, duration));

        sequence.Append(DOTween.To(() => StatsManagerPlayer.Health.Value,
            x => { StatsManagerPlayer.Health.ChangeTo(x, true); }, healthToSet, duration));
        sequence.Append(DOTween.ToAlpha(() => reviveLight.color, x => reviveLight.color = x, 0, duration));
        // The closing callback returns the VFX to its pool and lifts DamageImmunity. Immunity
        // therefore covers the whole sequence.
        sequence.AppendCallback(() =>
        {
            invulnerabilityVfx.Show(false);
            invulnerabilityVfxPool.Despawn(invulnerabilityVfx);
            invulnerabilityVfx = null;
            DamageImmunity = false;
        });
        
        return sequence;
    }

    /// <summary>
    /// ComboManager and PlayerTalentManager are not reset here. Clearing canWaterHandling switches
    /// off the base-class water handling flag.
    /// </summary>
    public virtual void ResetPlayerData()
    {
        PerkManager.Reset();
        RaceUpgradePerkManager.Reset();
        ArtifactManager.Reset();
        BuffManager.Reset();
        EffectManager.Reset();
        ModifiableManager.Reset();
        BlessingsManager.Reset();
        UpgradeTreeManager.Reset();
        UltimateManager.Reset();
        canWaterHandling = false;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        bool isHealthImmunity = DamageImmunity;

        // With no current state, only the base rule applies, so DamageImmunity and god mode are
        // not checked in that case.
        if (StateMachine?.currentState?.Value?.GetType() == null)
        {
            return base.IsChangingHealthAllowed(value);
        }

        // Compares exact types, so subclasses of the listed states do not match. In
        // AttackStatePlayer damage is blocked unless the last damage came from one of the owners
        // named in IsIgnoreAttackStateImmunity.
        return base.IsChangingHealthAllowed(value)
               && (StateMachine?.currentState?.Value?.GetType() != typeof(AttackStatePlayer)
                   || IsIgnoreAttackStateImmunity(LastDamageData.Value))
               && StateMachine?.currentState?.Value?.GetType() != typeof(DeathStatePlayer)
               && StateMachine?.currentState?.Value?.GetType() != typeof(ParryStatePlayer)
               && StateMachine?.currentState?.Value?.GetType() != typeof(DashStatePlayer)
               && StateMachine?.currentState?.Value?.Id != "Damage"
               && StateMachine?.currentState?.Value?.Id != "Damage2"
               && !isHealthImmunity
               && !GameManager.IsGodMode;
    }

    public virtual bool IsAiming()
    {
        if (PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad)
        {
            // A threshold of 0.3 on the squared stick length, about 0.55 in length. For example,
            // (0.5, 0.5) gives 0.5 and counts as aiming, while (0.4, 0.3) gives 0.25 and does not.
            if (PlayerInputManager.Direction.Value.sqrMagnitude > 0.3f)
            {
                return true;
            }

            return false;
        }

        return PlayerInputManager.Aiming.Value;
    }

    public abstract void SetIdle();

    public virtual bool IsAimingAxe()
    {
        return PlayerInputManager.Attack2.Value;
    }

    public virtual bool IsAimingBowUltimate()
    {
        return PlayerInputManager.Attack2.Value;
    }

    public abstract bool IsShootCharged();
    public abstract bool IsAttackCharged();
    public abstract bool IsPreparingThrow();
    public abstract bool IsPreparingAutoBow();
    public abstract bool IsPreparingHummerUltimate();
    public abstract bool IsPreparingPowerShot();
    public abstract bool IsPreparingQueueUltimate();
    public abstract bool IsPreparingShotgunBow();


    public virtual bool IsCanPerfectShoot()
    {
        return HasPerfectShoot;
    }

    public virtual bool IsCanPerfectAttack()
    {
        return HasPerfectAttack;
    }

    public virtual bool IsCanPerfectBlock()
    {
        return HasPerfectBlock;
    }

    public bool IsChangingMaxStaminaAllowed(ModifiableValueData value)
    {
        return true;
    }

    public bool IsChangingStaminaAllowed(float value)
    {
        // Allowed only when current stamina covers the cost. For example, stamina 10 with a cost
        // of 15 returns false and pushes true into OnStaminaLow, which triggers the throttled
        // notification.
        var result = StatsManagerPlayer.Stamina.Value >= value;
        OnStaminaLow.OnNext(!result);

        return result;
    }

    public bool IsChangingStaminaRechargeCountAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsChangingStaminaRechargeSpeedAllowed(ModifiableValueData data)
    {
        return true;
    }

    public bool IsRechargeStaminaAllowed(float value)
    {
        // CurrentState.Value is dereferenced without a null check, so a state must be active when
        // this runs. Recharge is blocked in each listed state type, compared by exact type.
        return CurrentState.Value.GetType() != typeof(ShootStatePlayer)
               && CurrentState.Value.GetType() != typeof(ShieldStatePlayer)
               && CurrentState.Value.GetType() != typeof(AimStatePlayer)
               && CurrentState.Value.GetType() != typeof(AttackStatePlayer)
               && CurrentState.Value.GetType() != typeof(PrepareStatePlayer)
               && CurrentState.Value.GetType() != typeof(MineStatePlayer)
               && CurrentState.Value.GetType() != typeof(BowAttackStatePlayer)
               && CurrentState.Value.GetType() != typeof(DamageState)
               && CurrentState.Value.GetType() != typeof(PrepareJumpStatePlayer)
               && CurrentState.Value.GetType() != typeof(JumpStatePlayer)
               && CurrentState.Value.GetType() != typeof(RotateStatePlayer);
    }

    public bool IsChangingMaxUltimateCooldownAllowed(ModifiableValueData value)
    {
        return true;
    }

    public bool IsChangingUltimateCooldownAllowed(float value)
    {
        return true;
    }

    public void AddArtifact(Artifact artifact)
    {
        ArtifactManager.Add(artifact);
        // The notification fires after the add, so listeners already find the artifact in the
        // manager.
        ArtifactManager.OnArtifactUpdated.OnNext(artifact);
    }

    protected override void ShakeCamera(DamageResponseData response)
    {
        if (response == null || !response.IsDamaged) return;

        // Critical hits scale the shake by 1.5. For example, an intensity of 2 becomes 3.
        var intensity = cameraShakeParams.intensity * (response.IsCritical ? 1.5f : 1);

        OnCameraShake.OnNext((intensity, cameraShakeParams.time));
    }

    /// <summary>
    /// Only SetSaveFromHub assigns this property here, and only to true.
    /// </summary>
    public bool IsHub { get; private set; }

    public void SetSaveFromHub()
    {
        IsHub = true;
    }

    private bool IsIgnoreAttackStateImmunity(DamageData damageData)
    {
        ICommunicate damageOwner = damageData?.Owner;

        // A null damage data or null owner fails every pattern, so the attack-state immunity
        // holds.
        return damageOwner is Bear or SwampBossHead or SmawpBossTail or Lykho or FinalBoss;
    }

    public void SetActive(bool isActive)
    {
        // Toggles the serialized pointer, not the Pointer property found in Awake, and the FMOD
        // studio listener rather than the AudioListener in Listener.
        pointer.SetActive(isActive);
        PlayerInputManager.SetActive(isActive);
        ui.SetActive(isActive);
        Collider.enabled = isActive;
        audioListener.enabled = isActive;
    }

    public void SetUsedBlessingCharacter(Type characterType)
    {
        // The entry for the current generation type is created on first use by GetData.
        GetData(locationManager.CurrentGenerationType).UsedCharacters.Add(characterType, true);
    }

    public void SetUsedSourceOnBase()
    {
        GetData(locationManager.CurrentGenerationType).SourceWasUsed = true;
    }

    private ResettableBaseData GetData(string id)
    {
        // Linear lookup by BaseID. A missing entry is created and stored, so repeated calls for
        // one id share a single record.
        var result = resettableBaseData.FirstOrDefault(x => x.BaseID.Equals(id));
        if (result == null)
        {
            result = new ResettableBaseData(id);
            resettableBaseData.Add(result);
        }

        return result;
    }

    public void LoadResettableBaseData(ResettableBaseData[] resettableBaseDatas)
    {
        // Copies the array into a new list, so later edits to the list do not touch the caller's
        // array. The List constructor throws on a null array.
        resettableBaseData = new List<ResettableBaseData>(resettableBaseDatas);
    }

    public ResettableBaseData[] SaveResettableBaseData()
    {
        // Returns a new array, but the entries inside it are the same ResettableBaseData objects.
        return resettableBaseData.ToArray();
    }

    /// <summary>
    /// Zenject factory through which players are created with their dependencies injected.
    /// </summary>
    public class Factory : PlaceholderFactory<PlayerStateBehaviour>
    {
    }

    public override string GetHitSoundPath()
    {
        return "Actors/Players/Hitting";
    }

    public override string GetVoiceSoundPath()
    {
        return "";
    }

    public ResettablePlayerData SaveResettable()
    {
        // The full name of the concrete type is saved first to record which player subclass
        // produced the data.
        return new ResettablePlayerData(GetType().ToString(),
            Inventory.Save(),
            UltimateManager.Save(),
            ComboManager.Save(),
            RaceUpgradePerkManager.Save(),
            StatsManagerPlayer.Save(),
            EffectManager.Save(),
            ArtifactManager.Save(),
            PlayerTalentManager.Save(),
            BlessingsManager.Save());
    }

    public void Load(ResettablePlayerData data)
    {
        // Null data means there is nothing to restore, so the inventory gets its first-time setup
        // instead.
        if (data == null)
        {
            Inventory.LoadFirstTime();
            return;
        }

        // Talents are taken from TalentManager for this player type rather than from data.
        PlayerTalentManager.Load(TalentManager.GetPlayerTalentDatas(GetType()));
        RaceUpgradePerkManager.Load(data.RacePerkManagerData);
        Inventory.Load(data.InventoryData);
        UltimateManager.Load(data.UltimateManagerData);
        ComboManager.Load(data.ComboManagerData);
        EffectManager.Load(data.EffectManagerData, this);
        StatsManagerPlayer.Load(data.PlayerStatsData);
        BlessingsManager.Load(data.BlessingData);
        ArtifactManager.Load(data.ArtifactManagerData);
    }
}
