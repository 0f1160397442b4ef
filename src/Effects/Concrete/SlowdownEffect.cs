/*
 * Slows a target and lengthens its prepare-state duration in proportion to its stacks, and adds
 * combined behaviours when other effects extend it. The constructor builds two multiplier
 * modifiers from the data's Value. OnEnter attaches them to the target's stats, recomputes them
 * from the sum of active stacks whenever the stack count changes, and appends a tint material.
 * ApplyExtension wires one reaction per extension type, with its strength taken from
 * GetExtensionValue, and OnExit removes the modifiers and the material.
 */
using System;
using System.Linq;
using Communicate;
using Effects.Base;
using Custom;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Extensions;
using Lean.Localization;

namespace Effects.Concrete {
    public class SlowdownEffect : ExtendableEffect {
        /// <summary>
        /// Tuning for this effect, read by GetExtensionValue and by the Electric, Fire, Bleeding
        /// and Curse branches of ApplyExtension.
        /// </summary>
        private amk data;
        private ModifiableValueData speedModifiableValueData;
        private ModifiableValueData prepareModifiableValueData;
        private ResourcesManager resourcesManager;
        private EffectSpark.Pool effectSparkPool;
        private float reducedSpeed;
        
        /// <summary>
        /// Resource key of the tint material. OnExit removes every renderer material whose name
        /// contains this string.
        /// </summary>
        private const string effectKey = "SlowdownDemo";
        public SlowdownEffect(ICommunicate owner, amk data, ResourcesManager resourcesManager, EffectSpark.Pool effectSparkPool) : base(data, owner) {
            this.data = data;
            Owner = owner;

            // With Value 0.2, speed is multiplied by 0.8 and prepare duration by 1.2. OnEnter
            // later overwrites both values once stacks exist.
            speedModifiableValueData = new ModifiableValueData(GetType(), 1f - data.Value,
                ModifiableValueData.ModifierType.Multiply);
            prepareModifiableValueData = new ModifiableValueData(GetType(), 1f + data.Value,
                ModifiableValueData.ModifierType.Multiply);
            this.resourcesManager = resourcesManager;
            this.effectSparkPool = effectSparkPool;
            Stacks.IsStacking = true;
        }
        public override ColorStorage.Effects.EffectColors AssociatedColors => ColorStorage.Effects.SlowDown;

