/*
 * Turns a ShootData record into a set of ModifiableValue instances, one per shooting stat, each
 * seeded from the matching ShootData field.
 */
using Custom.Values;
using Models;
using UnityEngine;

public class ShootStats
{
	public readonly ModifiableValue ShootMoveSpeedModificator;
	public readonly ModifiableValue ShootStaminaCost;
	public readonly ModifiableValue MinChargeDamageMultiplier;
	public readonly ModifiableValue MaxChargeDamageMultiplier;
	public readonly ModifiableValue PerfectTimingDuration;
	public readonly ModifiableValue PerfectMultiplier;
	public readonly ModifiableValue ShootDurationMultiplier;

	public ShootStats(ShootData data)
	{
		ShootMoveSpeedModificator = new ModifiableValue(data.shootMoveSpeedModificator);
		ShootStaminaCost = new ModifiableValue(data.shootStaminaCost);
		MinChargeDamageMultiplier = new ModifiableValue(data.minChargeDamageMultiplier);
		MaxChargeDamageMultiplier = new ModifiableValue(data.maxChargeDamageMultiplier);
		PerfectTimingDuration = new ModifiableValue(data.perfectTimingDuration);
		PerfectMultiplier = new ModifiableValue(data.perfectMultiplier);
		// This is the only stat built with extra arguments: a Vector2 that pairs
		// data.MinShootDurationMultiplier with float.MaxValue, so the upper component has no
		// practical limit.
		ShootDurationMultiplier = new ModifiableValue(data.ShootDurationMultiplier, null, new Vector2(data.MinShootDurationMultiplier, float.MaxValue));
	}
}
