/*
 * Base for one hand slot of the player. It holds the equipment views the hand can display and
 * tracks which one is active. Exchange hides the current view, picks the view whose type matches
 * the new settings, loads the settings into it and shows it. It reports the swap first as
 * equipment info and then as views. Subclasses decide how many hands the slot needs and which
 * equipment fits.
 */
using Managers;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public abstract class HandView : MonoBehaviour
{
    [SerializeField] protected PlayerEquipmentView[] equipmentViews;

    private ResourcesManager resourcesManager;

    protected PlayerEquipmentView activeEquipmentView;

    /// <summary>
    /// Raised before the new view is chosen, with Empty as the old value when the hand held
    /// nothing.
    /// </summary>
    public Subject<(Models.EquipmentInfo old, Models.EquipmentInfo newEquipment)> OnEquipmentInfoChanged = new Subject<(Models.EquipmentInfo old, Models.EquipmentInfo newEquipment)>();
    public Subject<(PlayerEquipmentView old, PlayerEquipmentView newEquipment)> OnEquipmentViewChanged = new Subject<(PlayerEquipmentView old, PlayerEquipmentView newEquipment)>();

    public abstract int NecessaryHandCount { get; }

    public abstract bool IsAppropriate(PlayerEquipment equipment);
    public PlayerEquipmentView ActiveEquipmentView => activeEquipmentView;
    public PlayerEquipment ActiveEquipment => ActiveEquipmentView != null ? ActiveEquipmentView.Equipment : null;

    public PlayerEquipmentView[] EquipmentViews => equipmentViews;

    public bool IsEmpty => ActiveEquipment == null;
    [Inject]
    private void Init(ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;
    }

    /// <summary>
    /// Returns the info that was held before, or Empty when the hand was empty.
    /// </summary>
    public Models.EquipmentInfo Exchange(Models.EquipmentInfo newEquipmentInfo)
    {    
        Models.EquipmentInfo oldEquipmentInfo;
        
        if (activeEquipmentView != null)
        {
            oldEquipmentInfo = activeEquipmentView.EquipmentInfo;
            activeEquipmentView.Hide();
        }
        else
        {
            oldEquipmentInfo = Models.EquipmentInfo.Empty;
        }
        OnEquipmentInfoChanged.OnNext((oldEquipmentInfo, newEquipmentInfo));

        PlayerEquipmentView old = activeEquipmentView;
        // GetView gives null when no configured view matches, so the new settings must match the
        // type of one of equipmentViews.
        activeEquipmentView = GetView(newEquipmentInfo.settings);
        activeEquipmentView.Change(newEquipmentInfo);
        activeEquipmentView.Show();
        OnEquipmentViewChanged.OnNext((old, activeEquipmentView));

        return oldEquipmentInfo;
    }

    public Models.EquipmentInfo DropActiveEquipment()
    {
        if (activeEquipmentView == null) return Models.EquipmentInfo.Empty;

        // Captured before the view is hidden and cleared with Empty.
        Models.EquipmentInfo returnData = activeEquipmentView.EquipmentInfo;

        PlayerEquipmentView old = activeEquipmentView;
        activeEquipmentView.Hide();
        activeEquipmentView.Change(Models.EquipmentInfo.Empty);
        activeEquipmentView = null;
        // Only the view event is raised here; OnEquipmentInfoChanged is not.
        OnEquipmentViewChanged.OnNext((old, null));

        return returnData;
    }

    public void Upgrade()
    {
        if (activeEquipmentView == null) return;

        activeEquipmentView.LevelUp();
    }

    public PlayerEquipmentView GetView(PlayerEquipment equip)
    {
        // Matches on the exact runtime type, so a subclass of an equipment type needs a view of
        // its own.
        return equipmentViews.FirstOrDefault(equipmentView => equipmentView.EquipmentType == equip.GetType());
    }
}
