/*
 * Per-base state for a run: its id, whether its source has been used and which character types
 * have been used. All fields are writable.
 */
using System;
using System.Collections.Generic;

namespace Models.Memento
{
    [System.Serializable]
    public class ResettableBaseData
    {
        public string BaseID;
        public bool SourceWasUsed;
        public Dictionary<Type, bool> UsedCharacters = new Dictionary<Type, bool>();
        
        public ResettableBaseData(string baseID)
        {
            BaseID = baseID;
        }

        /// <summary>
        /// Clears only the source flag; UsedCharacters keeps its entries.
        /// </summary>
        public void ResetSource()
        {
            SourceWasUsed = false;
        }
    }
}
