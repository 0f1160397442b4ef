/*
 * Serializable record holding only the id of one item.
 */
using System;

namespace Models.Memento {
    [Serializable]
    public class FoundedItemData {
        public readonly string ItemId;
        public FoundedItemData(string itemId) {
            ItemId = itemId;
        }
    }
}
