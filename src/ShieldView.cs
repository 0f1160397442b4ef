/*
 * Shows a shield and keeps its defence bonus on the player's defence stat. ApplyModifier replaces
 * the previous modifier with base defence plus a per-level amount. It runs at Start, on Show and
 * after each level up, and Hide removes the bonus. The block modifier slot is built at injection
 * from the block trigger.
 */
using Custom;
using Modifiers;
using ScrObj;
using UnityEngine;
using Zenject;

public class ShieldView : PlayerEquipmentView<Shield>
{
    [field: SerializeField] public ShieldSettings Settings { get; private set; }

    private ITriggersHandler triggersHandler;
    private ModifiersSlotsSettings settings;
    private PlayerStateBehaviour player;
    private PlayerInventory playerInventory;

    private Models.ModifiableValueData defenceModifier;

    [Inject]
    private void Init(ITriggersHandler triggersHandler, ModifiersSlotsSettings settings, EffectFactory effectFactory, PlayerStateBehaviour player, PlayerInventory playerInventory)
    {
        this.triggersHandler = triggersHandler;
        this.settings = settings;
        this.player = player;
        this.playerInventory = playerInventory;

        // Block modifier slot, driven by the OnBlock trigger and by the settings stored under the
        // Block key.
        Slot = new ModifierSlot(triggersHandler.OnBlock, settings.Settings[KeyStorages.ModifierSlotKeyStorage.Block], effectFactory);
    }

    private void Start()
    {
        // Start also applies the bonus; the delete inside ApplyModifier keeps it from stacking
        // with a later Show.
        ApplyModifier();
    }

    public override void Show()
    {
        ApplyModifier();
        base.Show();
    }

    public override void Hide(bool inBack)
    {
        player.StatsManagerPlayer.Defence.DeleteModifier(defenceModifier);
        base.Hide(inBack);
    }

    public override void LevelUp(bool needEmit = true)
    {
        base.LevelUp(needEmit);
        // Reapplied so the new Level enters the defence bonus.
        ApplyModifier();
    }

    public override void Change(Models.EquipmentInfo newEquipmentInfo)
    {
        base.Change(newEquipmentInfo);

        // After a shield change, the primary weapon view is shown again if there is one.
        if(playerInventory.PrimaryWeaponView.Value != null)
        {
            playerInventory.PrimaryWeaponView.Value.Show();
        }

    }


    private void ApplyModifier()
    {
        player.StatsManagerPlayer.Defence.DeleteModifier(defenceModifier);

        // Example: Defence 5, DefenceValuePerLevel 2 and Level 3 give 5 + 4 = 9.
        float defencePerLevel = (Level - 1) * equipment.DefenceValuePerLevel;

        defenceModifier = new Models.ModifiableValueData(GetType(), equipment.Defence + defencePerLevel, Models.ModifiableValueData.ModifierType.Sum);

        player.StatsManagerPlayer.Defence.AddModifier(defenceModifier, false);
    }

    /// <summary>
    /// Inspector-set block values: the dot-product threshold and TimeForStun, both read outside
    /// this class.
    /// </summary>
    [System.Serializable]
    public struct ShieldSettings
    {
        /// <summary>
        /// 1 - прямо
        /// 0 - в плечи
        /// -1 - "позади"
        /// всё что между этими значениями
        /// </summary>
        [Range(-1, 1)]
        [Header("Dot Product, для блока. 1: 0°. 0: +-90°. -1: +-360°")]
        [SerializeField] public float BlockDotProduct;

        [SerializeField] public float TimeForStun;

    }
}
