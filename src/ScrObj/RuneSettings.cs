/*
 * Lists rune entries, each tying an Effect subclass picked through a restricted type reference to
 * its sprites and a localization key, plus a separate list of ExtendableEffect types used as
 * defaults.
 */
using System.Collections.Generic;
using Effects.Base;
using Sirenix.OdinInspector;
using TypeReferences;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Settings/Runes", fileName = "NewRunesSettings")]
    public class RuneSettings : SerializedScriptableObject
    {
        [System.Serializable]
        public struct RuneData
        {
            [Inherits(typeof(Effect))]
            public TypeReference EffectType;
            public Sprite Sprite;
            public Sprite EffectIcon;
            [Lean.Localization.LeanTranslationName]
            public string Key;
        }

        [SerializeField]
        public List<RuneData> runeSettings = new List<RuneData>();
        
        [SerializeField]
        [Inherits(typeof(ExtendableEffect))]
        public List<TypeReference> defaultRuneTypes = new List<TypeReference>();
    }
}
