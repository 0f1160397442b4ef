/*
 * Contract for objects that hold a modifier slot and expose a settable UniRx subject for slot
 * changes.
 */
using UniRx;

namespace Modifiers
{
	public interface IModifiable
	{
		ModifierSlot Slot { get; set; }
		Subject<Unit> OnSlotChanged { get; set; }
	}
}
