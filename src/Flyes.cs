/*
 * Makes a pooled fly swarm that moves by physics force and hurts the player while it overlaps
 * them. Until it touches a player, it pushes along the direction given to SetDirection. After its
 * first trigger contact with a player, it chases that player's position. Entering the player turns
 * damage ticks on and exiting turns them off. The player stays stored after exit, so the chase
 * continues. Each contact change swaps the looping fly sound. OnDespawned clears the direction,
 * the player and the damage flag.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class Flyes : MonoBehaviour, IPoolable<Vector3,GameObject>
{
    public const float LifeTime = 4;

    [SerializeField] private ParticleSystem flyParticles;
    [SerializeField] private float damageInterval = 0.5f;
    private readonly  (float amplitude, float duration) cameraShakeParams = new(3, 0.2f);
    private Managers.StatsManager statsManager;
    private Flyes.Pool pool;
    private Rigidbody2D rb;
    private AudioContainer audioContainer;
    private GameObject owner;
    private Managers.AudioManagerFmod audioManager;
    private Transform gfx;
    private CompositeDisposable disposable = new CompositeDisposable();
    private Vector3 targetDirection;

    private PlayerStateBehaviour player;
    private float lastHitTime;
    public Type Type => GetType();
    private FMOD.Studio.EventInstance flySound;

    [Inject]
    private void Init(Managers.StatsManager statsManager, Flyes.Pool pool,Managers.AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.statsManager = statsManager;
        this.audioManager = audioManager;
    }

    

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        gfx = transform.Find("GFX");
    }

    private bool isDamaging = false;

    private void Start()
    {
        // Nothing moves until SetDirection gives a non-zero vector, even after a player is stored;
        // the force scales with the Speed stat.
        Observable.EveryFixedUpdate().Where(_=>targetDirection != Vector3.zero).
            Subscribe(_ =>
            {
                if (player != null)
                {
                    rb.AddForce((player.transform.position - transform.position).normalized *statsManager.Speed.Value);
                }
                else
                {
                    rb.AddForce(targetDirection * statsManager.Speed.Value); 
                }
            }).AddTo(this);

        // Limits hits to one per damageInterval: with 0.5, a hit at t=1.0 allows the next only
        // after t=1.5.
        Observable.EveryUpdate()
            .Where(x=>isDamaging)
            .Where(_=>player!=null)
            .Where(_ => Time.time > lastHitTime + damageInterval)
            .Subscribe(_ =>
            {
                lastHitTime = Time.time;
                DamagePlayer();

            })
            .AddTo(this);

        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_=>gameObject.activeInHierarchy)
            .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
            .Subscribe(collider =>
            {
                player = collider.GetComponent<PlayerStateBehaviour>();
                isDamaging = true;
                // The previous loop is stopped before a new one starts, so only one swarm sound
                // plays at a time.
                flySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                flySound= audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FlyCaller/FlyesAttracted", 
                    transform,null));
            }).AddTo(this);

        gameObject.OnTriggerExit2DAsObservable()
            .Where(_ => gameObject.activeInHierarchy)
            .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
            .Subscribe(collider =>
            {
                isDamaging = false;
                flySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                flySound = audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FlyCaller/FlyesFly", 
                    transform,null));
            }).AddTo(this);
        
    }

    private void DamagePlayer()
    {
       

        var damageData = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, false, player, StateReactionType.NonStopping);

        damageData.Owner = null;

        // Shake and hit sound happen only when damage lands; the attack sound plays on every tick.
        if (player.DealDamage(damageData).IsDamaged)
        {
            player.OnCameraShake.OnNext(cameraShakeParams);
            
            audioManager.Play(new  Models.FmodAudioData("Actors/Players/Hitting", 
                transform,null));
        }
        


        audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FlyCaller/FlyesAttack", 
            transform,null));


    }

    public void OnSpawned(Vector3 position,GameObject owner)
    {
        transform.position = position;
        flySound = audioManager.Play(new Models.FmodAudioData("Actors/Enemies/FlyCaller/FlyesFly", 
            transform,null));
        this.owner = owner;
        flyParticles.Play();
    }
    public void SetDirection(Vector2 direction)
    {
        targetDirection = direction;
    }

    private void OnDisable()
    {

        flySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void OnDespawned()
    {
        flyParticles.Stop();
        flySound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        disposable?.Clear();
        // Zeroing the direction stops the movement stream until SetDirection is called again.
        targetDirection = Vector3.zero;
        owner = null;
        player = null;
        isDamaging = false;
    }

    public class Pool:Custom.MyMonoPool<
            Vector3, GameObject,Flyes>
    {
        public override float LifeTime => Flyes.LifeTime;
    }
}
