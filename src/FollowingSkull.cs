/*
 * Makes a pooled homing skull that flies toward a target and destroys itself on its first contact
 * with anything other than its owner. OnSpawned fixes the starting heading toward the target.
 * Every physics step turns that heading toward the target's current position, flips the graphics
 * to face the travel side, and pushes the body. A contact with something that cannot take damage
 * only plays the hit sound and particles. A damageable contact also takes damage, and a player
 * additionally gets a fear effect and camera shake. Either way the skull returns to the pool.
 */
using System;
using Communicate;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FollowingSkull : MonoBehaviour, IPoolable<Vector3, Transform, GameObject>
{
    public const float LifeTime = 6;

    [SerializeField] private float speed = 10;
    [SerializeField] private Transform gfx;
    [SerializeField] private float deflectionSpeed = 1;

   
    private Managers.StatsManager statsManager;
    private Rigidbody2D rb;
    private GameObject owner;
    private Transform target;
    private Vector3 targetDirection;
    private Vector3 deflection;
    private Vector3 direction;
    private readonly  (float amplitude, float duration) cameraShakeParams = new(3, 0.2f);
    private FollowingSkull.Pool pool;
    private Managers.AudioManagerFmod audioManager;
    private EffectFactory effectFactory;

    private Custom.HitParticlesSkull.Pool skullParticlesPool;
    public Type Type => GetType();
    
    private FMOD.Studio.EventInstance activeSound;

    [Inject]
    private void Init(Managers.StatsManager statsManager, FollowingSkull.Pool pool,
        Custom.HitParticlesSkull.Pool skullParticlesPool, Managers.AudioManagerFmod audioManager,EffectFactory effectFactory)
    {
        this.statsManager = statsManager;
        this.pool = pool;
        this.skullParticlesPool = skullParticlesPool;
        this.audioManager = audioManager;
        this.effectFactory = effectFactory;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }
    
    private void Start()
    {
        Observable.EveryFixedUpdate().Where(_ => target!=null).Subscribe(_ =>
         {
             deflection = target.position - transform.position;
             // MoveTowards starts from the spawn heading each step, not from the last direction;
             // e.g. deflectionSpeed 1 at 0.02 s moves it at most 0.02 from that heading. A target
             // behind it, with a dot product of zero or less, keeps the previous direction.
             direction = Vector3.Dot(targetDirection.normalized, deflection.normalized) > 0
                 ? Vector3.MoveTowards(targetDirection.normalized, deflection.normalized,
                     deflectionSpeed * Time.deltaTime)
                 : direction;
             // A direction with zero x counts as moving left.
             var shift = direction.x > 0 ? 1 : -1;
             gfx.localScale = new Vector3(shift, 1);
             rb.AddForce(direction * speed);
             
         
         })
            
            .AddTo(this);

        gameObject.OnTriggerEnter2DAsObservable().
            Where(x=>x.gameObject!=owner).Subscribe(collider =>
            {
                
                var damablePlayer = collider.GetComponent<IDamagable>();
                if (damablePlayer==null)
                {
                    audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FinalBoss/FollowingSkullHit",
                        transform,null));
                    skullParticlesPool.Spawn(transform.position, null);
                    pool.Despawn(this);
                    return;
                }
                
                audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FinalBoss/FollowingSkullHit",
                    transform,null));
                var damageData = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true,
                    damablePlayer);
                damageData.Owner = null;
                // Aims the hit along the skull-to-target vector plus the reverse of the graphics'
                // right axis, then normalizes it. For example, (2,0) plus (-1,0) gives (1,0).
                damageData.AttackDirection = damablePlayer.GameObject.transform.position - transform.position+gfx.transform.right*-1;
                damageData.AttackDirection=damageData.AttackDirection.normalized;
                damablePlayer.DealDamage(damageData);
                // Fear and shake apply only when the damaged object is a PlayerStateBehaviour;
                // other damageables only take damage.
                var player = damablePlayer as PlayerStateBehaviour;
                if (player is not null)
                {
                    var effect = effectFactory.Create(typeof(Effects.Concrete.FearPlayerEffect), 4);
                    player.OnCameraShake.OnNext(cameraShakeParams);
                    player.AddEffect(effect);

                    
                    
                }
                skullParticlesPool.Spawn(transform.position, null);
                pool.Despawn(this);
                
            })
            .AddTo(this);
        
        
    }

    public void OnSpawned(Vector3 position,Transform target,GameObject owner)
    {
        transform.position = position;
        // The target must not be null here, and this heading stays fixed as the base for every
        // later turn.
        targetDirection = target.position - transform.position;
        this.target = target;
        this.owner = owner;
        
        audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FinalBoss/FollowingSkullSpawned", 
            transform,null));

        activeSound=audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FinalBoss/FollowingSkullActive", 
            transform,null));
    }

    public void OnDespawned()
    {
        activeSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // The active loop is stopped and released both here and in OnDestroy, so a skull destroyed
        // without despawning still ends its sound.
        activeSound.release();
       audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FinalBoss/FollowingSkullHit", 
           transform,null, 0f, false)); // skull explode
        
        
        targetDirection = Vector3.zero;
        owner = null;
    }

    private void OnDestroy()
    {
        activeSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        activeSound.release();
    }


    public class Pool : Custom.MyMonoPool<Vector3, Transform,
        GameObject, FollowingSkull>
    {
        /// <summary>
        /// Gives pooled skulls the six-second lifetime from the class constant.
        /// </summary>
        public override float LifeTime { get; } = FollowingSkull.LifeTime;
    }
}
