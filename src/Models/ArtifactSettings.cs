using Lean.Localization;
using TypeReferences;
using UnityEngine;

namespace Models
{
    // The asset of one artifact: its id, look, rarity and the buff types it gives.
    [CreateAssetMenu(fileName = "Artifact", menuName = "Artifacts/Artifact")]
    public class ArtifactSettings : ScriptableObject
    {
        [SerializeField] private string id;
        [SerializeField, LeanTranslationName] private string nameKey;
        [SerializeField] private Sprite sprite;
        [SerializeField] private ArtifactItem.ItemRarity rarity;
        [SerializeField] private bool isAction;
        [SerializeField] private bool needUnlock;
        /// <summary>
        /// Starts as an empty array, so a new asset has no buffs rather than null.
        /// </summary>
        [SerializeField] private TypeReference[] buffs = new TypeReference[0];

        /// <summary>
        /// Falls back to the asset's name when no id is set.
        /// </summary>
        public string Id => string.IsNullOrEmpty(id) ? name : id;
        /// <summary>
        /// This returns the localization key, not translated text.
        /// </summary>
        public string Name => nameKey;
        public Sprite Sprite => sprite;
        public ArtifactItem.ItemRarity Rarity => rarity;
        public bool IsAction => isAction;
        public bool NeedUnlock => needUnlock;
        public TypeReference[] Buffs => buffs;
    }
}
