/*
 * A shield ultimate asset that joins serialized tuning (duration, magnet radius and force, run
 * speed) with two upgradeable values read from the ultimate manager, and forwards Use to that
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShieldUltimate", menuName = "Weapon ultimates/ShieldUltimate")]
public class ShieldUltimate : WeaponUltimate
{
	[SerializeField] private float duration;
	[SerializeField] private float magnetRadius;
	[SerializeField] private float runSpeed;
	[SerializeField] private float magnetForse;

	private const string KnockbackEffectLevelId = "KnockbackEffectLevel";
    private const string DamageIntervalId = "DamageInterval";

    /// <summary>
    /// Builds a new list on every access. WeaponUltimate.OnValidate uses these Ids to add the
    /// matching entries to DefaultDatas.
    /// </summary>
    public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>() {
        new UltimateUpgradeData(KnockbackEffectLevelId, default),
        new UltimateUpgradeData(DamageIntervalId, default)};
    public float DamageInterval => GetValue(DamageIntervalId);
    public float Duration => duration;
    public float MagnetRadius => magnetRadius;
    public float RunSpeed => runSpeed;
    /// <summary>
    /// The stored float is truncated to an int, so 2.9 reads as level 2.
    /// </summary>
    public int KnockbackLevel => (int)GetValue(KnockbackEffectLevelId);
    public float MagnetForse => magnetForse;


    public void Use() => ultimateManager.Use();
}