        /// <summary>
        /// Most results follow base + increment × (count − 1), with count taken from
        /// ExtensionsCount. For example, Electric with TransferCount 1 and increment 1 at count 3
        /// gives 3. Slowdown returns its own Value, and Knockback returns the Value of a
        /// KnockbackEffect made by eur.Create for that count. Any other name gives 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level) {
            int count = ExtensionsCount(extensionName, level); 
            return extensionName switch {
                "ElectricEffect" => data.ElectricMerge.TransferCount + data.ElectricMerge.IncrementPerLevel * (count - 1),
                "SlowdownEffect" => data.Value,
                "KnockbackEffect" => ((KnockbackEffect)eur.Create(typeof(KnockbackEffect), count, null)).BaseData.Value,
                "FireEffect" => data.FireMerge.StunDuration + data.FireMerge.IncrementPerLevel * (count - 1),
                "BleedingEffect" => data.BleedingMerge.MaxStacksCount + data.BleedingMerge.IncrementPerLevel * (count - 1),
                "CurseEffect" => data.CurseMerge.StunDuration + data.CurseMerge.IncrementPerLevel * (count - 1),
                _ => 1
            };
        }
        public override void ApplyExtension(Effect effect, int count) {
            // The extension's runtime class name is the lookup key, so it has to match one of the
            // names in the switch.
            float extensionValue = GetExtensionValue(effect.GetType().Name, count);
            switch (effect) {
                case ElectricEffect : {
                    // StartWith makes one roll immediately, and one more roll follows each
                    // TryAddStack emission. Each success adds a clone of this effect to up to
                    // extensionValue objects returned by Overlap within OverlapRadius.
                    Stacks.TryAddStack.StartWith(Unit.Default).Where(_ => Utils.RandomChance(data.ElectricMerge.TransferChance)).Subscribe(_ => {
                        Utils.Overlap(data.ElectricMerge.OverlapRadius)
                             .Take((int) extensionValue)
                             .ForEach(x => {
                                 SlowdownEffect clone = Utils.CloneExtendable<SlowdownEffect>(this, true, typeof(ElectricEffect));
                                 x.AddEffect(clone);
                             });
                    }).AddTo(Disposable);
                    break;
                }
                case KnockbackEffect : {
                    // Each melee attack by the slowed object gives that object a knockback
                    // pointing away from the attack's target. For example, the object at (2,0) and
                    // the target at (0,0) give the direction (2,0).
                    ApplyedObject.GameObject.GetComponent<StateBehaviour>().OnMeleeAttack.Subscribe(x => {
                        KnockbackEffect knockbackEffect = (KnockbackEffect) eur.Create(typeof(KnockbackEffect), count, null);
                        knockbackEffect.Direction = (Vector2)(ApplyedObject.GameObject.transform.position - x.RawData.Target.GameObject.transform.position);
                        ApplyedObject.AddEffect(knockbackEffect);
                    }).AddTo(Disposable);
                    break;
                }
                case FireEffect : {
                    // The chance is rolled once, when the extension is applied, not once per hit;
                    // a failed roll means no spark for this application.
                    if (Utils.RandomChance(data.FireMerge.SpawnChance)) {
                        EffectSpark sh = effectSparkPool.Spawn(ApplyedObject.GameObject.transform.position,null, this);
                        // Only colliders with an EnemyStateBehaviour are stunned, using
                        // extensionValue as the duration. The subscription lasts only as long as
                        // the spark's Disposable.
                        sh.AssignedSphere.OnCollided.Where(x => x.GetComponent<EnemyStateBehaviour>() != null).Subscribe(x => {
                            x.GetBehaviorManager().Stun(Owner.GameObject.transform, data.FireMerge.StunForce, extensionValue, 
                                new[] { new FmodAudioData("SFX/ShieldStun", x.transform) });
                        }).AddTo(sh.Disposable);
                    }
                    break;
                }
                case BleedingEffect : {
                    bool isMaxed = false;
                    // The stack cap is raised to the extension value so the self-added stacks
                    // below can fit; a smaller value never lowers the cap.
                    if (extensionValue > Stacks.MaxStackCount) {
                        Stacks.MaxStackCount = (int)extensionValue;
                    }
                    // On each StackInterval tick a fresh stack of this effect is added to the same
                    // object, until isMaxed is set.
                    Utils.AddInterval(() => data.BleedingMerge.StackInterval, _ => {
                        if (isMaxed == false) {
                            var stackEffect = eur.Create(GetType(), data.Level, Owner);
                            ApplyedObject.AddEffect(stackEffect);
                        }
                    });
                    // Once active stacks reach extensionValue the flag latches true and is never
                    // cleared, so self-stacking stops for good. For example, MaxStacksCount 2 with
                    // increment 1 at count 2 stops at 3 stacks.
                    Stacks.AllStacks.ObserveAdd().Subscribe(_ => {
                        if (Stacks.ActiveStacks.Count() >= extensionValue) {
                            isMaxed = true;
                        }
                    });
                    break;
                }
                case CurseEffect : {
                    // First() limits this to a single stun: the first time active stacks reach
                    // StackedCountForStun (default 3) the object is stunned for extensionValue,
                    // and later stack changes do nothing.
                    Stacks.AllStacks.ObserveCountChanged().Where(
                        _ => Stacks.ActiveStacks.Count() >= data.CurseMerge.StackedCountForStun).First().Subscribe(_ => {
                        ApplyedObject.GetBehaviorManager().Stun(Owner.GameObject.transform, data.CurseMerge.StunForce, extensionValue, 
                            new[] { new FmodAudioData("SFX/ShieldStun", ApplyedObject.GameObject.transform) });
                    }).AddTo(Disposable);
                    break;
                }
            }
        }

