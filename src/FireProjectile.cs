/*
 * Gives a pooled projectile a fire effect that it applies to every StateBehaviour it touches, and
 * optional steering toward the nearest collider in a layer. The effect is checked when each
 * contact happens, so one assigned after spawning still counts. OnDespawned clears the effect and
 * stops any steering.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FireProjectile : MonoBehaviour, IPoolable<Vector3, GameObject>
{
    public Effects.Base.Effect fireEffect;
    public Rigidbody2D Rigidbody2D { get; private set; }
    private Managers.AudioManagerFmod audioManager;
    private Managers.ResourcesManager resourcesManager;
    /// <summary>
    /// Assigning a new Disposable disposes the previous one, so calling ApplyMagnetic again
    /// replaces the steering instead of stacking a second one.
    /// </summary>
    private readonly SerialDisposable magneticSubscription = new SerialDisposable();

    [Inject]
    private void Init(Managers.AudioManagerFmod audioManager,Managers.ResourcesManager resourcesManager)
    {
        this.audioManager = audioManager;
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        Rigidbody2D = GetComponent<Rigidbody2D>();
        magneticSubscription.AddTo(this);
    }

    private void Start()
    {
        
        audioManager.Play(new Models.FmodAudioData("SFX/Fire", transform,null));

        gameObject.OnTriggerEnter2DAsObservable().Select(x => x.GetComponent<StateBehaviour>())
            .Where(x => x != null)
            .Where(_ => fireEffect != null)
            .Subscribe(x => x.AddEffect(fireEffect))
            .AddTo(this);
    }

    public void ApplyMagnetic(float force, float radius, string mask)
    {
        Debug.LogError($"ApplyMagnetic!");
        
        magneticSubscription.Disposable = Observable.EveryFixedUpdate().Subscribe(_ =>
        {
            // Picks the closest collider in the mask and overwrites the velocity every physics
            // step, so steering overrides any earlier motion until despawn.
            var collider = Physics2D.OverlapCircleAll(transform.position, radius,LayerMask.GetMask(mask)).OrderBy(x=>Vector2.Distance(transform.position,x.transform.position)).FirstOrDefault();

            if (collider == null)
            {

                return;
            }
            Debug.LogWarning($"MoveTowardsEnemy!");


            var dir = collider.transform.position - transform.position;

            Rigidbody2D.velocity = dir.normalized.ToVector2() * force;
        });
    }

    public void OnDespawned()
    {
        fireEffect = null;
        magneticSubscription.Disposable = null;
    }

    public void OnSpawned(Vector3 position, GameObject parent)
    {
        transform.position = position;
        // If the parent is null, the current parent is kept.
        if (parent)
        {
            transform.parent = parent.transform;
        }
    }


    public class Pool : Custom.MyMonoPool<Vector3, GameObject, FireProjectile>
    {
    }
}
