/*
 * Lets a player with the take-trap buff act on an intact iron trap by standing in its trigger and
 * pressing the action input. Trigger-stay stores the player in a reactive property, shows the
 * button hint and adds an outline, and trigger-exit clears all three. A third stream follows the
 * stored player's action input and forwards each press to that player's object-action stream, with
 * this component as the payload. The trap's broken flag gates both the display and the action.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class IronTrapTaker : MonoBehaviour, IActionable
{
    [SerializeField] private TriggeredObject trigger;
    [SerializeField] private IronTrap trap;
    [SerializeField] private SpriteRenderer gfx;

    [SerializeField] private TypeReferences.TypeReference[] triggerTypes =
        { new(typeof(PlayerStateBehaviour), false) };

    [SerializeField] private TrapButtonHint buttonHint;
    private ReactiveProperty<PlayerStateBehaviour> player = new();

    public IronTrap Trap => trap;

    private void Start()
    {
        // Stay fires on every physics step while the collider remains inside, so this block
        // repeats. Show's name check keeps the outline from stacking.
        gameObject.OnTriggerStay2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player.BuffManager.Buffs.ContainsKey(typeof(Buffs.TakeTrapBuff)))
            .Where(_ => gameObject.activeInHierarchy)
            .Where(_ => !trap.IsBroken)
            .Subscribe(player =>
            {
                this.player.Value = player;
                SetVisibleHints(true);
                player.TouchedUsableObject = trigger;
                Show(player);
            })
            .AddTo(this);

        gameObject.OnTriggerExit2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Subscribe(player =>
            {
                player.TouchedUsableObject = null;
                this.player.Value = null;
                SetVisibleHints(false);
                Hide();
            })
            .AddTo(this);

        // SelectManyLatest drops the previous player's input subscription whenever the property
        // changes, so nothing is forwarded after exit sets it to null. Only true values of Action
        // count as presses.
        this.player.SelectManyLatest(x =>
                x == null ? Observable.Empty<PlayerStateBehaviour>() : x.PlayerInputManager.Action.Where(b => b)
                    .Select(_ => x))
            .Where(_ => !trap.IsBroken)
            .Where(x => x)
            .Subscribe(player => { Act(player); })
            .AddTo(this);

        CreateHints();
    }

    private void SetVisibleHints(bool status)
    {
        buttonHint.SetVisible(status);
    }

    private void CreateHints()
    {
        var bounds = gfx.bounds;
        var pos = bounds.center;
        pos.y = bounds.max.y;
        pos.z = -5f;

        buttonHint.transform.SetParent(transform);
        buttonHint.transform.position = pos;

        buttonHint.SetVisible(false);
    }

    private void Show(PlayerStateBehaviour player)
    {
        Material material;
        // The outline is appended only if no shared material's name already contains it and the
        // player's resource table supplies one. That material is recoloured before it is added.
        if (!gfx.sharedMaterials.Any(x => x != null && x.name.Contains("OutlineMaterial")) &&
            player.ResourcesManager.Materials.TryGetValue("OutlineMaterial", out material))
        {
            material.color = ColorStorage.Effects.Eletricity.Ui;
            gfx.materials = gfx.materials.Append(material).ToArray();
        }
    }

    private void Hide()
    {
        gfx.materials = gfx.materials.Where(x => !x.name.Contains("OutlineMaterial")).ToArray();
    }

    public void Act(PlayerStateBehaviour player)
    {
        player.OnObjectAction.OnNext(this);
    }

    private bool IsTriggeredBy(Collider2D collider)
    {
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }

    public void Act(GameObject actor)
    {
    }
}
