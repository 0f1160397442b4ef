/*
 * Holds one main effect type and level plus a list of extension effect types. While active, the
 * slot subscribes to a trigger stream. For each event it builds the effect through EffectFactory,
 * attaches the extensions, applies the settings coefficient and hands the effect to the target's
 * ICommunicate. EffectChanged fires on add, extension, upgrade and downgrade. Save and Load
 * convert the slot to and from ModifierSlotData, using type names as strings.
 */
using Communicate;
using System;
using System.Collections.Generic;
using UniRx;
using Effects;
using UnityEngine;
using ScrObj;
using Models.Memento;
using System.Linq;
using TypeReferences;
using Effects.Base;

namespace Modifiers
{
    public class ModifierSlot
    {
        public bool IsActive { get; private set; }
        public Subject<Type> EffectChanged { get; }
        public IObservable<ModifierTriggerData> OnTriggered { get; }

        public Type EffectKey { get; private set; }

        public int EffectLevel { get; private set; }
        public List<Type> Extensions { get; private set; } = new List<Type>();

        public ScrObj.ModifierSettings Settings { get; }

        /// <summary>
        /// Holds the trigger subscription. SetActive(false) disposes it and replaces it with a
        /// fresh container, so the slot can be activated again.
        /// </summary>
        private CompositeDisposable disposable = new CompositeDisposable();
        private EffectFactory effectFactory;

        public ModifierSlot(IObservable<ModifierTriggerData> trigger, ScrObj.ModifierSettings modifierSettings, EffectFactory effectFactory)
        {
            EffectChanged = new();
            OnTriggered = trigger;
            this.Settings = modifierSettings;
            this.effectFactory = effectFactory;
        }

        public void AddEffect(Type effect, int effectLevel)
        {
            EffectKey = effect;
            EffectLevel = effectLevel;

            EffectChanged.OnNext(effect);
        }

        public void AddExtension(Type effect)
        {
            Extensions.Add(effect);

            EffectChanged.OnNext(effect);
        }

        /// <summary>
        /// Raises no EffectChanged event and leaves IsActive and the trigger subscription
        /// untouched.
        /// </summary>
        public void Reset()
        {
            EffectKey = null;
            EffectLevel = 0;
            Extensions.Clear();
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;

            if (isActive)
            {
                // A slot activated with no effect stays unsubscribed even if AddEffect is called
                // later, until SetActive(true) runs again.
                if (EffectKey != null)
                {
                    OnTriggered.Subscribe(Apply).AddTo(disposable);
                }
            }
            else
            {
                disposable?.Dispose();
                disposable = new CompositeDisposable();
            }
        }

        public void Apply(ModifierTriggerData data)
        {
            if (EffectKey != null)
            {
                var effect = GetEffect(data.Owner);

                if (Extensions.Count > 0 && effect != null)
                {
                    var extEffect = effect;

                    // Each stored extension type yields its own level-1 effect. A type added twice
                    // therefore attaches two instances.
                    IEnumerable<Effect> extensions = Extensions.Select((Type t) => effectFactory.Create(t, 1, data.Owner));

                    foreach (var extension in extensions)
                    {
                        extEffect.AllExtensions.Add(extension);
                    }
                }

                effect.BaseData.Coefficient = Settings.Coefficient; 

                // Targets with no ICommunicate on themselves or any parent receive nothing.
                if(data.Target != null)
                {
                    data.Target.GetComponentInParent<ICommunicate>()?.AddEffect(effect);
                }             
            }
        }

        /// <summary>
        /// The factory result must be an ExtendableEffect, or the cast throws. Extensions are
        /// attached only when includeExtensions is true.
        /// </summary>
        public ExtendableEffect GetEffect(ICommunicate owner = null, bool includeExtensions = false)
        {
            var effect = (ExtendableEffect)effectFactory.Create(EffectKey, EffectLevel, owner);
            effect.BaseData.Coefficient = Settings.Coefficient;

            if (includeExtensions && Extensions.Count > 0)
            {
                IEnumerable<Effect> extensions = Extensions.Select((Type t) => effectFactory.Create(t, 1, owner));

                foreach (var extension in extensions)
                {
                    effect.AllExtensions.Add(extension);
                }
            }

            return effect;
        }

        /// <summary>
        /// Example: with EffectKey A at level 3 and Extensions [B, B, C], A gives 3, B gives 2, C
        /// gives 1 and any other type gives 0.
        /// </summary>
        public int GetEffectLevel(Type type)
        {
            return type == EffectKey ? EffectLevel : Extensions.Count(x => x == type);
        }

        public void Upgrade()
        {
            EffectLevel++;
            EffectChanged.OnNext(EffectKey);
        }

        public void Downgrade()
        {
            // The level never drops below 0, and at 0 no event is raised.
            if (EffectLevel > 0)
            {
                EffectLevel--;
                EffectChanged.OnNext(EffectKey);
            }
        }

        public ModifierSlotData Save()
        {
            Effect.Data data = null;

            if (EffectKey != null)
            {
                // A throwaway effect with no owner is built only to read its BaseData. With no
                // key, both the data and the saved key stay null.
                data = effectFactory.Create(EffectKey, EffectLevel, null).BaseData;
            }

            // Load turns these names back into types with Type.GetType. Without an assembly
            // qualifier, that call only finds types in the calling assembly or the core library.
            return new ModifierSlotData(EffectKey?.ToString(), Extensions
                .Select(x => x.ToString()).ToArray(), data, Settings.Key);
        }

        public void Load(ModifierSlotData modifierSlotData)
        {
            EffectKey = null;
            Extensions.Clear();
            // Deactivating first drops any subscription bound to the previous effect.
            SetActive(false);

            if (string.IsNullOrEmpty(modifierSlotData.EffectKey))
            {
                return;
            }

            // The level is read from the saved effect data, not from a separate field.
            AddEffect(Type.GetType(modifierSlotData.EffectKey), modifierSlotData.EffectData.Level);

            foreach (var extensionKey in modifierSlotData.Extensions)
            {
                AddExtension(Type.GetType(extensionKey));
            }

            // Activation comes last, so the subscription is made with the newly loaded key in
            // place.
            SetActive(true);
        }
    }
}
