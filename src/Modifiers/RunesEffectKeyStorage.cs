/*
 * Keys for the rune effects; values follow declaration order from zero, so reordering changes
 * them.
 */
namespace Modifiers
{

	public enum RunesEffectKeyStorage {
		KnockbackEffect,
		FireEffect,
		CritEffect,
		CurseEffect,
		BleedingEffect,
		ElectricEffect,
		SlowdownEffect,
	}
}
