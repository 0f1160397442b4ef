using System.Collections.Generic;
using System.Linq;
using Architecture;
using Communicate;
using Type = System.Type;

namespace Effects.Base
{
    /// <summary>
    /// A rune effect: other effects put into the same modifier slot extend it (AllExtensions). On OnEnter each kind of
    /// extension is applied once with the number of its copies; the extension's strength comes from GetExtensionValue.
    /// </summary>
    public abstract class ExtendableEffect : Effect
    {
        [System.Serializable]
        public class ExtendableData : Effect.Data
        {
        }

        /// <summary>What an extension (or the effect itself) does at a level: its localized text and its value.</summary>
        public class ExtensionInfo
        {
            public string Info { get; set; }
            public float Value { get; set; }
            public string TextValue => Effect.Data.FormatValue(Value);

            public ExtensionInfo(string info, float value)
            {
                Info = info;
                Value = value;
            }
        }

        /// <summary>
        /// May hold several copies of one extension type; OnEnter groups them by exact runtime
        /// type, so ApplyExtension runs once per type with count set to the number of copies.
        /// </summary>
        public List<Effect> AllExtensions { get; } = new List<Effect>();
        public new ExtendableData Data => (ExtendableData)BaseData;

        public abstract ColorStorage.Effects.EffectColors AssociatedColors { get; }

        protected ExtendableEffect(ExtendableData data, ICommunicate owner) : base(data, owner)
        {
        }

        public abstract float GetExtensionValue(string extensionName, int level);

        public abstract void ApplyExtension(Effect effect, int count);

        /// <summary>The text is the phrase "LocalizationKey/ExtensionTypeName"; subclasses put their numbers into it.</summary>
        public virtual ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1) =>
            new ExtensionInfo(LocalizationManager.GetText($"{BaseData.LocalizationKey}/{extensionType.Name}"),
                GetExtensionValue(extensionType.Name, level));

        /// <summary>The number of extensions of the type (with the effect's own level for its own type, if asked).</summary>
        public int ExtendsCount(Type type, bool withOwnLevel = false) =>
            AllExtensions.Count(x => x.GetType() == type) + (withOwnLevel && type == GetType() ? BaseData.Level : 0);

        /// <summary>The level an extension works at: the given level, else the number of its copies (at least 1).</summary>
        protected int ExtensionsCount(Type type, int level) =>
            level > 0 ? level : System.Math.Max(1, type == null ? 0 : ExtendsCount(type));

        /// <summary>The same for an extension named by its class's short name, as GetExtensionValue is given it (an effect of
        /// this effect's namespace).</summary>
        protected int ExtensionsCount(string extensionName, int level) =>
            ExtensionsCount(Type.GetType($"{GetType().Namespace}.{extensionName}"), level);

        public override void OnEnter(ICommunicate target)
        {
            // The target is set before the extensions are applied so their subscriptions can use
            // ApplyedObject; base.OnEnter runs after they are wired.
            SetTarget(target);
            foreach (var group in AllExtensions.GroupBy(x => x.GetType()).ToList())
                ApplyExtension(group.First(), group.Count());
            base.OnEnter(target);
        }
    }
}
