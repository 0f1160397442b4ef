/*
 * Makes an object usable once the player stands in its HighlightedObject trigger: entering records
 * the player and shows the button hint, leaving clears both, and a later press of the player's
 * action input runs Act. Act forwards to the IActionable on the same GameObject and, for one-time
 * objects, marks it used so the trigger and input paths stop reacting. The player ReactiveProperty
 * is the shared state that links trigger events to input.
 */
using System;
using Extensions;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(HighlightedObject))]
public class ActionedObject : MonoBehaviour
{
    /// <summary>
    /// When true, the first Act retires the object for good; when false it can be used again on
    /// every press.
    /// </summary>
    [SerializeField] private bool isOneTimeActive = true;

    [SerializeField] protected ButtonHint buttonHint;

    protected HighlightedObject highlightedObject;

    protected IActionable actionableObject;

    protected bool isUsed;

    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    private IDisposable serialDisposable;

    public ButtonHint ButtonHint => buttonHint;

    protected void Awake()
    {
        highlightedObject = GetComponent<HighlightedObject>();
        actionableObject = GetComponent<IActionable>();

        serialDisposable = new SerialDisposable();
    }

    protected virtual void Start()
    {
        highlightedObject.OnTriggered
            .Where(_ => isUsed == false)
            .Subscribe(player =>
            {
                this.player.Value = player;
                SetVisibleHints(true);
            }).AddTo(this);

        highlightedObject.OnTriggerExit
            .Subscribe(player =>
            {
                this.player.Value = null;
                SetVisibleHints(false);
            }).AddTo(this);

        // Each new player value swaps the input subscription, so after exit (null) presses are
        // ignored. Skip(1) drops the first value emitted after each subscription, so only values
        // arriving while the player stays, and only true ones, count as presses.
        player.SelectManyLatest(x =>
            {
                if (x == null)
                {
                    return Observable.Empty<PlayerStateBehaviour>();
                }

                return x.PlayerInputManager.Action.Skip(1)
                    .Where(b => b).
                    Select(_ => x);
            })
            .Where(x => x != null && isUsed == false)
            .Subscribe(player =>
            {
                Act(player.gameObject);
                player.OnObjectAction.OnNext(actionableObject);
            }).AddTo(this);
    }

    protected void SetVisibleHints(bool status)
    {
        if (buttonHint != null)
        {
            buttonHint.SetVisible(status);
        }
    }
    
    public void EnableUse(bool status)
    {
        highlightedObject.enabled = status;
        SetVisibleHints(status);
    }

    /// <summary>
    /// Re-enabling the object brings the trigger back only while it is unused, so a spent one-time
    /// object stays inert.
    /// </summary>
    private void OnEnable()
    {
        if(!isUsed)
        {
            highlightedObject.enabled = true;
        }
    }

    private void OnDisable()
    {
        highlightedObject.enabled = false;
    }
    
    public void SetUsed()
    {
        isUsed = true;
    }
    
    public void SetPlayer(PlayerStateBehaviour player)
    {
        this.player.Value = player;
    }
    
    public void Act(GameObject actor, bool isHolded = false)
    {
        if (isOneTimeActive)
        {
            isUsed = true;
            highlightedObject.Hide();
            highlightedObject.enabled = false;
            SetVisibleHints(false);
            
            if(player.Value != null)
            {
                player.Value.TouchedUsableObject = null;
            }
        }

        if (isHolded)
        {
            actionableObject.HoldedAct(actor);
            return;
        }
        actionableObject.Act(actor);
    }
}
