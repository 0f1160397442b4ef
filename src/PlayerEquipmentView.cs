/*
 * Base for every equipment view the player can hold. It owns the level, an optional modifier slot
 * and an optional perk, and packs them with the equipment into save data. Load rebuilds slot and
 * perk from save data. The generic subclass binds a typed equipment asset, and its Change sets
 * sprite, perk, slot and level from new equipment info. Show and Hide only toggle the game object
 * here and subclasses extend them.
 */
using Managers;
using Modifiers;
using System;
using UniRx;
using UnityEngine;
using Zenject;
using Unit = UniRx.Unit;

public abstract class PlayerEquipmentView : MonoBehaviour, IModifiable
{
    public Subject<Unit> OnSlotChanged { get; set; } = new Subject<Unit>();
    public Subject<Unit> OnLevelUp = new Subject<Unit>();

    /// <summary>
    /// Starts at 1; per-level bonuses in subclasses scale with Level - 1.
    /// </summary>
    public int Level { get; set; } = 1;

    [SerializeField] protected SpriteRenderer frontImage;

    protected ModifierSlotFactory slotFactory;
    protected Factories.PerkFactory perkFactory;
    protected ResourcesManager resourcesManager;
    protected PlayersManager playersManager;
    public bool NeedCreatePerk = true;
   
    /// <summary>
    /// Levels left out of save data: EquipmentData stores Level minus this value.
    /// </summary>
    public int AdditionalLevel = 0;
    public abstract Type EquipmentType { get; }
    public abstract PlayerEquipment Equipment { get; }

 

    public abstract void Change(Models.EquipmentInfo newEquipmentInfo);

    [Inject]
    private void Init(ModifierSlotFactory slotFactory, Factories.PerkFactory perkFactory, ResourcesManager resourcesManager, PlayersManager playersManager)
    {
        this.slotFactory = slotFactory;
        this.perkFactory = perkFactory;
        this.resourcesManager = resourcesManager;
        this.playersManager = playersManager;
    }

    public Sprite Sprite => frontImage.sprite;
    public Sprite UISprite => Equipment.UISprite;

    /// <summary>
    /// Example: Level 4 with AdditionalLevel 1 saves level 3. Slot and perk data are null when
    /// there is no slot or perk.
    /// </summary>
    public Models.Memento.EquipmentData EquipmentData => new Models.Memento.EquipmentData(Equipment.name, Level - AdditionalLevel, Slot?.Save(), Perk?.SavableData);

    public Models.EquipmentInfo EquipmentInfo => new Models.EquipmentInfo(EquipmentData, Equipment);

    public virtual ModifierSlot Slot { get; set; }
    public virtual Perks.IPerk Perk { get; set; }
    public bool IsShowing => gameObject.activeSelf;

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide(bool inBack = true)
    {
        gameObject.SetActive(false);
    }

    public virtual void LevelUp(bool needEmit = true)
    {
        Level++;
        Perk?.Upgrade();

        // Pass false to level up without notifying OnLevelUp listeners.
        if (needEmit) OnLevelUp.OnNext(Unit.Default);
    }

    public virtual void LevelDown()
    {
        Level--;
        Perk?.Downgrade();
    }

    public void Load(Models.Memento.EquipmentData data)
    {
        // The old slot is switched off first; if the save has no effect key, it stays assigned but
        // inactive.
        Slot?.SetActive(false);
        Level = data.Level;

        if (data.SlotData?.EffectKey != null)
        {
            Slot = slotFactory.Create(data.SlotData.Trigger, playersManager.Player.TriggersCollection);
            // The effect type is resolved from its stored type name, and the slot is activated
            // before its saved state is loaded.
            Slot.AddEffect(Type.GetType(data.SlotData.EffectKey), data.SlotData.EffectData.Level);
            Slot.SetActive(true);

            Slot.Load(data.SlotData);

            OnSlotChanged.OnNext(Unit.Default);
        }

        // Without perk data the current perk is kept.
        if (data.PerkData == null) return;
        Perk = perkFactory.Create(data.PerkData);
    }
}

public abstract class PlayerEquipmentView<Data> : PlayerEquipmentView where Data : PlayerEquipment
{
    [SerializeField]
    [OnChangedCall(nameof(ShowInEditor))] protected Data equipment;

    public override PlayerEquipment Equipment => equipment;
    public override Type EquipmentType => equipment.GetType();

    public override void Show()
    {
        base.Show();

        if (equipment != null)
        {
            frontImage.sprite = equipment.FrontSprite;
        }
    }

    public virtual void ShowInEditor()
    {
        frontImage.sprite = equipment != null ? equipment.FrontSprite : null;
    }

    public override void Change(Models.EquipmentInfo newEquipmentInfo)
    {
        // Settings of another type leave the view untouched.
        if (!(newEquipmentInfo.settings is Data newEquipment))
            return;

        equipment = newEquipment;

        Models.Memento.EquipmentData data = newEquipmentInfo.data;

        // Show runs before the perk, slot and level below are updated.
        Show();
        gameObject.SetActive(true);

        // The perk is rebuilt from data, or cleared when there is none.
        Perk = data?.PerkData != null ? perkFactory.Create(data.PerkData) : null;

        Slot?.SetActive(false);
        // Unlike Load, a slot is created whenever slot data exists, even without an effect key,
        // but it is loaded only when a key is present.
        Slot = data?.SlotData != null ? slotFactory.Create(data.SlotData.Trigger, playersManager.Player.TriggersCollection) : null;

        if (data != null)
        {
            if (data.SlotData?.EffectKey != null)
            {
                Slot?.Load(data.SlotData);
                OnSlotChanged.OnNext(Unit.Default);
            }
        }

        // OnSlotChanged fires on every accepted change, and twice when a slot was loaded.
        OnSlotChanged.OnNext(Unit.Default);

        // New equipment with no save data starts at the asset's StartLevel.
        Level = data != null ? data.Level : newEquipmentInfo.settings.StartLevel;
    }
}
