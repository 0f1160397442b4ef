/*
 * A pooled hazard zone for the final boss that is placed facing left or right and stays harmless
 * for lifeTimeForDamage seconds. It then enables its collider for lifeTimeAfterDamage seconds and
 * despawns itself through the injected pool. While active, a player who enters is hit at once and
 * then on a repeating interval. Trigger events write collidedPlayer and canAttack, and a timer
 * started in Awake reads them to decide each repeat hit. A different FMOD event plays for each
 * phase: spawned, active and disabled.
 */
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FinalBossDamageArea : MonoBehaviour, IPoolable<Vector3, bool>
{
    /// <summary>
    /// Seconds from spawn until the collider is enabled; the area cannot deal damage during this
    /// time.
    /// </summary>
    [SerializeField]
    private float lifeTimeForDamage = 2f;
    /// <summary>
    /// Seconds the collider stays enabled before the area despawns.
    /// </summary>
    [SerializeField]
    private float lifeTimeAfterDamage = 3f;
    [SerializeField]
    private float damageInterval = 0.7f;
    [SerializeField]
    private float damage = 10f;
    [SerializeField]
    private float leftOffset = 0.6f;

    [SerializeField]
    private Collider2D collider;

    private EventInstance spawnedSound;
    private EventInstance activeSound;
    private bool canAttack = true;

    private PlayersManager playersManager;
    private AudioManagerFmod audioManager;
    private float spawnTime;
    private bool isRotatingAngular;
    /// <summary>
    /// Player currently inside the area; any player leaving sets it back to null.
    /// </summary>
    private PlayerStateBehaviour collidedPlayer;
    private Transform parent;
    private Pool selfPool;

    /// <summary>
    /// Total seconds from spawn to despawn; the defaults give 2 + 3 = 5.
    /// </summary>
    public float LifeTime => lifeTimeForDamage + lifeTimeAfterDamage;


    [Inject]
    private void Init(
        PlayersManager playersManager,
        Pool selfPool,
        AudioManagerFmod audioManager)
    {
        this.playersManager = playersManager;
        this.selfPool = selfPool;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        // This timer starts in Awake and ticks every damageInterval seconds, not in step with the
        // player's entry.
        Observable
            .Interval(System.TimeSpan.FromSeconds(damageInterval))
            .Where(_ => canAttack && collidedPlayer != null)
            .Subscribe(_ =>
            {
                collidedPlayer.DealDamage(new DamageData(damage, 0, 0, ColorStorage.UI.White, transform.position));
            })
            .AddTo(this);

        // Enter and exit events are merged into (player, entered) pairs, so a single Do step
        // handles both.
        this.gameObject
            .OnTriggerEnter2DAsObservable()
            .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
            .Select(x => (x.GetComponent<PlayerStateBehaviour>(), true))
            .Merge(
                this.gameObject
                .OnTriggerExit2DAsObservable()
                .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                .Select(x => (x.GetComponent<PlayerStateBehaviour>(), false)))
            .Do(tuple => {
                collidedPlayer = tuple.Item2 ? tuple.Item1 : null;
                if (!tuple.Item2) return;
                // Blocks the interval hit until damageInterval passes after the entry hit. With
                // the 0.7 default, an entry at 0.3s hits at once, the tick at 0.7s is skipped
                // because canAttack returns only at 1.0s, and the next hit lands at 1.4s.
                canAttack = false;
                tuple.Item1.DealDamage(new DamageData(damage, 0, 0, ColorStorage.UI.White, transform.position));
                })
            .Delay(System.TimeSpan.FromSeconds(damageInterval))
            .Subscribe(_ => canAttack = true)
            .AddTo(this);
    }

    public void OnSpawned(Vector3 position, bool isRight)
    {
        // A negative x scale mirrors the area for the left-facing case.
        var side = isRight ? 1 : -1;
        transform.localScale = new Vector3(side, 1f);

        collider.enabled = false;
        if (!isRight)
            position.x -= leftOffset;
        transform.position = position;
        // Stops and releases any spawn sound still held from an earlier use before starting a new
        // one.
        spawnedSound.stop(STOP_MODE.ALLOWFADEOUT);
        spawnedSound.release();
        spawnedSound = audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/DamageFieldSpawned", transform));
        // The timer fires once after the harmless phase and swaps the sound and enables the
        // collider; Delay then adds the active phase before shutdown.
        Observable
            .Timer(System.TimeSpan.FromSeconds(lifeTimeForDamage))
            .First()
            .Do(_ =>
            {
                spawnedSound.stop(STOP_MODE.ALLOWFADEOUT);
                spawnedSound.release();
                activeSound = audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/DamageFieldActive", transform));
                collider.enabled = true;
            })
            .Delay(System.TimeSpan.FromSeconds(lifeTimeAfterDamage))
            .Subscribe(_ =>
            {
                collider.enabled = false;
                activeSound.stop(STOP_MODE.ALLOWFADEOUT);
                activeSound.release();
                audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/DamageFieldDisabled", transform));
                selfPool.Despawn(this);
            })
            .AddTo(this);
        spawnTime = Time.time;
    }

    public void OnDespawned()
    {
    }

    public class Pool : MyMonoPool<Vector3, bool, FinalBossDamageArea>
    {
    }
}