        public override ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1) {
            ExtensionInfo info = base.GetExtensionInfo(extensionType, level);
            // The localized info text has a format slot, which is filled with the spawn chance
            // here and with the transfer chance below.
            if (extensionType == typeof(FireEffect)) {
                info.Info = String.Format(info.Info, data.FireMerge.SpawnChance);
            }
            if (extensionType == typeof(ElectricEffect)) {
                info.Info = String.Format(info.Info, data.ElectricMerge.TransferChance);
            }
            return info;
        }
        public override void OnEnter(ICommunicate gameObject) {
            base.OnEnter(gameObject);
            StateBehaviour stateBehaviour = ((IDamagable)gameObject).GameObject.GetComponent<StateBehaviour>();
            StatsManager statsManager = stateBehaviour.StatsManager;
            statsManager.Speed.AddModifier(speedModifiableValueData);
            
            statsManager.PrepareStateDurationModifier.AddModifier(prepareModifiableValueData);
            
            // The stack count is polled every frame, and only a change to a positive count
            // triggers a recompute; at zero stacks the last values are kept.
            Observable.EveryUpdate().Select(_ => Stacks.ActiveStacks.Count()).DistinctUntilChanged().Where(x => x > 0).Subscribe(_ => {
                // The modifiers use the sum of all active stack Values. Stacks of 0.2 and 0.15
                // give speed ×0.65 and prepare duration ×1.35.
                float reduceValue = Stacks.ActiveStacks.Select(x => x.BaseData.Value).Aggregate((x1, x2) => x1 + x2);
                speedModifiableValueData.Value = 1f - reduceValue;
                prepareModifiableValueData.Value = 1f + reduceValue;
            }).AddTo(Disposable);

            if (resourcesManager.Materials.TryGetValue(effectKey, out Material SlowdownEffectMaterial)) {
                // The player gets the material on every sprite renderer and returns early; other
                // targets get it only on the main renderer, when one exists.
                if(stateBehaviour is PlayerStateBehaviour playerStateBehaviour) {
                    playerStateBehaviour.SpriteRenderers.ForEach(x => x.materials = x.materials.Append(SlowdownEffectMaterial).ToArray());
                    return;
                }
                
                if (ApplyedObject != null && ApplyedObject.SpriteRenderer != null)
                    stateBehaviour.SpriteRenderer.materials = stateBehaviour.SpriteRenderer.materials.Append(SlowdownEffectMaterial).ToArray();
            }
        }

        public override void OnExit() {
            base.OnExit();
            
            // The target is read back from ApplyedObject, so OnExit depends on OnEnter having run
            // first.
            StateBehaviour stateBehaviour = ((IDamagable)ApplyedObject).GameObject.GetComponent<StateBehaviour>();
            
            stateBehaviour.StatsManager.Speed.DeleteModifier(speedModifiableValueData);
            stateBehaviour.StatsManager.PrepareStateDurationModifier.DeleteModifier(prepareModifiableValueData);
            
            if(stateBehaviour is PlayerStateBehaviour playerStateBehaviour) {
                playerStateBehaviour.SpriteRenderers.ForEach(x => x.materials = x.materials.Where(a => a.name.Contains(effectKey) == false).ToArray());
                return;
            }

            if (stateBehaviour.SpriteRenderer != null)
                stateBehaviour.SpriteRenderer.materials = stateBehaviour.SpriteRenderer.materials.Where(x => x.name.Contains(effectKey) == false).ToArray();
        }

        /// <summary>
        /// Value is DefaultValue scaled by Coefficient, e.g. 0.1 × 2 = 0.2. Each nested group holds
        /// one extension's settings, serialized through backing fields so they can be set in assets
        /// while staying read-only in code.
        /// </summary>
        [Serializable]
        public class amk : ExtendableData {
            public override float Value => DefaultValue * Coefficient;

            [field: SerializeField]
            public Fire FireMerge { get; private set; } = new Fire();
            [field: SerializeField]
            public Bleeding BleedingMerge { get; private set; } = new Bleeding();
            [field: SerializeField]
            public Curse CurseMerge { get; private set; } = new Curse();
            [field: SerializeField]
            public Electric ElectricMerge { get; private set; } = new Electric();

            [Serializable] public class Electric {
                [field: SerializeField]
                public float OverlapRadius { get; private set; } = 1.5f;
                [field: SerializeField]
                public int TransferCount { get; private set; } = 1;
                [field: SerializeField]
                public int IncrementPerLevel { get; private set; } = 1;
                [field: SerializeField]
                public int TransferChance { get; private set; } = 30;
            }

            [Serializable] public class Fire {
                [field: SerializeField]
                public int SpawnChance { get; private set; } = 30;
                [field: SerializeField]
                public float StunForce { get; private set; } = 1f;
                [field: SerializeField]
                public float StunDuration { get; private set; } = 1f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 1f;
            }
            [Serializable] public class Bleeding {
                [field: SerializeField]
                public float StackInterval { get; private set; } = 0.8f;
                [field: SerializeField]
                public int MaxStacksCount { get; private set; } = 2;
                [field: SerializeField]
                public int IncrementPerLevel { get; private set; } = 1;
            }
            [Serializable] public class Curse {
                [field: SerializeField]
                public int StackedCountForStun { get; private set; } = 3;
                [field: SerializeField]
                public float StunForce { get; private set; } = 2f;
                [field: SerializeField]
                public float StunDuration { get; private set; } = 1f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 1f;
            }
        }
    }
}
