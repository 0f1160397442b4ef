/*
 * Keeps whether a blessing slot is open and its cost; both are set once, by the constructor.
 */
using System;

namespace Blessings
{
    // The saved state of a BlessingSlot.
    [Serializable]
    public class BlessingSlotData
    {
        public readonly bool IsOpen;
        public readonly int Cost;

        public BlessingSlotData(bool isOpen, int cost)
        {
            IsOpen = isOpen;
            Cost = cost;
        }
    }
}
