/*
 * A pooled expanding wave for the final boss. It is placed at a position and rotated to face a
 * direction. After delayForAttack seconds it shows particles, activates the outer collider and
 * grows it from its starting scale to endingScale with a DOTween sequence, then despawns when the
 * growth ends. A backup timer despawns it LifeTime seconds after the attack starts if the sequence
 * has not already done so. The outer trigger can damage the player at most once per spawn, and
 * only when the player lies in the arc between the leftSide and rightSide markers.
 */
using Communicate;
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FinalBossExpandableCircle : MonoBehaviour, IPoolable<Vector3, Vector2>
{
    [SerializeField]
    private float animationDuration = 0.6f;
    [SerializeField]
    private Ease ease = Ease.InCubic;
    [SerializeField]
    private float damage = 10f;

    [SerializeField]
    private Collider2D innerCollider;
    [SerializeField]
    private Collider2D outerCollider;
    [SerializeField]
    private Transform leftSide;
    [SerializeField]
    private Transform rightSide;
    [SerializeField]
    private GameObject particles;
    [SerializeField]
    private float delayForAttack;
    [SerializeField]
    private float endingScale;

    private PlayersManager playersManager;
    private Transform parent;
    private Pool selfPool;
    private AudioManagerFmod audioManager;

    /// <summary>
    /// Seconds after the attack starts at which the backup despawn fires.
    /// </summary>
    private const float LifeTime = 2f;
    private bool isOuter;
    private bool isInner;
    /// <summary>
    /// Cleared on the first player entry, before the angle test runs. An entry outside the arc
    /// therefore also uses up the one hit for this spawn.
    /// </summary>
    private bool canDamage;
    private float startScale;

    private EventInstance flySound;
    private Sequence scaleSequence;
    private System.IDisposable lifeTimer;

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
        // The collider's starting scale is captured once so that each spawn can reset to it.
        startScale = outerCollider.transform.localScale.x;
        outerCollider
            .OnTriggerEnter2DAsObservable()
            .Where(_ => canDamage)
            .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
            .Subscribe(_ =>
            {
                canDamage = false;

                // The cosines between the player's direction and each side marker must both be
                // non-negative. With sides at ±60° from forward, a player straight ahead gives 0.5
                // for both and is hit. A player straight behind gives −0.5 and is skipped.
                var aDirection = leftSide.transform.position - transform.position;
                var bDirection = rightSide.transform.position - transform.position;
                var cDirection = playersManager.Player.transform.position - transform.position;

                var aCos = Vector2.Dot(aDirection.normalized, cDirection.normalized);
                var bCos = Vector2.Dot(bDirection.normalized, cDirection.normalized);
                if (aCos < 0f || bCos < 0f) 
                    return;

                playersManager.Player.DealDamage(new DamageData(damage, 0, 0, Color.white, transform.position));
            })
            .AddTo(this);
    }

    public void OnSpawned(Vector3 position, Vector2 direction)
    {
        transform.position = position;
        isInner = false;
        isOuter = false;
        canDamage = true;

        // Converts the direction to degrees around z, so local x points along it. For example, (0,
        // 1) gives 90°.
        var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // A zero-duration tween snaps the collider back to its start scale. It stays hidden until
        // the attack begins.
        outerCollider.transform.DOScale(startScale, 0f);
        outerCollider.gameObject.SetActive(false);
        audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/WaveCast", transform, null, 0f, true));

        // The subscription is stored so the sequence's completion callback can cancel the backup
        // despawn.
        lifeTimer = Observable
            .Timer(System.TimeSpan.FromSeconds(delayForAttack))
            .First()
            .Do(_ =>
            {
                particles.gameObject.SetActive(true);
                outerCollider.gameObject.SetActive(true);
                audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/WaveSpawned", transform, null, 0f, true));
                flySound = audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/WaveFly", leftSide));
                scaleSequence = DOTween.Sequence()
                    .Append(outerCollider.transform.DOScale(endingScale, animationDuration)
                        .SetEase(ease))
                    .AppendCallback(() =>
                    {
                        lifeTimer?.Dispose();
                        selfPool.Despawn(this);
                    });
            })
            .Delay(System.TimeSpan.FromSeconds(LifeTime))
            .Subscribe(_ => 
            {
                selfPool.Despawn(this);
                scaleSequence?.Kill();
            })
            .AddTo(this);
    }

    /// <summary>
    /// Hides the particles and stops and releases the fly sound started at attack time.
    /// </summary>
    public void OnDespawned()
    {
        particles.gameObject.SetActive(false);
        flySound.stop(STOP_MODE.ALLOWFADEOUT);
        flySound.release();
    }

    public class Pool : MyMonoPool<Vector3, Vector2, FinalBossExpandableCircle> { }
}
