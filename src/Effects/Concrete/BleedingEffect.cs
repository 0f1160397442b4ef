/*
 * Applies a stacking bleed to a target. OnEnter appends a bleeding material to the target's
 * renderers and starts a per-frame timer that deals damage once per second, equal to the summed
 * values of all active stacks. The nested Data groups tune merges with other effect types.
 * GetExtensionValue turns a merge's stack count into a number, and ApplyExtension uses that number
 * to wire the merge's behavior onto this instance. Subscriptions go into the base Disposable, and
 * OnExit strips the material again by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Effects.Base;
using Managers;
using Models;
using ScrObj;
using UniRx;
using UnityEngine;
using Zenject;

namespace Effects.Concrete
{
    public class BleedingEffect : ExtendableEffect
    {
        [Serializable]
        public new class Data : ExtendableEffect.ExtendableData
        {
            /// <summary>
            /// Per-instance copy of the electric transfer count. It is seeded from ElectricMerge in
            /// the constructor and lowered by one on each chain transfer, while the serialized
            /// ElectricMerge value stays fixed.
            /// </summary>
            [HideInInspector]
            public int TransferCount;
            /// <summary>
            /// Multiplies each bleed tick when the target is the player; with the default 0.2, a
            /// tick of 8 becomes 1.6.
            /// </summary>
            [field: SerializeField] public float DamageModifierForPlayer { get; private set; } = 0.2f;

            [field: SerializeField] public Electric ElectricMerge { get; private set; } = new Electric();

            [field: SerializeField] public SlowDown SlowDownMerge { get; private set; } = new SlowDown();

            [field: SerializeField] public Fire FireMerge { get; private set; } = new Fire();

            [field: SerializeField] public Curse CurseMerge { get; private set; } = new Curse();
            [field: SerializeField] public Knockback KnockbackMerge { get; private set; } = new Knockback();

            /// <summary>
            /// ElectricMerge is assigned by its field initializer before this body runs, so
            /// TransferCount starts at that object's value, 1 by default.
            /// </summary>
            public Data()
            {
                TransferCount = ElectricMerge.TransferCount;
            }

            public void AddLifeTime(float lifeTime)
            {
                LifeTime = LifeTime + lifeTime;
            }

            [Serializable]
            public class Knockback
            {
                [field: SerializeField] public int KnockBackChange { get; private set; } = 25;
            }

            [Serializable]
            public class Electric
            {
                [field: SerializeField] public float OverlapRadius { get; private set; } = 1.5f;

                [field: SerializeField]
                public int TransferCount
                {
                    get;
                    private set;
                } = 1;

                [field: SerializeField] public int IncrementValue { get; private set; } = 2;

                [field: SerializeField]
                public float TransferDuration { get; private set; } = 0.3f;
            }

            [Serializable]
            public class SlowDown
            {
                [field: SerializeField]
                public float AdditionalLifetime { get; private set; } = 1f;

                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 1f;
            }

            [Serializable]
            public class Fire
            {
                [field: SerializeField] public float EffectSphereSpawnChance { get; private set; } = .05f;

                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 0.03f;
            }

            [Serializable]
            public class Curse
            {
                [field: SerializeField] public int StacksForAdditionalDamage { get; private set; } = 3;

                [field: SerializeField] public int AdditionalDamage { get; private set; } = 20;

                [field: SerializeField] public int IncrementPerLevel { get; private set; } = 10;
            }
        }

        private Data data;
        private const string effectKey = "fx_bleeding_status";


        private ResourcesManager resourcesManager;
        private EffectSpark.Pool effectSparkPool;
        private AudioManagerFmod audioManager;

        /// <summary>
        /// The effect keeps running until elapsed time passes LifeTime, so AddLifeTime directly
        /// lengthens it.
        /// </summary>
        public override bool IsRunning => data.ElapsedTime <= data.LifeTime;

        /// <summary>
        /// Seconds accumulated since the last bleed tick. It is reset to zero after each tick, so
        /// any overshoot past the interval is discarded.
        /// </summary>
        private float counter = 0;

        private readonly float actionInterval = 1f;
        /// <summary>
        /// Objects the electric chain has already visited. Clones made for a transfer are handed
        /// this same list, so the chain never returns to a visited target.
        /// </summary>
        List<ICommunicate> effectedGameObjects = new();
        public int TransferCount;
        public BleedingEffect(Data data, ICommunicate owner, ResourcesManager resourcesManager, EffectFactory effectFactory, EffectSpark.Pool effectSparkPool, AudioManagerFmod audioManager) : base(data, owner)
        {
            this.data = data;
            this.resourcesManager = resourcesManager;
            this.eur = effectFactory;
            this.effectSparkPool = effectSparkPool;
            this.audioManager = audioManager;
            // Enables stacking on the stack container; the damage tick sums the values of its
            // active stacks.
            Stacks.IsStacking = true;
        }

        public override ColorStorage.Effects.EffectColors AssociatedColors
        {
            get
            {
                return ColorStorage.Effects.Bleeding;
            }
        }

        protected override float ActionInterval => actionInterval;

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);
            if (target == null)
                return;

            // The material is optional: if the key is missing, the visual is skipped but damage
            // ticks still start.
            resourcesManager.Materials.TryGetValue(effectKey, out var material);
            if (material != null)
            {
                // The player can carry several sprite renderers, so every one gets the material;
                // other actors use their single SpriteRenderer. The arrays are rebuilt and
                // reassigned because Unity's materials property returns a copy.
                if (ApplyedObject is PlayerStateBehaviour player)
                    player.SpriteRenderers.ForEach(x => x.materials = x.materials.Append(material).ToArray());
                else if (ApplyedObject.SpriteRenderer != null)
                    ApplyedObject.SpriteRenderer.materials = ApplyedObject.SpriteRenderer.materials.Append(material).ToArray();
            }

            // Each active stack bleeds its value every actionInterval
            Observable.EveryUpdate().Subscribe(_ =>
            {
                counter += Time.deltaTime;
                // No tick happens while the interval hasn't elapsed, the object is destroyed, or
                // health is already zero. The counter keeps growing meanwhile, so the next allowed
                // frame ticks at once.
                if (counter < actionInterval || ApplyedObject.GameObject == null || ApplyedObject.GetStats().Health.Value <= 0)
                    return;

                counter = 0;
                // Example: active stacks with values 3 and 5 deal 8 per tick.
                var damage = Stacks.ActiveStacks.Sum(x => x.BaseData.Value);
                if (ApplyedObject is PlayerStateBehaviour)
                    damage *= data.DamageModifierForPlayer;
                ApplyedObject.DealDamage(Utils.GetDamage(damage, AssociatedColors.Ui, ApplyedObject, DamageSource.BleedingEffect));
            }).AddTo(Disposable);
        }

        /// <summary>
        /// Converts the number of merges of a given effect type at a level into a strength. Most
        /// cases add a per-level increment for each stack beyond the first, so one stack yields the
        /// base value. Unknown names give 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level)
        {
            int stacks;
            float value;
            stacks = ExtensionsCount(extensionName, level);
            switch (extensionName)
            {
                case nameof(ElectricEffect):
                    // With defaults, TransferCount 1, IncrementValue 2 and three stacks give 1 + 2
                    // × 2 = 5. This reads the per-instance TransferCount, which drops as transfers
                    // happen.
                    value = data.TransferCount + (data.ElectricMerge.IncrementValue * (stacks - 1));
                    break;
                case nameof(SlowdownEffect):
                    // Extra seconds of lifetime; two stacks with defaults give 1 + 1 × 1 = 2.
                    value = data.SlowDownMerge.AdditionalLifetime + (data.SlowDownMerge.IncrementPerLevel * (stacks - 1));
                    break;
                case nameof(KnockbackEffect):
                    // Uses the value of a freshly created knockback effect at this stack count.
                    value = eur.Create(typeof(KnockbackEffect), stacks, null).BaseData.Value;
                    break;
                case nameof(FireEffect):
                    // Spawn chance as a fraction; three stacks give 0.05 + 0.03 × 2 = 0.11.
                    value = data.FireMerge.EffectSphereSpawnChance + (data.FireMerge.IncrementPerLevel * (stacks - 1));
                    break;
                case nameof(BleedingEffect):
                    value = data.Value;
                    break;
                case nameof(CurseEffect):
                    // Two stacks give 20 + 10 × 1 = 30.
                    value = data.CurseMerge.AdditionalDamage + (data.CurseMerge.IncrementPerLevel * (stacks - 1));
                    break;
                default:
                    value = 1;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Wires one merge onto this instance according to the runtime type of the merged effect.
        /// activeValue comes from GetExtensionValue keyed by the effect's class name, so the names
        /// in that switch must match these types. Each subscription is added to Disposable so it
        /// ends with the effect.
        /// </summary>
        public override void ApplyExtension(Effect effect, int count)
        {
            float activeValue = GetExtensionValue(effect.GetType().Name, count);
            switch (effect)
            {
                case ElectricEffect:
                    Disposable.Add(MyObservable.Just().Delay(System.TimeSpan.FromSeconds(data.ElectricMerge.TransferDuration)).Subscribe(_ =>
                   {
                       // The current holder is recorded before searching, so the overlap cannot
                       // pick the object already bleeding in this chain.
                       effectedGameObjects.Add(ApplyedObject);
                       // Takes the first overlapped object not yet visited; if none is found, the
                       // chain stops here.
                       ICommunicate target = Utils.Overlap(data.ElectricMerge.OverlapRadius).FirstOrDefault(communicate => !effectedGameObjects.Contains(communicate));
                       if (target != null)
                       {
                           if (activeValue > 0)
                           {
                               data.TransferCount--;
                               var applyedEffect = Utils.CloneExtendable<BleedingEffect>(this);
                               // The clone shares the visited list, so the next hop also skips
                               // every earlier target.
                               applyedEffect.effectedGameObjects = effectedGameObjects;
                               target.AddEffect(applyedEffect);
                           }
                       }
                   }));
                    break;
                case SlowdownEffect:
                    // Extends this instance now, and every stack added to AllStacks later, by the
                    // same amount. The cast requires every added stack to be a BleedingEffect.
                    data.AddLifeTime(activeValue);
                    Disposable.Add(Stacks.AllStacks.ObserveAdd().Subscribe(x =>
                    {
                        ((BleedingEffect)x.Value).data.AddLifeTime(activeValue);
                    }));
                    break;
                case KnockbackEffect:
                    // On each action interval, rolls RandomChance with KnockBackChange (25 by
                    // default). On success it adds a knockback effect built at the merge's count
                    // to the bleeding object.
                    Disposable.Add(OnActionInterval.Where(_ => Utils.RandomChance(data.KnockbackMerge.KnockBackChange)).Subscribe(_ =>
                    {
                        ApplyedObject.AddEffect(eur.Create(typeof(KnockbackEffect), count));
                    }));
                    break;
                case FireEffect:
                    // activeValue is a fraction, so it is scaled to an integer percent before
                    // rolling; for 0.11 the roll uses roughly 11 because the cast truncates. On
                    // success, a spark carrying a clone of this bleed spawns at the object's
                    // position.
                    Disposable.Add(OnActionInterval.Where((_) => Utils.RandomChance((int)(activeValue * 100))).Subscribe(_ =>
                 {
                     effectSparkPool.Spawn(ApplyedObject.GameObject.transform.position, null, Utils.CloneExtendable<BleedingEffect>(this));
                 }));
                    break;
                case CurseEffect:
                    Disposable.Add(OnActionInterval.Subscribe(_ =>
                    {
                        // The burst fires only once at least StacksForAdditionalDamage stacks (3
                        // by default) are active.
                        if (Stacks.ActiveStacks.Count() >= data.CurseMerge.StacksForAdditionalDamage)
                        {
                            // Damage is AdditionalDamage times the merge count, for example 20 × 2
                            // = 40. Its position is 0.1 units from the object in a random
                            // direction.
                            DamageData damageData = new DamageData(data.CurseMerge.AdditionalDamage * count, 0, 0, ColorStorage.Effects.Curse.Ui, ((Vector2)ApplyedObject.GameObject.transform.position + UnityEngine.Random.insideUnitCircle.normalized * 0.1f), true, ApplyedObject, null, StateReactionType.ByType, default, true, null, DamageSource.CurseEffect);
                            // The bleeding sound plays only if the hit landed. It goes through the
                            // behavior manager when one is available, otherwise directly through
                            // the audio manager.
                            if (ApplyedObject.DealDamage(damageData).IsDamaged)
                            {
                                if (eus != null && ApplyedObject.GetBehaviorManager() != null)
                                {
                                    ApplyedObject.GetBehaviorManager()?
                                   .Damage(new FmodAudioData(
                                                                                     "SFX/Bleeding",
                                                                                     eus.transform,
                                                                                     null, 0, true), eus.DamageStateDefault.Duration);
                                }
                                else
                                {
                                    audioManager.Play(new FmodAudioData(
                                                            "SFX/Bleeding",
                                                            ApplyedObject.GameObject.transform,
                                                            null, 0, true));
                                }
                            }
                            // Invokes RemoveNow with this effect's type after each burst that met
                            // the stack threshold, whether or not the damage landed.
                            RemoveNow?.Invoke(BaseData.Type);
                        }
                    }));
                    break;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (ApplyedObject is PlayerStateBehaviour state)
            {
                state.SpriteRenderers.ForEach(x =>
                {
                    // Removes every material whose name contains the bleeding key, undoing OnEnter
                    // for each player renderer.
                    x.materials = x.materials.Where(a => !a.name.Contains(effectKey)).ToArray();
                });
            }
            else if (ApplyedObject.SpriteRenderer != null)
            {
                ApplyedObject.SpriteRenderer.materials = ApplyedObject.SpriteRenderer.materials.Where(x => !x.name.Contains(effectKey)).ToArray();
            }
        }

        public override ExtensionInfo GetExtensionInfo(System.Type extensionType, int level = 1)
        {
            ExtensionInfo info = base.GetExtensionInfo(extensionType, level);
            if (extensionType == typeof(KnockbackEffect))
            {
                // For knockback merges, the info text's format placeholder is filled with the
                // knockback chance; other types keep the base text.
                info.Info = string.Format(info.Info, data.KnockbackMerge.KnockBackChange);
            }
            return info;
        }
    }
}
