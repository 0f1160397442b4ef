/*
 * Lists the origins of damage: skills, items, status effects, water, traps and cheats, plus None
 * and All values.
 */
namespace Models
{
	public enum DamageSource
	{
		None,
		FirstSkill,
		SecondarySkill,
		Ultimate,
		ActiveItem,
		PassiveItem,
		FireEffect,
		ElectricityEffect,
		BleedingEffect,
		CurseEffect,
		KnockbackEffect,
		SlowdownEffect,
		Water,
		Trap,
		Cheats,
		All
	}
}
