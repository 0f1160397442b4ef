/*
 * Claims the player as its touched usable object on trigger stay, releases the claim on exit, and
 * raises OnUse when the player presses action while touching it and the component is enabled.
 * Unlike TriggeredObject it has no Show or Hide and no graphics check, and it keeps the current
 * player in a ReactiveProperty that drives the input subscription.
 */
using System;
using Extensions;
using System.Linq;
using TypeReferences;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

public class UsableObject : Usable
{
    [SerializeField]
    private TypeReference[] triggerTypes = new[] { new TypeReference(typeof(PlayerStateBehaviour)) };

    public Subject<PlayerStateBehaviour> OnTriggered = new Subject<PlayerStateBehaviour>();
    
    public Subject<PlayerStateBehaviour> OnTriggerExit =  new Subject<PlayerStateBehaviour>();

    public Subject<PlayerStateBehaviour> OnUse = new Subject<PlayerStateBehaviour>();

    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    private void Awake()
    {
        // The player touching the object (one usable at a time, as a TriggeredObject takes it), leaving it, and using it
        // with the action button while touching it.
        gameObject.OnTriggerStay2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player.TouchedUsableObject == null || player.TouchedUsableObject.enabled == false ||
                             player.TouchedUsableObject.gameObject.activeInHierarchy == false)
            .Subscribe(player =>
            {
                player.TouchedUsableObject = this;
                this.player.Value = player;
                OnTriggered.OnNext(player);
            })
            .AddTo(this);

        gameObject.OnTriggerExit2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Subscribe(player =>
            {
                // Leaving sets player to null, which ends the input subscription below.
                player.TouchedUsableObject = null;
                this.player.Value = null;
                OnTriggerExit.OnNext(player);
            })
            .AddTo(this);

        // SelectManyLatest drops the previous player's input when the value changes; Skip(1)
        // ignores the first value emitted on subscription, so only later true values count as
        // presses.
        player.SelectManyLatest(x => x == null
                ? Observable.Empty<PlayerStateBehaviour>()
                : x.PlayerInputManager.Action.Skip(1).Where(b => b).Select(_ => x))
            .Where(_ => enabled)
            .Subscribe(OnUse.OnNext)
            .AddTo(this);
    }
    
    private bool IsTriggeredBy(Collider2D collider)
    {
        // A disabled component ignores every contact; any configured type on the collider
        // qualifies.
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }

    public GameObject GameObject => gameObject;
    public bool Enabled => enabled;
}
