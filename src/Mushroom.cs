/*
 * Trap that reacts to the first trap-sensitive character entering its trigger. It plays a prepare
 * animation, waits, then explodes once. The blast damages characters on the Player or Enemy layers
 * within its radius. Those actually damaged are pushed away and switched to their default damage
 * state, and the camera shakes if the target is the player. The mushroom is then destroyed shortly
 * afterwards.
 */
using System.Collections;
using System.Linq;
using Buffs;
using Models;
using Projectiles;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class Mushroom : Trap
{
    private Animator animator;
    private AudioSource audioSource;

    private float overlapRadius = 1f;
    private float explosionForce = 40f;
    private const float damage = 10f;
    private LayerMask attackLayer;
    private DamageData mushroomDamageData;
    private CameraManager cameraManager;

    [Inject]
    private void Init(CameraManager cameraManager)
    {
        this.cameraManager = cameraManager;
    }

    protected readonly (float strength, float duration) cameraShakeParams = (3f, 0.2f);

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        audioSource = GetComponent<AudioSource>();
        mushroomDamageData = new DamageData(
            damage, 0, 0, ColorStorage.Effects.White,
            transform.position, true, null, this, 
            StateReactionType.OnlyStunCheck, default, true, this);
    }

    private void Start()
    {
        attackLayer = LayerMask.GetMask("Player", "Enemy");
        // Take(1) ends the stream after the first qualifying entry, so the explosion coroutine
        // starts at most once per mushroom.
        gameObject.OnTriggerEnter2DAsObservable()
            .Select(x => x.GetComponent<StateBehaviour>())
            .Where(x => x != null && x.IsTriggeredByTraps)
            .Take(1)
            .Subscribe(_ =>
            {
                animator.Play(Animator.StringToHash("Prepare"));
                StartCoroutine(Explosion());
            })
            .AddTo(this);
    }

    private IEnumerator Explosion()
    {
        // There is a fixed 1.5 s gap between the prepare and attack animations. The overlap query
        // runs in the same frame the attack animation starts.
        yield return new WaitForSeconds(1.5f);
        animator.Play(Animator.StringToHash("Attack"));
        audioSource.Play();

        Physics2D.OverlapCircleAll(transform.position, overlapRadius, attackLayer)
            .Select(x => x.GetComponent<StateBehaviour>())
            .ForEach(stateBehaviour =>
            {
                if (stateBehaviour == null)
                    return;
                // Characters that report no damage get no force, state change or camera shake.
                if (!stateBehaviour.DealDamage(mushroomDamageData).IsDamaged)
                    return;
                stateBehaviour.Rigidbody.AddExplosionForce(explosionForce, transform.position, overlapRadius);
                stateBehaviour.ChangeState(stateBehaviour.DamageStateDefault);
                if (stateBehaviour.gameObject.tag == "Player")
                {
                    cameraManager.Shake(cameraShakeParams.strength, cameraShakeParams.duration, false);
                }
            });
        // The animation and sound get 0.5 s after the blast before the object is removed.
        Destroy(gameObject, 0.5f);
    }
}
