/*
 * Pooled splash that passes each trigger contact with a PlayerStateBehaviour, other than its
 * owner, to a callback given at spawn. OnSpawned places it, plays a random animation variant and
 * stores the owner and callback. The trigger subscription, made once in Start, reads those two
 * fields on every hit. OnDespawned resets rotations, and Despawn hands the splash back to the
 * injected pool.
 */
using System;
using Custom;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class EarthSplash : MonoBehaviour, IPoolable<Vector2, GameObject, Action<PlayerStateBehaviour>>
{
    [SerializeField] private Animator animator;
    
    private string[] animationNames = new[] {"Variant_1", "Variant_2"};

    /// <summary>
    /// The integer overload of Random.Range excludes the upper bound, so this picks index 0 or 1 of
    /// the two names.
    /// </summary>
    private string GetAnimationName => animationNames[UnityEngine.Random.Range(0, animationNames.Length)];
    
    private GameObject owner;
    private Action<PlayerStateBehaviour> onHit;

    [Inject] private Pool pool;
    
    private void Start()
    {
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(x => x.gameObject != owner)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null)
            .Subscribe(communicate =>
            {
                if (communicate == null)
                    return;

                onHit?.Invoke(communicate);
            })
            .AddTo(this);
    }

    public void OnSpawned(Vector2 position, GameObject owner, Action<PlayerStateBehaviour> onHit)
    {
        transform.position = position;
        animator.Play(GetAnimationName);
        this.onHit = onHit;
        this.owner = owner;
    }

    public void OnDespawned()
    {
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
    }

    public void Despawn()
    {
        pool.Despawn(this);
    }
    
    public class Pool : MyMonoPool<Vector2, GameObject, Action<PlayerStateBehaviour>, EarthSplash>
    {
    }
}
