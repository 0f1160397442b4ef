/*
 * Keeps one prototype data object for each nested Effect.Data subclass of each concrete effect
 * type, and hands out clones of them. OnValidate scans the executing assembly by reflection and
 * adds any missing entry, tagging it with the effect type's full name. GetSettings later finds an
 * entry by that name. Effects whose direct base is ExtendableEffect are served from Datas and all
 * others from HidedDatas, although the HidedDatas scan covers every concrete Effect subclass.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Settings/Effects", fileName = "NewEffectSettings")]
    public class EffectsSettings : SerializedScriptableObject
    {
        /// <summary>
        /// Serialized by reference, so each entry keeps its concrete Data subclass.
        /// </summary>
        [SerializeReference]
        public List<Effects.Base.Effect.Data> Datas = new List<Effects.Base.Effect.Data>();
        [SerializeReference]
        public List<Effects.Base.Effect.Data> HidedDatas = new List<Effects.Base.Effect.Data>();

        /// <summary>
        /// Matches on the stored Type string, which OnValidate set from Type.ToString, and returns
        /// the entry's Clone. First throws InvalidOperationException when nothing matches.
        /// </summary>
        public Effects.Base.Effect.Data GetSettings(Type type)
        {
            if(type.BaseType == typeof(Effects.Base.ExtendableEffect))
                return Datas.First(x => x.Type == type.ToString()).Clone;

            return HidedDatas.First(x => x.Type == type.ToString()).Clone;
        }

        private void OnValidate()
        {
            Datas = Datas.Distinct().ToList();
            // Nulls are dropped before the scan because its filter calls GetType on every entry.
            Datas = Datas.Where(x => x != null).ToList();
            var allTypes = Assembly.GetExecutingAssembly().GetTypes();
            var effects = allTypes.Where(x => x.IsSubclassOf(typeof(Effects.Base.ExtendableEffect)) && x.IsAbstract == false);
            foreach (var effectType in effects)
            {
                var validType = effectType.GetNestedTypes()
                    .Where(x => x.IsSubclassOf(typeof(Effects.Base.Effect.Data)))
                    .Where(x => Datas.All(t => t.GetType() != x));

                validType.ForEach(x =>
                {
                    var data = (Effects.Base.Effect.Data)Activator.CreateInstance(x);
                    data.Type = effectType.ToString();
                    Datas.Add(data);
                });
            }

            HidedDatas = HidedDatas.Distinct().ToList();
            HidedDatas = HidedDatas.Where(x => x != null).ToList();
            var hidedEffects = allTypes.Where(x => x.IsSubclassOf(typeof(Effects.Base.Effect)) && x.IsAbstract == false);
            foreach (var effectType in hidedEffects)
            {
                var validType = effectType.GetNestedTypes()
                    .Where(x => x.IsSubclassOf(typeof(Effects.Base.Effect.Data)))
                    .Where(x => HidedDatas.All(t => t.GetType() != x));

                validType.ForEach(x =>
                {
                    var data = (Effects.Base.Effect.Data)Activator.CreateInstance(x);
                    data.Type = effectType.ToString();
                    HidedDatas.Add(data);
                });
            }
        }
    }
}
