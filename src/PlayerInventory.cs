/*
 * Keeps the player's equipment in the hand views found among the player's children, within a
 * two-hand budget. Exchange puts an item into the first suitable hand and drops other items when
 * there is too little room. It also refreshes the primary and secondary weapon properties and
 * removes the perks of dropped items. Load restores saved equipment and hand visibility.
 * LoadFirstTime equips the starting items and gives each new equipment view a random slot and a
 * random unlocked perk. Save records the active equipment of each hand, and the merged observables
 * forward change events from all hands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Factories;
using KeyStorages;
using Managers;
using Models;
using Models.Memento;
using Modifiers;
using ScrObj;
using UniRx;
using UnityEngine;

public class PlayerInventory
{
    /// <summary>
    /// Total hand budget. An item needing two hands uses all of it.
    /// </summary>
    private const int MaxHandCount = 2;

    private readonly UnlockManager unlockManager;
    private readonly HandView[] handViews;
    private readonly ResourcesManager resourcesManager;
    private readonly ModifierSlotFactory modifierSlotFactory;
    private readonly PlayerStateBehaviour player;
    private readonly PerkFactory perkFactory;
    private readonly PlayerStats playerStats;

    public readonly Subject<Unit> OnInited = new();
    
    public readonly IObservable<(PlayerEquipmentView prev, PlayerEquipmentView current)> OnEquipmentViewChanged;
    public readonly IObservable<(EquipmentInfo prev, EquipmentInfo current)> OnEquipmentInfoChanged;

    public ReactiveProperty<WeaponView> DynamicWeaponView = new();

    public readonly ReadOnlyReactiveProperty<bool> IsHandViewDataLoaded;

    public readonly ReadOnlyReactiveProperty<PlayerEquipmentView> PrimaryWeaponView;
    public readonly ReadOnlyReactiveProperty<PlayerEquipmentView> SecondaryWeaponView;

    private readonly ReactiveProperty<PlayerEquipmentView> primaryWeaponView = new();
    private readonly ReactiveProperty<PlayerEquipmentView> secondaryWeaponView = new();

    private readonly ReactiveProperty<bool> isHandViewDataLoaded = new();

    public IEnumerable<PlayerEquipmentView> ActiveEquipmentViews => handViews
        .Where(hand => hand.ActiveEquipmentView != null)
        .Select(hand => hand.ActiveEquipmentView);

    public PrimaryHandView PrimaryHandView => handViews.FirstOrDefault(x => x is PrimaryHandView) as PrimaryHandView;

    /// <summary>
    /// Sums NecessaryHandCount over hands with active equipment. For example, one one-handed item
    /// gives 1, so EmptyHandCount is 1.
    /// </summary>
    private int OccupiedHandCount => handViews
        .Where(hand => hand.ActiveEquipmentView != null)
        .Sum(hand => hand.NecessaryHandCount);

    private int EmptyHandCount => MaxHandCount - OccupiedHandCount;

    public PlayerInventory(ResourcesManager resourcesManager,
        ModifierSlotFactory modifierSlotFactory,
        PlayerStateBehaviour player,
        PerkFactory perkFactory,
        PlayerStats playerStats,
        UnlockManager unlockManager)
    {
        this.resourcesManager = resourcesManager;
        this.player = player;
        this.perkFactory = perkFactory;
        this.playerStats = playerStats;
        this.modifierSlotFactory = modifierSlotFactory;
        this.unlockManager = unlockManager;
        // Public read-only views of state that only this class writes.
        PrimaryWeaponView = primaryWeaponView.ToReadOnlyReactiveProperty();
        SecondaryWeaponView = secondaryWeaponView.ToReadOnlyReactiveProperty();
        IsHandViewDataLoaded = isHandViewDataLoaded.ToReadOnlyReactiveProperty(false);
        // The hand list is taken once, here; hands added to the player later are not tracked.
        handViews = player.transform.GetComponentsInChildren<HandView>();
        OnEquipmentViewChanged =
            handViews.Select(handView => handView.OnEquipmentViewChanged).Merge();
        OnEquipmentInfoChanged =
            handViews.Select(handView => handView.OnEquipmentInfoChanged).Merge();
    }

    /// <summary>
    /// Returns the items that were dropped, or an empty array when no hand suits the item.
    /// </summary>
    public EquipmentInfo[] Exchange(EquipmentInfo equipmentInfo)
    {
        EquipmentInfo[] dropEquipmentInfos = Array.Empty<EquipmentInfo>();
        var equipment = equipmentInfo.settings;
        var hand = handViews.FirstOrDefault(x => x.IsAppropriate(equipment));
        if (hand == null)
        {
            return dropEquipmentInfos;
        }

        // True when every hand needing two hands is empty, and also true when there is no such
        // hand.
        bool bothHandsAreEmpty = handViews
            .Where(hand => hand.NecessaryHandCount == MaxHandCount)
            .All(hand => hand.IsEmpty);

        // Direct swap: the item fits in the free hands and its hand is empty, or a one-handed item
        // goes in while the two-handed slot is empty. Example: holding a two-handed item and
        // adding a one-handed one gives EmptyHandCount 0 and bothHandsAreEmpty false, so the else
        // branch drops everything.
        if ((equipment.NecessaryHandCount <= EmptyHandCount && hand.IsEmpty) ||
            (equipment.NecessaryHandCount == 1 && bothHandsAreEmpty))
        {
            var dropInfo = hand.Exchange(equipmentInfo);
            if (dropInfo.data != null)
            {
                dropEquipmentInfos = new[] { dropInfo };
            }
        }
        else
        {
            // Every hand is emptied. The views are refreshed before the new item goes in, and the
            // hand's own Exchange result is ignored because that hand was just cleared.
            dropEquipmentInfos = handViews
                .Select(x => x.DropActiveEquipment())
                .Where(x => x.data != null)
                .ToArray();
            UpdateViews();
            hand.Exchange(equipmentInfo);
        }

        UpdateViews();
        // Only items in the returned array lose their perks.
        RemovePerks(dropEquipmentInfos);
        return dropEquipmentInfos;
    }

    /// <summary>
    /// Null data returns without raising OnInited. Equipment loads before hand visibility, because
    /// LoadHandViews works on each hand's active view.
    /// </summary>
    public void Load(PlayerInventoryData data)
    {
        if (data == null)
        {
            return;
        }

        LoadEquipments(data.HandViewData.Select(handData => handData.EquipmentData));
        LoadHandViews(data.HandViewData);
        OnInited.OnNext(Unit.Default);
    }

    /// <summary>
    /// Starting items load at their StartLevel. Each view flagged NeedCreatePerk gets a random
    /// allowed slot and a random perk that is both possible for it and unlocked. With no such perk,
    /// the slot stays and no perk is added.
    /// </summary>
    public void LoadFirstTime()
    {
        var equipmentDatas = playerStats
            .StartEquipments
            .Select(equipment => new EquipmentData(equipment.name, equipment.StartLevel)).ToList();

        LoadEquipments(equipmentDatas);
        handViews.ForEach(x =>
        {
            x.EquipmentViews.Where(a => a.NeedCreatePerk)
                .ForEach(equipmentView =>
                {
                    ModifierSlotKeyStorage slot = equipmentView.Equipment.AllowedSlots.GetRandomElement();
                    equipmentView.Slot = modifierSlotFactory.Create(slot, player.TriggersCollection);
                    List<Type> perkTypes = equipmentView.Equipment.PossiblePerks.Select(g => g.Type).ToList();
                    List<Type> foundedPerkTypes = new();

                    foreach (string perk in unlockManager.UnlockedData.UnlockedPerks)
                    {
                        // A name that doesn't resolve gives null, which matches a possible perk
                        // only if a possible perk type is itself null.
                        Type type = Type.GetType(perk);
                        if (perkTypes.Contains(type))
                        {
                            foundedPerkTypes.Add(type);
                        }
                    }

                    if (!foundedPerkTypes.Any())
                    {
                        return;
                    }

                    var randomPerkType = foundedPerkTypes.GetRandomElement();
                    equipmentView.Perk = perkFactory.Create(randomPerkType, equipmentView.Equipment.name);
                    player.PerkManager.Add(equipmentView.Perk);
                })
                ;
        });
        isHandViewDataLoaded.Value = true;
        OnInited.OnNext(Unit.Default);
    }

    /// <summary>
    /// Only hands with active equipment are saved. The hand's name is the id that LoadHandViews
    /// matches later.
    /// </summary>
    public PlayerInventoryData Save()
    {
        return new PlayerInventoryData(
            handViews
                .Where(handView => handView.ActiveEquipmentView != null)
                .Select(handView => new HandViewData(
                    handView.name,
                    handView.ActiveEquipmentView.EquipmentData,
                    handView.ActiveEquipmentView.IsShowing)
                ).ToArray()
        );
    }

    /// <summary>
    /// Each chosen perk is removed from the shared list so later views tend to get different perks.
    /// If nothing in the list fits a view, the list falls back to a fresh copy of all unlocked
    /// perks, but only if one of those fits.
    /// </summary>
    public void LoadFirstTime(List<string> unlockedPerks)
    {
        List<EquipmentData> equipmentDatas = playerStats
            .StartEquipments
            .Select(equipment => new EquipmentData(equipment.name, equipment.StartLevel)).ToList();

        LoadEquipments(equipmentDatas);
        handViews.ForEach(x =>
        {
            x.EquipmentViews.Where(a => a.NeedCreatePerk)
                .ForEach(equipmentView =>
                {
                    ModifierSlotKeyStorage slot = equipmentView.Equipment.AllowedSlots.GetRandomElement();
                    equipmentView.Slot = modifierSlotFactory.Create(slot, player.TriggersCollection);
                    List<Type> possiblePerks = equipmentView.Equipment.PossiblePerks.Select(h => h.Type).ToList();
                    List<Type> foundedPerkTypes = new();

                    foreach (string perk in unlockedPerks)
                    {
                        Type type = Type.GetType(perk);
                        if (possiblePerks.Contains(type))
                        {
                            foundedPerkTypes.Add(type);
                        }
                    }

                    if (!foundedPerkTypes.Any())
                    {
                        if (unlockManager.UnlockedData.UnlockedPerks.Any(u =>
                                possiblePerks.Contains(Type.GetType(u))))
                        {
                            // The lambda captures unlockedPerks, so this new list is also used for
                            // the views after this one.
                            unlockedPerks = new List<string>(unlockManager.UnlockedData.UnlockedPerks);
                        }
                        
                        foreach (string perk in unlockedPerks)
                        {
                            Type type = Type.GetType(perk);
                            if (possiblePerks.Contains(type))
                            {
                                foundedPerkTypes.Add(type);
                            }
                        }
                    }

                    if (!foundedPerkTypes.Any())
                    {
                        return;
                    }

                    var randomPerkType = foundedPerkTypes.GetRandomElement();
                    // Only an entry equal to the type's ToString text is removed.
                    unlockedPerks.Remove(randomPerkType.ToString());
                    equipmentView.Perk = perkFactory.Create(randomPerkType, equipmentView.Equipment.name);
                    player.PerkManager.Add(equipmentView.Perk);
                });
        });
        isHandViewDataLoaded.Value = true;
        OnInited.OnNext(Unit.Default);
    }

    /// <summary>
    /// False when the equipment is not active in any hand.
    /// </summary>
    public bool IsShowing(PlayerEquipment equipment) =>
        ActiveEquipmentViews.FirstOrDefault(x => x.Equipment == equipment)?.IsShowing ?? false;

    public bool IsActive(PlayerEquipment equipment) =>
        ActiveEquipmentViews.Select(x => x.Equipment).Contains(equipment);

    public PlayerEquipmentView GetActivePrimaryEquipmentView() =>
        ActiveEquipmentViews.FirstOrDefault(equipmentView => equipmentView.Equipment.IsPrimary);

    public PlayerEquipmentView GetActiveSecondaryEquipmentView() =>
        ActiveEquipmentViews.FirstOrDefault(equipmentView => !equipmentView.Equipment.IsPrimary);

    public PlayerEquipmentView GetActiveEquipmentView(Type equipmentType) =>
        ActiveEquipmentViews.FirstOrDefault(equipmentView => equipmentView.EquipmentType == equipmentType);

    /// <summary>
    /// Saved ids are matched to hand names, and unknown ids are skipped. A matched hand must have
    /// an active equipment view.
    /// </summary>
    private void LoadHandViews(IEnumerable<HandViewData> handViewDatas)
    {
        foreach (HandViewData handData in handViewDatas)
        {
            HandView hand =
                handViews.FirstOrDefault(
                    x => x.name == handData.Id);
            if (hand != null)
            {
                if (handData.IsEnabled)
                {
                    hand.ActiveEquipmentView.Show();
                }
                else
                {
                    hand.ActiveEquipmentView.Hide(true);
                }
            }
        }

        isHandViewDataLoaded.Value = true;
    }

    /// <summary>
    /// All hands are cleared first. For each entry, the equipment is found by id and exchanged in,
    /// then the saved data is loaded into the receiving hand's view and its perk is re-added.
    /// </summary>
    private void LoadEquipments(IEnumerable<EquipmentData> equipmentDataList)
    {
        handViews.ForEach(handView => handView.DropActiveEquipment());
        UpdateViews();
        foreach (EquipmentData equipmentData in equipmentDataList)
        {
            var equipment = resourcesManager.Equipment[equipmentData.Id];
            // This lookup uses the same test as Exchange, so it finds the hand that will receive
            // the item.
            var hand = handViews.FirstOrDefault(x => x.IsAppropriate(equipment));
            Exchange(new EquipmentInfo(equipmentData, equipment));
            if (hand != null)
            {
                hand.ActiveEquipmentView.Load(equipmentData);
                if (hand.ActiveEquipmentView.Perk != null)
                {
                    player.PerkManager.Add(hand.ActiveEquipmentView.Perk);
                }
            }
        }

        UpdateViews();
    }

    private void UpdateViews()
    {
        primaryWeaponView.Value = GetActivePrimaryEquipmentView();
        secondaryWeaponView.Value = GetActiveSecondaryEquipmentView();
    }
    
    /// <summary>
    /// Only dropped data carrying PerkData have their perk removed, by its id.
    /// </summary>
    private void RemovePerks(EquipmentInfo[] prevEquipments)
    {
        prevEquipments.Select(info => info.data).Where(data => data.PerkData != null)
            .ForEach(data => player.PerkManager.Remove(data.PerkData.Id));
    }
}
