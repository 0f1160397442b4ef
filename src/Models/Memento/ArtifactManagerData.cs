/*
 * Serializable snapshot records for saved artifact state. ArtifactManagerData groups an artifact
 * list, a potion list and one action artifact. Each entry is an ArtifactData carrying its buffs,
 * creation time, rarity, action flag and id.
 */
using System;
using Buffs;
using System.Collections.Generic;
using Custom;

namespace Models.Memento {
    [Serializable]
    public class ArtifactManagerData {
        public readonly List<ArtifactData> Artifacts;
        public readonly List<ArtifactData> Potions;
        public readonly ArtifactData ActionArtifact;
        /// <summary>
        /// Stores the given list references as they are, so later changes to a caller's list remain
        /// visible here; readonly only fixes the reference, not the list contents.
        /// </summary>
        public ArtifactManagerData(List<ArtifactData> artifacts, List<ArtifactData> potions, ArtifactData actionArtifact) {
            Artifacts = artifacts;
            Potions = potions;
            ActionArtifact = actionArtifact;
        }
    }

    [Serializable]
    public class ArtifactData : ImprovementData {
        public readonly List<BuffData> Buffs;
        public readonly long CreationTime;
        public readonly ArtifactItem.ItemRarity Rarity;
        public readonly bool IsAction;
        public readonly string Id;
        public ArtifactData(List<BuffData> buffs, long creationTime,ArtifactItem.ItemRarity rarity, bool isAction, string id) {
            Buffs = buffs;
            CreationTime = creationTime;
            Rarity = rarity;
            IsAction = isAction;
            Id = id;
        }
    }

    [Serializable]
    public class ArtifactSettings : ImprovementSettings {
    }
    
}
