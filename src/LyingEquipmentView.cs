/*
 * Shows a piece of equipment lying in the world that a player can swap with their inventory. The
 * nested factory builds views either from existing equipment info or with a random modifier slot
 * or perk rolled for the player, and scales them from the sprite's pixels per unit. Triggering the
 * view fills the info panel. Acting on it exchanges it with the player's inventory, keeps the
 * first returned item here and drops the rest as new views at the player.
 */
using System;
using System.Linq;
using System.Reflection;
using Factories;
using KeyStorages;
using Models;
using Modifiers;
using Perks;
using UI.PopUp;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LyingEquipmentView : PlayerEquipmentView<PlayerEquipment>, IActionable
{
    public class Factory : PlaceholderFactory<LyingEquipmentView>,
        IFactory<PlayerEquipment, PlayerStateBehaviour, LyingEquipmentView>
    {
        private ModifierSlotFactory modifierSlotFactory;

        private PerkFactory perkFactory;

        public Factory(ModifierSlotFactory modifierSlotFactory, PerkFactory perkFactory)
        {
            this.modifierSlotFactory = modifierSlotFactory;
            this.perkFactory = perkFactory;
        }

        /// <summary>
        /// Shows the given info as it is, with no slot or perk rolled.
        /// </summary>
        public LyingEquipmentView Create(EquipmentInfo equipmentInfo)
        {
            var equipmentView = base.Create();
            equipmentView.Change(equipmentInfo);
            Scale(equipmentView);
            return equipmentView;
        }

        public LyingEquipmentView Create(PlayerEquipment equipment, PlayerStateBehaviour player)
        {
            var equipmentView = base.Create();
            equipmentView.Change(new EquipmentInfo(null, equipment));
            // GetRandomElement picks a slot from AllowedSlots. The checks below swap in a basic
            // slot when the rolled one cannot apply to this item or player, and at most one branch
            // runs.
            var randomSlotChoice = equipment.AllowedSlots.GetRandomElement();

            if (equipmentView.Equipment is Bow bow)
            {
                // A bow falls back to Shoot in two cases: it rolled PerfectShoot without both the
                // bow's and the player's perfect shot, or it rolled any slot other than Shoot
                // while its min and max charge times are equal.
                if ((randomSlotChoice == ModifierSlotKeyStorage.PerfectShoot &&
                     (!bow.HasPerfect || !player.HasPerfectShoot)) ||
                    (randomSlotChoice != ModifierSlotKeyStorage.Shoot &&
                     Mathf.Approximately(bow.MinChargeSeconds, bow.MaxChargeSeconds)))
                    randomSlotChoice = ModifierSlotKeyStorage.Shoot;
            }
            else if (equipmentView.Equipment is Shield)
            {
                if (randomSlotChoice == ModifierSlotKeyStorage.Parry && !player.HasPerfectBlock)
                    randomSlotChoice = ModifierSlotKeyStorage.Block;
            }
            else if (equipmentView.Equipment is Weapon weapon)
            {
                if (randomSlotChoice == ModifierSlotKeyStorage.PerfectAttack &&
                    (!weapon.HasPerfect || !player.HasPerfectAttack))
                {
                    randomSlotChoice = ModifierSlotKeyStorage.Attack;
                }
            }

            // Range(0, 2) returns 0 or 1, so a slot with an effect and a perk are each chosen half
            // the time.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                var slot = modifierSlotFactory.Create(randomSlotChoice, player.TriggersCollection);
                equipmentView.Slot = slot;
                // Every call scans the executing assembly for ExtendableEffect subclasses. The
                // effect is added at the view's Level and OnSlotChanged is then raised. An empty
                // scan leaves no valid index.
                var allEffects = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(Effects.Base.ExtendableEffect))).ToArray();
                var effectType = allEffects[UnityEngine.Random.Range(0, allEffects.Length)];
                slot.AddEffect(effectType, equipmentView.Level);
                equipmentView.OnSlotChanged.OnNext(Unit.Default);
            }
            else
            {
                // Equipment with no possible perks returns here unscaled, and Start's Show call
                // scales it later.
                if (equipmentView.Equipment.PossiblePerks.Length == 0) return equipmentView;
                var possiblePerks = equipmentView.Equipment.PossiblePerks;
                var perk =
                    perkFactory.Create(possiblePerks[UnityEngine.Random.Range(0, possiblePerks.Length)], equipmentView.Equipment.name, 1);

                equipmentView.Perk = perk;
            }

            Scale(equipmentView);
            return equipmentView;
        }
    }

    [SerializeField] private EquipInfoUi ui;

    public Subject<Transform> OnActed { get; } = new();

    private Factory equipmentFactory;

    [Inject]
    private void Init(Factory equipmentFactory)
    {
        this.equipmentFactory = equipmentFactory;
    }

    private void Awake()
    {
        // Entering the trigger refreshes the info panel for the triggering player.
        GetComponent<TriggeredObject>().OnTriggered.Subscribe(SetUi).AddTo(this);
    }

    public void SetUi(PlayerStateBehaviour player)
    {
        ui.SetUi(this);
        // Forces the layout to rebuild now so the panel has its new size in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ui.GetComponent<RectTransform>());
    }

    private void Start()
    {
        Show();
    }

    public void Act(GameObject actor)
    {
        if (!actor.TryGetComponent<PlayerStateBehaviour>(out var player)) return;
        // Observers hear about the act before the inventory exchange runs.
        OnActed.OnNext(transform);

        var equipmentInfo = player.Inventory.Exchange(EquipmentInfo);
        // If nothing is handed back, the item was simply taken, so the view hides itself.
        if (equipmentInfo.IsEmpty())
        {
            gameObject.SetActive(false);
            return;
        }

        var mainEquipment = equipmentInfo[0];
        Change(mainEquipment);
        Slot?.SetActive(false);

        foreach (var equipment in equipmentInfo)
        {
            // Entries that share the main item's data are skipped so the item shown here is not
            // dropped again.
            if (equipment.data == mainEquipment.data) continue;
            var lyingEquipmentView = equipmentFactory.Create(equipment);
            Drop(lyingEquipmentView.gameObject, player);
        }

        Scale(this);

        SetUi(player);
    }

    public void HoldedAct(GameObject actor)
    {
    }

    public override void Show()
    {
        base.Show();
        Scale(this);
    }

    private void Drop(GameObject item, PlayerStateBehaviour player)
    {
        item.transform.position = player.transform.position;
        // Each dropped item starts at the player and gets an impulse of 2.5 along the player's
        // last facing direction.
        item.GetComponent<Rigidbody2D>().AddForce(player.LastDirection.Value.normalized * 2.5f, ForceMode2D.Impulse);
    }

    private static void Scale(PlayerEquipmentView equipmentView)
    {
        if (equipmentView == null || equipmentView.Equipment == null) return;

        // The integer steps come first: pixelsPerUnit 100 gives 3200 / 100 = 32, then 3.2;
        // pixelsPerUnit 16 gives 512 / 100 = 5, then 0.5. Below 4 pixels per unit the result is 0.
        var scale = (int) equipmentView.Equipment.FrontSprite.pixelsPerUnit * 32 / 100 / 10f;

        equipmentView.transform.localScale = new Vector3(scale, scale, 1f);

        var children = equipmentView.transform.GetChildren().ToArray();
        // Each child gets 0.005 / scale, so its product with the parent scale is 0.005 whatever
        // the sprite. With scale 3.2 that is 0.0015625, and a zero scale makes it infinite.
        var scaleBuild = children.Select(x => 0.005f / scale).ToList();

        for (int i = 0; i < children.Length; i++)
        {
            var child = children[i];
            var currentScale = scaleBuild[i];
            child.localScale = new Vector3(currentScale, currentScale, currentScale);
        }
    }
}
