/*
 * Snapshot of perks as a list of PerkData; the list passed in is kept by reference, not copied.
 */
using System;
using System.Collections.Generic;
using Perks;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class PerkManagerData
    {
        public readonly List<PerkData> Perks;

        public PerkManagerData(List<PerkData> perks)
        {
            Perks = perks;
        }
    }
}
