/*
 * Applies a burning status to a target. On entry it tints the target's sprite renderers with a
 * fire material. Then, on every action interval, it deals fire damage and may spawn a spark
 * sphere. Each spawned sphere is pushed through a subject, so extensions merged in by
 * ApplyExtension (electric, curse, knockback) can attach behavior to it, while bleeding and
 * slowdown change stacking, per-tick damage and lifetime. Per-tick state lives in stackedDamage
 * and in the FireData instance passed to the constructor, which ApplyExtension writes into. OnExit
 * removes the fire material again by matching its key in material names.
 */
using System;
using System.Linq;
using Communicate;
using DG.Tweening;
using Effects.Base;
using Managers;
using Models;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Effects.Concrete
{
    public class FireEffect : ExtendableEffect
    {
        /// <summary>
        /// When true, Burn scales damage dealt to a PlayerStateBehaviour by
        /// DamageModifierForPlayer; other targets are unaffected.
        /// </summary>
        public bool NeedReduceFireDamageForPlayer = true;
        private ResourcesManager resourcesManager;
        private EffectSpark.Pool effectSparkPool;
        private AudioManagerFmod audioManager;
        private int level;
        private float startValue;
        private float incrementValue;
        /// <summary>
        /// Emits the sphere of each spark spawned by Burn; the extension subscriptions made in
        /// ApplyExtension attach their magnetic, explosive or knockback behavior to this stream.
        /// </summary>
        private Subject<EffectSphere> onProjectileSpawned = new();
        private DamageData fireDamageData;
        private EffectFactory effectFactory;
        /// <summary>
        /// Same object handed to the base constructor; ApplyExtension writes spawn chance and
        /// lifetime into it, so those changes persist on this instance.
        /// </summary>
        private FireData data;
        /// <summary>
        /// Base damage of each tick before the player modifier; it starts at data.Value in OnEnter
        /// and is recomputed from active stacks once a bleeding extension is applied.
        /// </summary>
        private float stackedDamage;
        
        /// <summary>
        /// Used both as the lookup key for the burning material and as the substring OnExit matches
        /// to strip it, so the material's name must contain it.
        /// </summary>
        private const string effectKey = "fx_firing_status";
        
        [Serializable]
        public class FireData : ExtendableData
        {
            public void SetLifeTime(float value)
            {
                LifeTime = value;
            }
            
            /// <summary>
            /// Integer chance handed to Utils.RandomChance each tick; an electric extension adds
            /// its fraction times 100, e.g. 0.05 adds 5, turning 10 into 15.
            /// </summary>
            public int SpawnFireSphereChance = 10;
            [field: SerializeField]
            public float DamageInterval { get; private set; } = 1f;
            [field: SerializeField]
            public float DamageModifierForPlayer { get; private set; } = 0.2f;
            [field: SerializeField]
            public Electric ElectricMerge { get; private set; } = new();
            [field: SerializeField]
            public SlowDown SlowDownMerge { get; private set; } = new();
            [field: SerializeField]
            public Bleeding BleedingMerge { get; private set; } = new();
            [field: SerializeField]
            public Curse CurseMerge { get; private set; } = new();

            [Serializable]
            public class Electric
            {
                [field: SerializeField]
                public float AdditionalFireSphereChance { get; private set; } = 0.05f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 0.05f;
                [field: SerializeField]
                public float SparklesSpeed { get; private set; } = 2;
                [field: SerializeField]
                public float SparklesMagneticDelay { get; private set; } = 0.5f;
                [field: SerializeField]
                public float Radius { get; private set; } = 2;
                [field: SerializeField]
                public string Layer { get; private set; } = "Enemy";
            }

            [Serializable]
            public class Bleeding
            {
                [field: SerializeField]
                public int IncrementValuePerLevel { get; private set; } = 1;
                [field: SerializeField]
                public int DamagePerStack { get; private set; } = 5;
            }

            [Serializable]
            public class SlowDown
            {
                [field: SerializeField]
                public float AdditionalLifeTime { get; private set; } = 1f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 1f;
            }

            [Serializable]
            public class Curse
            {
                [field: SerializeField]
                public float ExplosionTime { get; private set; } = 3;
                [field: SerializeField]
                public float Damage { get; private set; } = 20f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 5f;
                [field: SerializeField]
                public float Radius { get; private set; } = 1.5f;
                [field: SerializeField]
                public string Layer { get; private set; } = "Enemy";
            }
        }

        public FireEffect(FireData data,
            ICommunicate owner,
            ResourcesManager resourcesManager,
            EffectFactory effectFactory,
            EffectSpark.Pool effectSparkPool,
            AudioManagerFmod audioManager) : base(data, owner)
        {
            this.data = data;
            Owner = owner;
            this.resourcesManager = resourcesManager;
            this.effectSparkPool = effectSparkPool;
            this.effectFactory = effectFactory;
            this.audioManager = audioManager;
        }

        public override ColorStorage.Effects.EffectColors AssociatedColors => ColorStorage.Effects.Fire;

        /// <summary>
        /// Drives OnActionInterval, so Burn runs once per DamageInterval seconds.
        /// </summary>
        protected override float ActionInterval => data.DamageInterval;

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);
            // Base entry runs first; without a target there is nothing to tint or burn, so no
            // damage subscription is made.
            if (target == null)
                return;

            // A missing material only skips the tint; burning still starts.
            resourcesManager.Materials.TryGetValue(effectKey, out var material);
            if (material != null)
            {
                // Players carry several renderers, so each non-null one gets the material; other
                // targets only have their single SpriteRenderer.
                if (ApplyedObject is PlayerStateBehaviour player)
                    player.SpriteRenderers.Where(x => x != null).ForEach(x => AppendMaterials(material, x));
                else if (ApplyedObject.SpriteRenderer != null)
                    AppendMaterials(material, ApplyedObject.SpriteRenderer);
            }

            stackedDamage = data.Value;
            // Tied to Disposable, so the periodic damage stops when the effect's subscriptions are
            // disposed.
            OnActionInterval.Subscribe(_ => Burn()).AddTo(Disposable);
        }

        private void Burn()
        {
            // Skips ticks on a destroyed object or a target already at zero health, so dead
            // targets take no more damage and spawn no spheres.
            if (ApplyedObject.GameObject == null || ApplyedObject.GetStats().Health.Value <= 0)
                return;

            var damage = stackedDamage;
            if (NeedReduceFireDamageForPlayer && ApplyedObject is PlayerStateBehaviour)
                damage *= data.DamageModifierForPlayer;

            fireDamageData = Utils.GetDamage(damage, AssociatedColors.Ui, ApplyedObject, DamageSource.FireEffect);
            ApplyedObject.DealDamage(fireDamageData);

            // The sphere roll happens each tick after the damage; subscribers on
            // onProjectileSpawned receive the spark's sphere right away.
            if (Utils.RandomChance(data.SpawnFireSphereChance))
            {
                var spark = effectSparkPool.Spawn(ApplyedObject.GameObject.transform.position, null, this);
                onProjectileSpawned.OnNext(spark.AssignedSphere);
            }
        }

        /// <summary>
        /// Count comes from ExtensionsCount, and each formula grows linearly from its base at count
        /// 1. Electric at count 3: 0.05 + 0.05*2 = 0.15; curse at count 3: 20 + 5*2 = 30 damage;
        /// bleeding at count 2: 1*2 + 1 = 3 max stacks. Unknown names yield 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level)
        {
            var count = ExtensionsCount(extensionName, level);
            return extensionName switch
            {
                nameof(ElectricEffect) => data.ElectricMerge.AdditionalFireSphereChance + data.ElectricMerge.IncrementPerLevel * (count - 1),
                nameof(SlowdownEffect) => data.SlowDownMerge.AdditionalLifeTime + data.SlowDownMerge.IncrementPerLevel * (count - 1),
                nameof(KnockbackEffect) => effectFactory.Create(typeof(KnockbackEffect), count).BaseData.Value,
                nameof(FireEffect) => data.Value,
                nameof(BleedingEffect) => data.BleedingMerge.IncrementValuePerLevel * count + 1,
                nameof(CurseEffect) => data.CurseMerge.Damage + data.CurseMerge.IncrementPerLevel * (count - 1),
                _ => 1f
            };
        }
        
        public override void ApplyExtension(Effect effectType, int count)
        {
            // Computed once here and captured by the subscriptions below, so later level changes
            // do not reach them.
            var extensionValue = GetExtensionValue(effectType.GetType().Name, count);
            
            switch (effectType)
            {
                case ElectricEffect:
                    // Converts the fraction to whole percent points; the cast truncates, so 0.149
                    // adds 14.
                    data.SpawnFireSphereChance += (int)(extensionValue * 100);
                    // Each sphere gets ApplyMagnetic only after SparklesMagneticDelay seconds,
                    // using the electric speed, radius and layer mask.
                    onProjectileSpawned.Delay(TimeSpan.FromSeconds(data.ElectricMerge.SparklesMagneticDelay))
                        .Subscribe(fireProjectile =>
                        {
                            fireProjectile.ApplyMagnetic(data.ElectricMerge.SparklesSpeed, data.ElectricMerge.Radius, LayerMask.GetMask(data.ElectricMerge.Layer), this);
                        })
                        .AddTo(Disposable);

                    break;
                case SlowdownEffect slowdownEffect:
                    // Extends the burn duration by the extension value; count 2 adds 1 + 1*1 = 2
                    // seconds.
                    data.SetLifeTime(data.LifeTime + extensionValue);
                    break;
                case KnockbackEffect knockbackEffect:
                    onProjectileSpawned.Subscribe(x =>
                        {
                            var effect = (KnockbackEffect)effectFactory.Create(typeof(KnockbackEffect), count);
                            // A new knockback at level count is made per sphere, pointing from the
                            // sphere to the burning object, so the push goes away from where the
                            // sphere appeared.
                            effect.Direction = ApplyedObject.GameObject.transform.position - x.transform.position;
                            
                            ApplyedObject.AddEffect(effect);
                        })
                        .AddTo(Disposable);
                    break;
                case BleedingEffect:
                    // Bleeding turns on stacking and caps the number of stacks at the extension
                    // value.
                    Stacks.IsStacking = true;
                    Stacks.MaxStackCount = (int)extensionValue;

                    OnActionInterval.Subscribe(_ =>
                        {
                            // Damage grows by DamagePerStack for each stack beyond the first: with
                            // 3 active stacks, 5 per stack and Value 10 this gives 2*5 + 10 = 20.
                            stackedDamage = (Stacks.ActiveStacks.Count() - 1) * data.BleedingMerge.DamagePerStack + data.Value;
                        })
                        .AddTo(Disposable);
                    break;
                case CurseEffect:
                    onProjectileSpawned.Subscribe(fireProjectile =>
                        {
                            // Curse makes each sphere explosive after ExplosionTime, with the
                            // curse damage computed above, within CurseMerge.Radius on its layer.
                            fireProjectile.ApplyExplosive(data.CurseMerge.ExplosionTime, extensionValue, data.CurseMerge.Radius, LayerMask.GetMask(data.CurseMerge.Layer), ColorStorage.Effects.Curse.Sphere, DamageSource.CurseEffect);
                        })
                        .AddTo(Disposable);
                    break;
            }
        }

        public override ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1)
        {
            var info = base.GetExtensionInfo(extensionType, level);
            
            if (extensionType == typeof(FireEffect))
            {
                // The FireEffect info text takes the current spawn chance plus a percent sign as
                // its format argument, so any electric increase already applied shows up.
                info.Info = string.Format(info.Info, data.SpawnFireSphereChance + "%");
            }
            
            return info;
        }

        public override void OnExit()
        {
            base.OnExit();
            
            switch (ApplyedObject)
            {
                case PlayerStateBehaviour player:
                    player.SpriteRenderers
                        .Where(x => x != null)
                        .ForEach(x =>
                        {
                            // Each renderer's materials are rebuilt without any whose name
                            // contains the key; matching with Contains rather than equality also
                            // catches Unity's "(Instance)" copies.
                            x.materials = x.materials.Where(a => !a.name.Contains(effectKey)).ToArray();
                        });
                    break;
                default:
                    if (ApplyedObject.SpriteRenderer != null)
                        ApplyedObject.SpriteRenderer.materials = ApplyedObject.SpriteRenderer.materials.Where(x => !x.name.Contains(effectKey)).ToArray();
                    break;
            }
        }
        
        /// <summary>
        /// Unity's materials getter returns a copy, so the extended list has to be assigned back
        /// for the material to render.
        /// </summary>
        private void AppendMaterials(Material material, SpriteRenderer spriteRenderer)
        {
            var materials = spriteRenderer.materials.ToList().Append(material);
            spriteRenderer.materials = materials.ToArray();
        }
    }
}
