/*
 * Drives a pooled laser beam for the Lykho boss. On spawn it aims straight at the player and shows
 * only sparks for a short charge, then turns on its collider, beam sprites and looping sound.
 * While active it sticks to a parent transform, either steers toward the player or spins freely,
 * and damages a player standing in it on entry and at fixed intervals. It also draws Lykho in
 * front of or behind itself depending on its angle. It despawns itself a set time after spawn, and
 * despawning restores Lykho's sorting and stops the sound.
 */
using System;
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class LykhoLaserBeam : MonoBehaviour, IPoolable<Vector3, Transform, Actors.Enemies.Bosses.Lykho>
{
    [SerializeField] private GameObject sparks;
    [SerializeField] private GameObject root;
    [SerializeField] private Collider2D collider;
    [SerializeField] private Rigidbody2D rigidbody;
    [SerializeField] private float smallLaserLifetime = .3f;
    [SerializeField] private float damageInterval = .7f;
    [SerializeField] private float damage = 10f;
    [SerializeField] private Transform soundPosition;

    [SerializeField] private float delayForRotation = .3f;
    [SerializeField] private float rotationSpeedFirstPhase = 3f;
    [SerializeField] private float rotationSpeedSecondPhase = 6f;
    /// <summary>
    /// Both limits clamp the Rigidbody2D angular velocity, in degrees per second: the first during
    /// free spinning, the second during steering toward the player.
    /// </summary>
    [SerializeField] private float maxAngularRotationSpeed = 300f;
    [SerializeField] private float maxRotationSpeed = 1f;
    [SerializeField] private float rotationTime = 5f;
    [SerializeField] private float additionalRotationTime = 2f;

    private const int backgroundIndex = 0;
    private const int foregroundIndex = 1;
    /// <summary>
    /// Local Z angles strictly between these two values put Lykho on the foreground layer; for
    /// example 90 does, while 10 or 270 do not.
    /// </summary>
    private const int startAngle = 25;
    private const int endAngle = 200;
    private const string lykhoSortingLayer = "Foreground";

    public float SmallLaserLifetime => smallLaserLifetime;

    private PlayersManager playersManager;
    private Actors.Enemies.Bosses.Lykho lykho;

    private float spawnTime;
    private bool isEnabled;
    private bool isRotatingAngular;
    /// <summary>
    /// Cleared on each player entry and set back one damage interval after any entry or exit, so
    /// the periodic tick cannot land right after the entry hit.
    /// </summary>
    private bool canAttack = true;
    /// <summary>
    /// Saved in OnSpawned. The per-frame check restores only the layer, using order 0, while
    /// OnDespawned restores both layer and order.
    /// </summary>
    private string defaultLykhoSortingLayer;
    private int defaultLykhoSortingLayerOrder;
    private PlayerStateBehaviour collidedPlayer;
    private Transform parent;
    private LykhoLaserBeam.Pool selfPool;
    private AudioManagerFmod audioManager;
    private EventInstance beamSound;

    [Inject]
    private void Init(PlayersManager playersManager, LykhoLaserBeam.Pool selfPool, AudioManagerFmod audioManager)
    {
        this.playersManager = playersManager;
        this.selfPool = selfPool;
        this.audioManager = audioManager;
    }

    /// <summary>
    /// Every behaviour runs through streams created once here and bound to this object's lifetime,
    /// so they persist across pool reuse and are gated by fields that OnSpawned and OnDespawned
    /// set.
    /// </summary>
    private void Awake()
    {
        Observable.EveryUpdate()
            .Where(_ => lykho != null)
            .Subscribe(_ =>
            {
                // eulerAngles.z lies in 0 to 360, so the range test needs no wrapping.
                float angle = transform.localRotation.eulerAngles.z;

                if (angle > startAngle && angle < endAngle)
                {
                    lykho.SortingGroup.sortingOrder = foregroundIndex;
                    lykho.SortingGroup.sortingLayerName = lykhoSortingLayer;
                }
                else
                {
                    lykho.SortingGroup.sortingOrder = backgroundIndex;
                    lykho.SortingGroup.sortingLayerName = defaultLykhoSortingLayer;
                }
            })
            .AddTo(this);

        // The interval length is read once here, so a later change to damageInterval does not
        // change the tick rate.
        Observable.Interval(TimeSpan.FromSeconds(damageInterval))
            .Where(_ => canAttack && collidedPlayer != null)
            .Subscribe(_ =>
            {
                collidedPlayer.DealDamage(new DamageData(damage, 0, 0, ColorStorage.UI.White, transform.position));
                audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/LaserBeamDamage", collidedPlayer.transform));
            })
            .AddTo(this);

        // Entry stores the player and deals damage at once, and exit clears the player. Both
        // events re-arm canAttack one damage interval later, so with the default .7 an entry at
        // t=0 hits at 0 and ticks are blocked until about .7.
        Observable.Merge(
                gameObject.OnTriggerEnter2DAsObservable().Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                    .Select(x => (x.GetComponent<PlayerStateBehaviour>(), true)),
                gameObject.OnTriggerExit2DAsObservable().Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                    .Select(x => (x.GetComponent<PlayerStateBehaviour>(), false)))
            .Do(tuple =>
            {
                collidedPlayer = tuple.Item2 ? tuple.Item1 : null;
                if (collidedPlayer != null)
                {
                    canAttack = false;
                    tuple.Item1.DealDamage(new DamageData(damage, 0, 0, ColorStorage.UI.White, transform.position));
                    audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/LaserBeamDamage", collidedPlayer.transform));
                }
            })
            .Delay(TimeSpan.FromSeconds(damageInterval))
            .Subscribe(_ => canAttack = true)
            .AddTo(this);

        // Each frame the beam is snapped to its parent's position. Steering is skipped while a
        // player is inside, which leaves the angular velocity as this code last set it, so the
        // beam keeps turning at that rate.
        Observable.EveryUpdate().Where(_ => parent != null).Do(_ => transform.position = parent.transform.position)
            .Where(_ => isEnabled && collidedPlayer == null).Subscribe(_ =>
            {
                if (isRotatingAngular)
                {
                    // Accelerates in a single fixed direction, whose sign OnDespawned may flip for
                    // the next use.
                    rigidbody.angularVelocity += rotationSpeedSecondPhase * Time.deltaTime;

                    rigidbody.angularVelocity = Mathf.Clamp(
                        rigidbody.angularVelocity,
                        -maxAngularRotationSpeed,
                        maxAngularRotationSpeed
                    );
                }
                else
                {
                    RotateTowardsPlayer(false);
                }
            }).AddTo(this);

        // spawnTime is set at spawn, before the charge delay, so with the defaults the beam
        // charges for .3 s and is active for 4.7 s. Each SetRotatingAmgular(true) call pushes this
        // deadline back.
        Observable.EveryUpdate()
            .Where(_ => isEnabled)
            .Where(_ => Time.time >= spawnTime + rotationTime)
            .Subscribe(_ =>
            {
                selfPool.Despawn(this);
                isEnabled = false;
            })
            .AddTo(this);
    }

    /// <summary>
    /// Finds the world angle from the beam to the player with Atan2. Instant mode sets that angle
    /// as the local rotation. Otherwise it only nudges the angular velocity toward the target by
    /// rotationSpeedFirstPhase per second, using the sign of the shortest difference, and clamps
    /// the result to maxRotationSpeed.
    /// </summary>
    private void RotateTowardsPlayer(bool isInstant = true)
    {
        Vector3 vectorToTarget = (playersManager.Player.transform.position - transform.position).normalized;
        float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;

        if (isInstant)
        {
            transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        else
        {
            float transformAngle = Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
            // DeltaAngle wraps the difference into -180 to 180, so facing 170 with the target at
            // -170 gives +20 and the beam turns the short way, through 180.
            float rotationAmount = Mathf.Sign(Mathf.DeltaAngle(transformAngle, angle)) * rotationSpeedFirstPhase * Time.deltaTime;
            
            rigidbody.angularVelocity += rotationAmount;

            rigidbody.angularVelocity = Mathf.Clamp(
                rigidbody.angularVelocity,
                -maxRotationSpeed,
                maxRotationSpeed
            );
        }
    }
    
    /// <summary>
    /// The Lykho passed in must have a SortingGroup, whose current layer and order are saved here
    /// before being changed.
    /// </summary>
    public void OnSpawned(Vector3 position, Transform parent, Actors.Enemies.Bosses.Lykho lykho)
    {
        this.lykho = lykho;
        defaultLykhoSortingLayer = lykho.SortingGroup.sortingLayerName;
        defaultLykhoSortingLayerOrder = lykho.SortingGroup.sortingOrder;

        // Collider and beam sprites stay off during the charge delay, so only the sparks show and
        // nothing is hit.
        collider.enabled = false;

        foreach (Transform sprite in root.transform)
        {
            sprite.gameObject.SetActive(false);
        }

        sparks.SetActive(true);
        
        this.parent = parent;
        transform.position = position;
        RotateTowardsPlayer();

        audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/LaserBeamCast", root.transform));
        
        // Once the charge delay ends, the beam becomes active; isEnabled gates steering, spinning
        // and the despawn check.
        Observable.Timer(TimeSpan.FromSeconds(smallLaserLifetime)).First().Subscribe(_ =>
        {
            collider.enabled = true;
            
            foreach (Transform sprite in root.transform)
            {
                sprite.gameObject.SetActive(true);
            }

            isEnabled = true;

            beamSound = audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/LaserBeam", soundPosition));
        }).AddTo(this);

        spawnTime = Time.time;
        lykho.SortingGroup.sortingLayerName = lykhoSortingLayer;
    }

    /// <summary>
    /// Clearing lykho stops the per-frame sorting update, and zeroing the angular velocity keeps
    /// the next use from starting with leftover spin.
    /// </summary>
    public void OnDespawned()
    {
        isEnabled = false;
        lykho.SortingGroup.sortingLayerName = defaultLykhoSortingLayer;
        lykho.SortingGroup.sortingOrder = defaultLykhoSortingLayerOrder;
        lykho = null;
        rigidbody.angularVelocity = 0;

        beamSound.stop(STOP_MODE.ALLOWFADEOUT);
        beamSound.release();

        // The flip is stored in the serialized field itself, so each later use has an even chance
        // of spinning either way.
        if (UnityEngine.Random.value > .5f)
        {
            rotationSpeedSecondPhase = -rotationSpeedSecondPhase;
        }
        
        foreach (Transform sprite in root.transform)
        {
            sprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches between steering toward the player and free spinning. Every call with true extends
    /// the despawn deadline by additionalRotationTime.
    /// </summary>
    public void SetRotatingAmgular(bool value)
    {
        isRotatingAngular = value;

        if (value)
        {
            spawnTime += additionalRotationTime;
        }
    }

    public class Pool : MyMonoPool<Vector3, Transform, Actors.Enemies.Bosses.Lykho, LykhoLaserBeam>
    {
    }
}
