/*
 * Turns 2D trigger contacts into player enter and exit events for subclasses and listeners. A
 * contact counts only while the component is enabled and the collider has one of the triggerTypes.
 * Entering also requires that the player has no active touched usable object, so only one object
 * is claimed at a time, and that the player's AdaptiveGfx child is active.
 */
using System;
using System.Linq;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public abstract class TriggeredObject : Usable
{
    [SerializeField]
    private TypeReference[] triggerTypes = new[] { new TypeReference(typeof(PlayerStateBehaviour)) };

    public Subject<PlayerStateBehaviour> OnTriggered = new Subject<PlayerStateBehaviour>();
    public Subject<PlayerStateBehaviour> OnTriggerExit = new Subject<PlayerStateBehaviour>();

    private PlayerStateBehaviour playerStateBehaviour;
    
    public abstract void Show();
    public abstract void Hide();

    protected virtual void Awake()
    {
        // Because the claim is set to this object, later stay frames fail the claim check, so
        // OnTriggered fires once per visit unless the claim is released or the object is disabled.
        gameObject
            .OnTriggerStay2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player =>
                player.TouchedUsableObject == null || player.TouchedUsableObject.enabled == false ||
                player.TouchedUsableObject.gameObject.activeInHierarchy == false)
            .Where(player => gameObject.activeInHierarchy && PlayerGFXEnabled(player))
            .Subscribe(player =>
            {
                playerStateBehaviour = player;
                player.TouchedUsableObject = this;
                OnTriggered.OnNext(player);
                Show();
            })
            .AddTo(this);

        gameObject
            .OnTriggerExit2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Subscribe(player =>
            {
                player.TouchedUsableObject = null;
                OnTriggerExit.OnNext(player);
                Hide();
            })
            .AddTo(this);
    }

    private void OnDestroy()
    {
        // Only the last player recorded on entry is released and sent an exit event, so listeners
        // hide their UI when the object is destroyed.
        if (playerStateBehaviour == null)
        {
            return;
        }
        
        playerStateBehaviour.TouchedUsableObject = null;
        OnTriggerExit.OnNext(playerStateBehaviour);
    }

    private bool PlayerGFXEnabled(PlayerStateBehaviour player)
    {
        return player.transform.Find("AdaptiveGfx").gameObject.activeInHierarchy;
    }

    private bool IsTriggeredBy(Collider2D collider)
    {
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }

    public GameObject GameObject => gameObject;
    public bool Enabled => enabled;
}
