/*
 * Runs a chain-lightning status effect. After one TransferDuration delay it damages the object it
 * sits on, and after a second delay it hops a clone of itself to the nearest object within
 * OverlapRadius that is not yet in effectedGameObjects, then asks to be removed. TransferCount
 * limits the number of hops. The effectedGameObjects list is handed to every clone, so the whole
 * chain shares one record of visited objects. Merged effects change this: slowdown cuts hops and
 * raises damage, bleeding refills hops, fire may add a fire effect, and knockback and curse
 * subscribe to onEffectTriggerered, which fires on each hop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Effects.Base;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;
using Extensions;
using Models;
using Custom;

namespace Effects.Concrete
{
    public class ElectricEffect : ExtendableEffect
    {
        [Serializable]
        public class Data : ExtendableData
        {
            [field: SerializeField, Header("Уникальное")] public float OverlapRadius { get; private set; } = 1.5f;
            
            public int TransferCount = 5;
            
            [field: SerializeField] public float TransferDuration { get; private set; } = 0.3f;

            [field: SerializeField, Header("Мержи")] public SlowDown SlowDownMerge { get; private set; } = new();
            [field: SerializeField] public Fire FireMerge { get; private set; } = new();
            [field: SerializeField] public Curse CurseMerge { get; private set; } = new();
            [field: SerializeField] public Bleeding BleedingMerge { get; private set; } = new();

            [HideInInspector] public int AdditionalTransferCount;
            public bool IsBleedingApplyed;
            public bool IsSlowDownApplyed;
            [HideInInspector] public float DamageModifier = 1;

            /// <summary>
            /// Field initializers run before this body, so BleedingMerge already exists here.
            /// AdditionalTransferCount takes the Bleeding value at construction time, which is 1 by
            /// default.
            /// </summary>
            public Data()
            {
                AdditionalTransferCount = BleedingMerge.AdditionalTransferCount;
            }

            [Serializable]
            public class Bleeding
            {
                [field: SerializeField] public int AdditionalTransferCount { get; private set; } = 1;
                [field: SerializeField] public int IncrementPerLevel { get; private set; } = 1;
            }
            
            [Serializable]
            public class SlowDown
            {
                [field: SerializeField] public float TransferCountDivision { get; private set; } = 1.5f;
                [field: SerializeField] public float DamagePercentModifier { get; private set; } = 0.3f;
                [field: SerializeField] public float DamageIncrementPerLevel { get; private set; } = 0.05f;
            }

            [Serializable]
            public class Fire
            {
                [field: SerializeField] public int FireChance { get; private set; } = 10;
            }

            [Serializable]
            public class Curse
            {
                [field: SerializeField] public float ExplosionRadius { get; private set; } = 0.5f;
                [field: SerializeField] public int Damage { get; private set; } = 15;
                [field: SerializeField] public int IncrementPerLevel { get; private set; } = 5;
                [field: SerializeField] public int Chance { get; private set; } = 30;
            }
        }
        
        private ResourcesManager resourcesManager;
        private Data data;
        private EffectParticle.Pool particlesPool;
        private CurseExplosionParticles.Pool curseExplosionParticles;
        private AudioManagerFmod audioManager;

        public ElectricEffect(
            Data data, 
            ICommunicate owner, 
            ResourcesManager resourcesManager,
            EffectParticle.Pool particlesPool,
            AudioManagerFmod audioManager,
            CurseExplosionParticles.Pool curseExplosionParticles) : base(data, owner)
        {
            this.data = data;
            this.resourcesManager = resourcesManager;
            this.particlesPool = particlesPool;
            this.audioManager = audioManager;
            this.curseExplosionParticles = curseExplosionParticles;
        }
        
        private const string effectKey = "fx_electric_status";
        private Subject<Unit> onEffectTriggerered = new();
        private List<ICommunicate> effectedGameObjects = new();
        public override ColorStorage.Effects.EffectColors AssociatedColors => ColorStorage.Effects.Eletricity;
        public override bool IsApplyingOnCorpses => true;
        
        /// <summary>
        /// The count from ExtensionsCount scales each per-level formula as base + increment ×
        /// (count − 1). For example, a count of 3 gives curse damage 15 + 5 × 2 = 25, and the
        /// bleeding value 1 + 1 × 2 = 3. Knockback and fire take the Value of a freshly created
        /// effect of that type. Unknown names yield 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level)
        {
            int count = ExtensionsCount(extensionName, level);

            return extensionName switch
            {
                nameof(ElectricEffect) => data.Value,
                nameof(SlowdownEffect) => data.SlowDownMerge.DamagePercentModifier +
                                          data.SlowDownMerge.DamageIncrementPerLevel * (count - 1),
                nameof(KnockbackEffect) => eur.Create(typeof(KnockbackEffect), count, null).BaseData.Value,
                nameof(FireEffect) => eur.Create(typeof(FireEffect), count, null).BaseData.Value,
                nameof(BleedingEffect) => data.AdditionalTransferCount +
                                          data.BleedingMerge.IncrementPerLevel * (count - 1),
                nameof(CurseEffect) => data.CurseMerge.Damage + data.CurseMerge.IncrementPerLevel * (count - 1),
                _ => 1
            };
        }

        public override void ApplyExtension(Effect effect, int count)
        {
            // extensionValue is computed once here. The curse subscription captures it, so later
            // hops reuse the damage fixed at apply time.
            float extensionValue = GetExtensionValue(effect.GetType().Name, count);

            switch (effect)
            {
                // Hops are divided and rounded up, so 5 / 1.5 = 3.33 becomes 4. DamageModifier
                // becomes 1 + (0.3 + 0.05 × (count − 1)), for example 1.3 at count 1, and OnEnter
                // multiplies damage by it. The flag lets a later bleeding merge scale its refill
                // the same way.
                case SlowdownEffect:
                    data.TransferCount = Mathf.CeilToInt(data.TransferCount / data.SlowDownMerge.TransferCountDivision);
                    data.DamageModifier = 1 + extensionValue;
                    data.IsSlowDownApplyed = true;
                    break;
                case KnockbackEffect:
                    // On every hop a new knockback effect is added to the current object. If a
                    // target still remains, it points from this object toward the closest target.
                    // ClosestTarget is read at trigger time, after the hopped-from object was
                    // added to the visited list.
                    onEffectTriggerered.Subscribe(_ =>
                    {
                        var knockbackEffect = (KnockbackEffect)eur.Create(typeof(KnockbackEffect), count, Owner);

                        var target = ClosestTarget;
                        if (target != null)
                        {
                            Vector3 direction = target.GameObject.transform.position - ApplyedObject.GameObject.transform.position;

                            knockbackEffect.Direction = direction;
                        }

                        ApplyedObject.AddEffect(knockbackEffect);
                    }).AddTo(Disposable);
                    break;
                case FireEffect:
                    // The chance is rolled once, when the extension is applied, not on each hop.
                    if (Utils.RandomChance(data.FireMerge.FireChance))
                    {
                        Utils.AddEffect(typeof(FireEffect), Owner, false, 1);
                    }
                    break;
                case BleedingEffect:
                    // Hops are refilled only once the chain has run out and only once per data.
                    // Example: a value of 3 with slowdown gives ceil(3 / 1.5) = 2. The clamp keeps
                    // the refill at 1 or more.
                    if (data.TransferCount <= 0 && !data.IsBleedingApplyed)
                    {
                        if (data.IsSlowDownApplyed)
                            extensionValue = Mathf.CeilToInt(extensionValue / data.SlowDownMerge.TransferCountDivision);
                        data.TransferCount = (int)Mathf.Clamp(extensionValue, 1, extensionValue);
                        data.IsBleedingApplyed = true;
                    }
                    
                    // If no unvisited object is in range, the visited list is cleared so the
                    // refilled hops can jump back to objects already struck.
                    if (!Targets.IsEmpty())
                        break;
                    
                    effectedGameObjects.Clear();
                    break;
                case CurseEffect:
                    // On each hop the Chance roll decides whether an explosion hits every object
                    // within ExplosionRadius around the current object, each taking the captured
                    // curse damage and a particle.
                    onEffectTriggerered
                        .Where(_ => Utils.RandomChance(data.CurseMerge.Chance))
                        .Subscribe(_ =>
                        {
                            var targets = Utils.Overlap(data.CurseMerge.ExplosionRadius, false);
                            
                            curseExplosionParticles.Spawn(ApplyedObject.GameObject.transform.position, data.CurseMerge.ExplosionRadius, null);
                            
                            targets.ForEach(target =>
                            {
                                var damageData = Utils.GetDamage(extensionValue, ColorStorage.Effects.Curse.Ui, ApplyedObject, DamageSource.CurseEffect);
                                target.DealDamage(damageData);
                                
                                particlesPool.Spawn(target.GameObject.transform.position, target.GameObject.transform, ColorStorage.Effects.Curse.Sphere);
                            });
                        }).AddTo(Disposable);
                    break;
            }
        }
        
        /// <summary>
        /// Re-queries the overlap on every access, so the result reflects positions at the moment
        /// it is read.
        /// </summary>
        private List<ICommunicate> Targets => Utils.Overlap(data.OverlapRadius, false)
            .Where(communicate => !effectedGameObjects.Contains(communicate))
            .ToList();

        /// <summary>
        /// Orders the unvisited objects by distance from this object and returns the nearest, or
        /// null when none remain.
        /// </summary>
        private ICommunicate ClosestTarget => Targets.Where(x => x != null)
            .OrderBy(target => Vector3.Distance(ApplyedObject.GameObject.transform.position,
                target.GameObject.transform.position))
            .FirstOrDefault();

        /// <summary>
        /// Fills the format placeholder in the base description text with the fire or curse chance.
        /// </summary>
        public override ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1)
        {
            var info = base.GetExtensionInfo(extensionType, level);

            if (extensionType == typeof(FireEffect))
                info.Info = string.Format(info.Info, data.FireMerge.FireChance);
            if (extensionType == typeof(CurseEffect))
                info.Info = string.Format(info.Info, data.CurseMerge.Chance);

            return info;
        }

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);

            if (target == null)
                return;
            
            // For example, Value 10 with a slowdown modifier of 1.3 deals 13 damage.
            var resultValue = data.Value * data.DamageModifier;

            var damageData = new DamageData(resultValue, 0, 0, AssociatedColors.Ui, 
                ApplyedObject.GameObject.transform.position, 
                false, 
                target, 
                Owner, 
                StateReactionType.Hit, 
                source: DamageSource.ElectricityEffect);

            var renderer = ApplyedObject.SpriteRenderer;
            // The electric material is appended to the renderer materials only when it exists and
            // the object has a renderer. For a player it goes on every sprite renderer in
            // SpriteRenderers. OnExit strips it again by name.
            resourcesManager.Materials.TryGetValue(effectKey, out var material);
            if (material != null && renderer != null)
            {
                if (ApplyedObject is PlayerStateBehaviour behaviour)
                {
                    behaviour.SpriteRenderers.ForEach(x =>
                    {
                        x.materials = x.materials.Append(material).ToArray();
                    });
                }
                else if(ApplyedObject != null && ApplyedObject.SpriteRenderer != null)
                {
                    ApplyedObject.SpriteRenderer.materials = ApplyedObject.SpriteRenderer.materials.Append(material).ToArray();
                }
            }

            // The total time from entering to hopping is twice TransferDuration, 0.6 s by default.
            // The sequence is added to Disposable, so disposing the effect before then cancels
            // both the damage and the hop.
            MyObservable.Just()
                .Delay(TimeSpan.FromSeconds(data.TransferDuration))
                .Do(_ =>
                {
                    // The health check keeps the effect from damaging a dead object, which can
                    // carry it because IsApplyingOnCorpses is true.
                    if (ApplyedObject.GetStats().Health.Value > 0)
                    {
                        ApplyedObject.DealDamage(damageData);
                    }
                    
                    audioManager.Play(new FmodAudioData("SFX/Electricity", ApplyedObject.GameObject.transform));
                })
                .Delay(TimeSpan.FromSeconds(data.TransferDuration))
                .Select(_ => ClosestTarget)
                .Where(d => d != null && data.TransferCount > 0)
                .Subscribe(communicate =>
                {
                    effectedGameObjects.Add(target);
                    // The trigger fires before the clone is made, so knockback and curse
                    // subscribers act around the object being left.
                    onEffectTriggerered.OnNext(Unit.Default);
                    data.TransferCount--;

                    // The clone gets the same visited list instance, so every link in the chain
                    // adds to and checks one shared list.
                    var effect = Utils.CloneExtendable<ElectricEffect>(this, true, typeof(SlowdownEffect));
                    effect.effectedGameObjects = effectedGameObjects;
                    
                    communicate.AddEffect(effect);
                    RemoveNow?.Invoke(data.Type);
                }).AddTo(Disposable);
        }

        /// <summary>
        /// The electric material is matched with Contains on its name rather than by reference, so
        /// materials whose names carry a suffix beyond effectKey are still removed.
        /// </summary>
        public override void OnExit()
        {
            switch (ApplyedObject)
            {
                case PlayerStateBehaviour behaviour:
                    behaviour.SpriteRenderers.ForEach(x =>
                    {
                        x.materials = x.materials.Where(a => !a.name.Contains(effectKey)).ToArray();
                    });
                    break;
                default:
                    if (ApplyedObject.SpriteRenderer != null)
                        ApplyedObject.SpriteRenderer.materials = ApplyedObject.SpriteRenderer.materials.Where(x => !x.name.Contains(effectKey)).ToArray();
                    break;
            }
        }
    }
}
