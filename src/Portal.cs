/*
 * Shows or hides a portal by scaling it, and offers an interaction button while the player is
 * inside its circle trigger. Entering the trigger registers a button action that switches on the
 * portal's kind, and leaving it removes the action. ScalePortal turns the trigger off when
 * shrinking and pushes the direction into a stream. Every frame, that stream moves the scale 3
 * units per second toward 0 or 1.
 */
using Architecture;
using DG.Tweening;
using External.LeanLocalization.Scripts;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class Portal : MonoBehaviour
{
    private enum Kind
    {
        Forest, Swamp, Graveland
    }
    
    [SerializeField] private Kind kind;
    
    /// <summary>
    /// Each value replaces the previous per-frame stream through SelectManyLatest, so a new
    /// ScalePortal call takes over from an animation in progress.
    /// </summary>
    private readonly Subject<bool> scaleAnimationStream = new Subject<bool>();

    private CircleCollider2D interactionTrigger;

    private GameManager gameManager;
    private UIManager uiManager;

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
    }

    private void Awake()
    {
        interactionTrigger = GetComponentInChildren<CircleCollider2D>();
    }

    private void Start()
    {
        interactionTrigger.OnTriggerEnter2DAsObservable()
            .Where(x => x.tag == "Player")
            .Subscribe(a =>
            {
                uiManager.SetInteractionButtonAction(() =>
                {
                    switch (kind)
                    {
                     
                    }
                });
            })
            .AddTo(this);

        interactionTrigger.OnTriggerExit2DAsObservable()
            .Where(x => x.tag == "Player")
            .SelectTo(Unit.Default)
            .Subscribe(_ => uiManager.RemoveInteractionButtonAction())
            .AddTo(this);

        scaleAnimationStream.SelectManyLatest(isShowing => Observable.EveryUpdate().Select(_ => isShowing))
            .Where(isReduce => isReduce ? transform.localScale.x > 0 : transform.localScale.x <= 1)
            .Subscribe(isReduce =>
            {
                // At 60 fps one frame changes each axis by about 0.05, so a full grow or shrink
                // takes about a third of a second.
                float speed = Time.deltaTime * 3f;
                if (isReduce)
                {
                    transform.localScale = new Vector3(transform.localScale.x - speed, transform.localScale.y - speed,
                        transform.localScale.z - speed);
                    // Only x and y are tested, and the whole vector snaps to zero so no axis goes
                    // negative.
                    if (transform.localScale.x < 0 || transform.localScale.y < 0)
                        transform.localScale = Vector3.zero;
                }
                else
                {
                    transform.localScale = new Vector3(transform.localScale.x + speed, transform.localScale.y + speed,
                        transform.localScale.z + speed);
                    if (transform.localScale.x > 1 || transform.localScale.y > 1)
                        transform.localScale = Vector3.one;
                }
            })
            .AddTo(this);
    }

    public void ScalePortal(bool isReduce)
    {
        // With the trigger off during shrinking, no new interaction action is registered.
        interactionTrigger.enabled = !isReduce;
        scaleAnimationStream.OnNext(isReduce);
    }
}
