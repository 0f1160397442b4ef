/*
 * Trap that fires lava projectiles at a trap-sensitive player inside its trigger. Entry stores the
 * player and restarts the recharge timer, and exit clears both. A per-frame check spawns a
 * projectile from the injected factory once the interval has elapsed and plays a spawn sound each
 * time. The pool hooks change no state.
 */
using Custom;
using Effects.Base;
using Effects.Concrete;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class LavaTrap : Trap, IPoolable<GameObject, LavaTrap.Pool>
{
    [SerializeField] private float interval;
    [SerializeField] private float projectileLifeTime;

    private bool playerInRadius;
    private float lastRechargeTime;
    private LavaProjectile.Factory projectileFactory;
    private AudioManagerFmod audioManager;

    private PlayerStateBehaviour player;

    [Inject]
    private void Init(LavaProjectile.Factory projectileFactory, AudioManagerFmod audioManager)
    {
        this.projectileFactory = projectileFactory;
        this.audioManager = audioManager;
    }
    
    private void Start()
    {
        gameObject.OnTriggerEnter2DAsObservable()
            .Select(x => x.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null && x.IsTriggeredByTraps)
            .Subscribe(player =>
            {
                this.player = player;
                // Resetting the timer on entry delays the first shot by a full interval instead of
                // firing at once.
                lastRechargeTime = Time.time;
                playerInRadius = true;
            })
            .AddTo(this);
        
        gameObject.OnTriggerExit2DAsObservable()
            .Select(x => x.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null)
            .Subscribe(_ =>
            {
                player = null;
                playerInRadius = false;
            })
            .AddTo(this);

        // The comparison is strict. With an interval of 2 and entry at t = 10, the first shot
        // comes on the first frame after t = 12.
        Observable.EveryUpdate()
            .Where(_ => playerInRadius && Time.time > lastRechargeTime + interval)
            .Subscribe(_ =>
            {
                lastRechargeTime = Time.time;
                // The shot starts at the trap position plus a random offset inside a unit circle
                // and aims from there at the player's current position.
                var projectileOffSet = (Vector2)transform.position + Random.insideUnitCircle;
                var newProjectile = projectileFactory.Create(projectileOffSet).GetComponent<LavaProjectile>();
                var direction = (Vector2)player.transform.position - projectileOffSet;
                audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/SpheresSpawn", transform, null, 0f));
                newProjectile.TargetPosition = player.transform.position;
                newProjectile.SetDirection(direction, projectileLifeTime, gameObject);
            })
            .AddTo(this);
    }

    public void OnDespawned()
    {
    }

    public void OnSpawned(GameObject p1, Pool p2)
    {
    }

    public class Pool : MyMonoPool<GameObject, Pool, LavaTrap>
    {
    }
}
