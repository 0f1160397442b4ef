/*
 * A pooled flying piece. On spawn it takes a sprite, plays blood particles, and picks a speed and
 * a heading within 25 degrees of the hit direction. While the heading is set and less time than
 * the curve's last key has passed, each physics step pushes the body and spins the sprite, both
 * scaled by timeCurve. Despawning clears time and heading, which halts that motion until the next
 * spawn.
 */
using System;
using System.Linq;
using Custom;
using FMODUnity;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public class EnemyFlinders : MonoBehaviour, IPoolable<Vector3, Vector3, Sprite>
{
    public class Pool : MyMonoPool<Vector3, Vector3, Sprite, EnemyFlinders>
    {
    }

    [SerializeField] private ParticleSystem bloodParticles;

    [SerializeField] private SpriteRenderer gfx;

    [SerializeField] private AnimationCurve timeCurve;

    private Rigidbody2D rb;

    private AudioManagerFmod audioManager;

    /// <summary>
    /// The length of the motion in seconds, taken from the curve's last key. A curve with no keys
    /// makes Last throw.
    /// </summary>
    private float Duration => timeCurve.keys.Last().time;

    private AudioContainer audioContainer;

    private Vector3 targetDirection;

    private float speed;

    private float time;

    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
    }

    private void Start()
    {
        var audioShot = new AudioShot(audioContainer.commonAudioSource, new[]
        {
            audioContainer.hitAudioSource.clip
        });

        Observable.EveryFixedUpdate()
            .Where(_ => targetDirection != Vector3.zero && time < Duration)
            .Subscribe(_ =>
            {
                // Force and spin both follow timeCurve at the elapsed time, so where the curve
                // reaches 0 the piece gets no push and no spin.
                rb.AddForce(targetDirection * speed * timeCurve.Evaluate(time));
                gfx.transform.Rotate(0, 0, speed * timeCurve.Evaluate(time));
                time += Time.fixedDeltaTime;
            }).AddTo(this);

        Observable.Interval(TimeSpan.FromSeconds(audioShot.audioClips.First().length + 0.1f))
            .Where(_ => targetDirection != Vector3.zero && time < Duration)
            .Subscribe(_ =>
            {
            }).AddTo(this);
    }

    public void OnDespawned()
    {
        time = 0;
        targetDirection = Vector3.zero;
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
    }

    public void OnSpawned(Vector3 position, Vector3 direction, Sprite sprite)
    {
        transform.position = position;
        // The int overload yields a whole number from 30 to 39.
        speed = UnityEngine.Random.Range(30, 40);
        gfx.sprite = sprite;
        bloodParticles.Play();

        var offsetY = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        var minOffsetY = offsetY - 25f;
        var maxOffsetY = offsetY + 25f;
        // Adding 90 degrees and taking (sin, -cos) gives (cos θ, sin θ) for the random angle θ. A
        // direction of (1, 0) with θ = 10 heads along about (0.985, 0.174).
        var randomPieceAngle =
            (UnityEngine.Random.Range(minOffsetY, maxOffsetY) + 90) * Mathf.Deg2Rad;
        targetDirection = new Vector3(Mathf.Sin(randomPieceAngle), -Mathf.Cos(randomPieceAngle));
    }
}
