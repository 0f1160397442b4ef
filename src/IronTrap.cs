/*
 * A pooled iron trap that snaps shut on the first StateBehaviour with IsTriggeredByTraps that
 * enters its trigger while open. When spawned it is placed at its owner's position. The owner is
 * ignored until it has left the trigger once; after that it can be caught too. A catch runs a
 * DOTween sequence: the graphics rise to jumpHeight over 0.2 s, then the attack animation, sound,
 * damage and any camera shake fire and the trap closes, and the graphics drop back over 0.2 s.
 * TakeTrap hands the trap back to its pool, or destroys it when it has none, and OnDespawned
 * resets its state for reuse.
 */
using System;
using Custom;
using DG.Tweening;
using Managers;
using Models;
using ScrObj;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

public class IronTrap : Trap, IPoolable<GameObject, IronTrap.Pool>
{
    [SerializeField]
    private float damage = 20f;

    [SerializeField]
    private float jumpHeight;

    [SerializeField] 
    private Transform gfxTransform;

    [SerializeField] 
    private IronTrapTaker trapTaker;

    [SerializeField] 
    private TrapButtonHint hint;

    /// <summary>
    /// Public flag, set by a catch with 30% chance when the trap has an owner and cleared in
    /// OnDespawned.
    /// </summary>
    public bool IsBroken;
    
    private Animator animator;
    private DamageData ironTrapDamageData;
    private TwinklingSpriteEffect twinklingSpriteEffect;
    private SortingGroup gfxSortingGroup;
    private Vector3 startGfxPosition;
    private readonly (float shakeTime, float shakeAmplitude) cameraShakeParams = (3f, 0.2f);

    private GameObject owner;

    private Pool pool;

    /// <summary>
    /// True while the trap can catch. The slam clears it, and only OnDespawned sets it again, so a
    /// closed trap stays closed until it is despawned.
    /// </summary>
    private bool isOpen = true;

    private IFactory<ButtonHint> hintFactory;
    
    /// <summary>
    /// Becomes true once the owner leaves the trigger, after which the owner is no longer filtered
    /// out.
    /// </summary>
    private bool playerIsExit;
    
    [Inject]
    private void Init(IFactory<ButtonHint> hintFactory, DeviceManager deviceManager,
        HintsSettings hintsSettings,
         PlayerInput playerInput, PlayersManager playersManager)
    {
        this.hintFactory = hintFactory;
        
        hint.Init(deviceManager,
            hintsSettings,
            playerInput, playersManager);
    }
    
    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        twinklingSpriteEffect = GetComponentInChildren<TwinklingSpriteEffect>();
        gfxSortingGroup = GetComponentInChildren<SortingGroup>();
    }

    private void OnEnable()
    {
        // Each time the object is enabled, plays the animation that matches the current open or
        // closed state.
        if(isOpen)
            animator.Play(Animator.StringToHash("Idle"));
        else
            animator.Play(Animator.StringToHash("Attack"));
    }

    private void Start()
    {
        // Captured once; the slam tween uses it both as the start point of the rise and as the
        // point it returns to.
        startGfxPosition = gfxTransform.localPosition;
        
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(x => playerIsExit || x.gameObject != owner)
            .Select(x => x.GetComponent<StateBehaviour>())
            .Where(x => x != null && x.IsTriggeredByTraps && isOpen)
            .Subscribe(BuildSlamTrap)
            .AddTo(this);

        gameObject.OnTriggerExit2DAsObservable()
            .Where(x => x.gameObject == owner)
            .Subscribe(_ => playerIsExit = true)
            .AddTo(this);
    }

    public void TakeTrap()
    {
        if (pool != null)
        {
            pool.Despawn(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnDespawned()
    {
        // Clears any rotation on the first child and on the root, so a reused trap starts upright.
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        
        owner = null;
        isOpen = true;
        IsBroken = false;
        playerIsExit = false;
        twinklingSpriteEffect.enabled = true;
    }

    public void OnSpawned(GameObject owner, Pool pool)
    {
        this.owner = owner;
        this.pool = pool;
        transform.position = owner.transform.position;
        transform.SetParent(owner.transform);
        transform.SetParent(null);
    }

    private void BuildSlamTrap(StateBehaviour stateBehaviour)
    {
        // The timeline runs a sorting change, a 0.2 s rise, the hit callback and then a 0.2 s
        // fall, in that order.
        var sequence = DOTween.Sequence();
        sequence
            .AppendCallback(() =>
            {
                gfxSortingGroup.sortingLayerName = "World";
                gfxSortingGroup.sortingOrder = 0;
            })
            .Append(gfxTransform.DOLocalMove(new Vector3(0, jumpHeight), 0.2f)
                    .From(startGfxPosition));
        
        sequence.AppendCallback(() =>
            {
                animator.Play(Animator.StringToHash("Attack"));
                
                // The sound is played through the caught target's own audio manager.
                stateBehaviour.AudioManagerFmod.Play(new FmodAudioData("SFX/IronTrap", transform, null, 0f, true, true));
                
                ironTrapDamageData = new DamageData(damage,
                    0,
                    0,
                    ColorStorage.Effects.White,
                    transform.position,
                    true,
                    stateBehaviour,
                    this,
                    StateReactionType.Damage, 
                    default(Vector2),
                    true,
                    this,
                    DamageSource.Trap);
                stateBehaviour.DealDamage(ironTrapDamageData);
                
                if(stateBehaviour is PlayerStateBehaviour playerBehaviour)
                    playerBehaviour.OnCameraShake.OnNext(cameraShakeParams);
                
                twinklingSpriteEffect.enabled = false;
                isOpen = false;

                // Range(0, 100) on ints yields 0 to 99, so the values 0 to 29 give a 30% break
                // chance; traps with no owner never break.
                if (owner != null && (UnityEngine.Random.Range(0, 100) < 30))
                {
                    IsBroken = true;
                }
            });

        sequence.Append(gfxTransform.DOLocalMove(startGfxPosition, 0.2f));
    }

    public class Pool : MyMonoPool<GameObject, Pool, IronTrap>
    {
    }
}
