/*
 * Trap that damages a trap-sensitive character on entry, shows an activated sprite while that
 * character stays inside, and destroys itself after maxUsageCount uses. While activated it ignores
 * other entries. When the actors collection empties on exit, the original sprite returns and the
 * trap rearms. Every triggering entry uses a charge, and the camera shakes only for a damaged
 * target tagged Player.
 */
using Custom;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

public class Thorn : Trap
{
    [SerializeField] private Sprite activatedSprite;
    [SerializeField] private int maxUsageCount = 3;
    [SerializeField] private const float damage = 15f;
    private SpriteRenderer spriteRenderer;
    private Sprite tempSprite;
    private ReactiveCollection<GameObject> actors = new();
    private bool isActivated;
    private int usageCount;
    private DamageData thornDamageData;
    private CameraManager cameraManager;
    private AudioManagerFmod audioManager;
    
    protected readonly (float strength, float duration) cameraShakeParams = (3f, 0.2f);

    [Inject]
    private void Init(CameraManager cameraManager, AudioManagerFmod audioManager)
    {
        this.cameraManager = cameraManager;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        tempSprite = spriteRenderer.sprite;
        thornDamageData = new DamageData(
            damage, 0, 0, ColorStorage.Effects.White,
            transform.position, true, null, this, 
            StateReactionType.OnlyStunCheck, default, true, this);
    }

    private void Start()
    {
        // Because the isActivated filter blocks other entries, the collection holds at most one
        // actor.
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => !isActivated)
            .Select(collider => collider.GetComponent<StateBehaviour>())
            .Where(x => x != null && x.IsTriggeredByTraps)
            .Subscribe(stateBehaviour =>
            {
                usageCount++;
                isActivated = true;
                actors.Add(stateBehaviour.gameObject);
                spriteRenderer.sprite = activatedSprite;

                audioManager.Play(new FmodAudioData("SFX/BushDamage", transform, null, 0f));
                
                // An undamaged target still uses up a charge. With maxUsageCount 3, the third
                // entry destroys the trap even if it dealt no damage.
                if (!stateBehaviour.DealDamage(thornDamageData).IsDamaged)
                {
                    if (usageCount == maxUsageCount)
                    {
                        Destroy(gameObject);
                    }
                    return;
                }
                stateBehaviour.ChangeState(stateBehaviour.DamageStateDefault);

                if (stateBehaviour.gameObject.tag == "Player")
                {
                    cameraManager.Shake(cameraShakeParams.strength, cameraShakeParams.duration, false);
                }
                
                if (usageCount == maxUsageCount)
                {
                    Destroy(gameObject);
                }
            })
            .AddTo(this);

        gameObject.OnTriggerExit2DAsObservable()
            .Where(x => actors.Contains(x.gameObject))
            .Subscribe(x => actors.Remove(x.gameObject))
            .AddTo(this);

        // The count drops to zero only through the exit handler, so the trap resets when the
        // triggering actor leaves.
        actors.ObserveCountChanged()
            .Where(x => x == 0)
            .Subscribe(_ =>
            {
                spriteRenderer.sprite = tempSprite;
                isActivated = false;
            })
            .AddTo(this);
    }
}
