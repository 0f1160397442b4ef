/*
 * Base view for equipment that deals damage. It feeds the player's damage stat with two modifiers:
 * a summed base damage scaled by level, and a multiplier that follows how long an attack has been
 * charged. The charge lives in a RechargableValue capped at the equipment's maximum charge
 * seconds. Each change is mapped between the minimum and maximum charge seconds onto the
 * multiplier range the subclass supplies. Show adds both modifiers, Hide removes them, and Change
 * rebuilds the base damage modifier. A perfect-attack flag drives a sprite intensity effect when
 * the equipment supports it.
 */
using Custom.Values;
using Managers;
using Models;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public abstract class DamagingEquipmentView<Data> : PlayerEquipmentView<Data>, IChargeable where Data : DamagingEquipment
{
    /// <summary>
    /// Set from outside; Start reacts to it only while the current equipment has a perfect attack.
    /// </summary>
    public ReactiveProperty<bool> IsPerfectAvailable { get; } = new ReactiveProperty<bool>();

    [Space]
    [SerializeField] private IntensitySpriteEffect intensityEffect;
    [field: SerializeField] public BackWeaponView BackWeaponView { get; set; }

    protected ModifiableValueData damageModifier;
    protected ModifiableValueData chargeModifier;

    protected abstract float MinChargeDamageMultiplier { get; }
    protected abstract float MaxChargeDamageMultiplier { get; }

    private bool hasPerfect = false;
    public bool HasPerfect => hasPerfect;

    public StatsManagerPlayer StatsManager { get; private set; }

    private RechargableValue attackCharge;
    public RechargableValue AttackCharge => attackCharge;

    protected ScrObj.PlayerStats playerStats;

    public ModifiableValueData ChargeModifier => chargeModifier;

    /// <summary>
    /// Intensity target used while a perfect attack is available.
    /// </summary>
    private float perfectAttackIntensity = 2f;

    public override Type EquipmentType => typeof(Data);

    public ModifiableValueData DamageModifier => damageModifier;

    public float MinChargeSeconds => equipment.MinChargeSeconds;

    [Inject]
    public void Init(StatsManagerPlayer statsManager, ScrObj.PlayerStats playerStats)
    {
        // playerStats is assigned before the multiplier is read below, because a subclass's
        // multiplier properties can read it.
        this.playerStats = playerStats;
        StatsManager = statsManager;

        // Charge runs from 0 up to the equipment's MaxChargeSeconds, so the serialized equipment
        // must already be set when injection runs.
        attackCharge = new RechargableValue(equipment.MaxChargeSeconds, 0f,
                                                            _ => true,
                                                            _ => true,
                                                            _ => true);

        // Starts at the minimum multiplier; the subscription in Start keeps it in step with the
        // charge.
        chargeModifier = new ModifiableValueData(GetType(), MinChargeDamageMultiplier, ModifiableValueData.ModifierType.Multiply);
    }

    protected virtual void Start()
    {
        AttackCharge.ObservableValue.Subscribe(attackCharge =>
        {
            // Example: min 0.5 s, max 1.5 s and charge 1.0 s give value01 0.5, so with multipliers
            // 1 and 2 the modifier becomes 1.5. A charge below the minimum gives 0, and when min
            // is not below max the full multiplier applies at once.
            float value01 = equipment.MinChargeSeconds >= equipment.MaxChargeSeconds ? 1f : Mathf.InverseLerp(equipment.MinChargeSeconds, equipment.MaxChargeSeconds, attackCharge);
            chargeModifier.Value = Mathf.Lerp(MinChargeDamageMultiplier, MaxChargeDamageMultiplier, value01);
        }).AddTo(this);

        // Changes are dropped while the equipment has no perfect attack, which leaves the
        // intensity effect as it is.
        var isPerfectAvailable = IsPerfectAvailable.Where(_ => equipment.HasPerfect);

        // Both filtered branches are merged back together, so every passing value reaches the
        // handler, which picks the effect from the flag.
        Observable.Merge(isPerfectAvailable.Where(isPerfect => isPerfect),
                            isPerfectAvailable.Where(isPerfect => !isPerfect))
                                .Subscribe(isPerfect =>
                                {
                                    if (isPerfect)
                                    {
                                        intensityEffect.ChangeSmoothly(perfectAttackIntensity);
                                    }
                                    else
                                    {
                                        intensityEffect.ResetToDefaultSmoothy();
                                    }
                                }).AddTo(this);
    }

    public override void Show()
    {
        base.Show();
        if(BackWeaponView != null)
        {
            BackWeaponView.SetActive(false);
        }
       

        // Each Show adds the damage modifiers and each Hide removes them.
        ApplyModifiers();
        // HasPerfect is refreshed only here, so it reflects the equipment as of the last Show.
        hasPerfect = equipment.HasPerfect;
    }

    public void ApplyModifiers()
    {
        AddNewBaseDamageModifier();
        AddChargeModifier();
    }

    public void RemoveModifiers()
    {
        StatsManager.Damage.DeleteModifier(damageModifier);
        StatsManager.Damage.DeleteModifier(chargeModifier);
    }

    public override void Hide(bool inBack = true)
    {
        base.Hide();

        if (BackWeaponView != null)
        {
            BackWeaponView.SetActive(true);
        }
        

        RemoveModifiers();
    }

    public override void Change(EquipmentInfo newEquipment)
    {
        base.Change(newEquipment);

        // Clears any perfect-attack intensity carried over from the previous equipment.
        intensityEffect.ResetToDefault();

        // Updates the charge cap to the new equipment's maximum charge seconds.
        AttackCharge.MaxValue.ObservableValue.Value = equipment.MaxChargeSeconds;

        AddNewBaseDamageModifier();
    }

    private void AddNewBaseDamageModifier()
    {
        // The old base modifier is deleted before a new one is built, so repeated calls do not
        // leave two base modifiers from this view.
        StatsManager.Damage.DeleteModifier(damageModifier);

        // Example: Damage 10, DamageModPerLevel 0.1 and Level 3 give 10 * (2 * 0.1) = 2, so the
        // modifier adds 12.
        float damageModPerLevel = equipment.Damage * ((Level - 1) * equipment.DamageModPerLevel);

        damageModifier = new ModifiableValueData(GetType(), equipment.Damage + damageModPerLevel, ModifiableValueData.ModifierType.Sum);

        // The new modifier is added only if no sum modifier with this view's type as Id is already
        // on the stat; otherwise it is built but not added.
        bool hasNotAdditionalModifier = StatsManager.Damage.SumModifiers.All(x => x.Id != GetType());

        if (hasNotAdditionalModifier)
            StatsManager.Damage.AddModifier(damageModifier, false);
    }

    private void AddChargeModifier()
    {
        // Removed, then added again, so repeated Show calls do not stack the same multiplier.
        StatsManager.Damage.DeleteModifier(chargeModifier);
        StatsManager.Damage.AddModifier(chargeModifier, false);
    }
}
