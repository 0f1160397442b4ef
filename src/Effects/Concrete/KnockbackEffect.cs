/*
 * Pushes the affected object with an impulse and puts it in a knockback state for the effect's
 * lifetime; the first collision afterwards deals data.Value damage and removes the effect.
 * Extensions merged by ApplyExtension hook further collision behavior: chaining a fresh knockback
 * on contact, stunning both colliders, spawning a sphere that repeatedly knocks back nearby
 * enemies, adding bleeding through the owner, or a curse blast. Two disposables are kept: the base
 * Disposable for extension hooks, and a private one, disposed in OnExit, for the first-collision
 * hit and the fire sphere interval.
 */
using System;
using System.Linq;
using Communicate;
using Custom;
using Effects.Base;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using TimeSpan = System.TimeSpan;

namespace Effects.Concrete
{
    public class KnockbackEffect : ExtendableEffect
    {
        /// <summary>
        /// Push direction set by whoever creates the effect; left at zero, OnEnter falls back to
        /// owner-to-target or a random direction.
        /// </summary>
        public Vector2 Direction;
        private EffectSpark.Pool effectSparkPool;
        private KnockbackData data;
        private EffectParticle.Pool particlesPool;
        private CurseExplosionParticles.Pool curseExplosionParticles;
        private ResourcesManager resourceManager;
        /// <summary>
        /// Holds the first-collision subscription and any fire-sphere interval; disposed in OnExit
        /// after the base cleanup.
        /// </summary>
        private CompositeDisposable disposable = new();

        [Serializable]
        public class KnockbackData : ExtendableData
        {
            public void SetLevel(int level)
            {
                Level = level;
            }

            [field: SerializeField]
            public SlowDown SlowDownMerge { get; private set; } = new();
            [field: SerializeField]
            public Fire FireMerge { get; private set; } = new();
            [field: SerializeField]
            public Curse CurseMerge { get; private set; } = new();
            [field: SerializeField]
            public Bleeding BleedingMerge { get; private set; } = new();

            [Serializable]
            public class Bleeding
            {
                /// <summary>
                /// Multiplies count for the bleeding value lookup and is also passed to
                /// Utils.AddEffect by the bleeding hook.
                /// </summary>
                [field: SerializeField]
                public int AdditionalEffectLevelMultiplier { get; private set; } = 2;
            }

            [Serializable]
            public class SlowDown
            {
                [field: SerializeField]
                public float StunForce { get; private set; } = 1f;
                [field: SerializeField]
                public float StunDuration { get; private set; } = 2f;
                [field: SerializeField]
                public float DurationIncrementPerLevel { get; private set; } = 1f;
            }
            
            [Serializable]
            public class Fire
            {
                [field: SerializeField]
                public int SphereSpawnChance { get; private set; } = 20;
                [field: SerializeField]
                public float Interval { get; private set; } = 0.5f;
                [field: SerializeField]
                public float Radius { get; private set; } = 1f;
            }
            
            [Serializable]
            public class Curse
            {
                [field: SerializeField]
                public int Damage { get; private set; } = 20;
                [field: SerializeField]
                public float Radius { get; private set; } = 1.5f;
                [field: SerializeField]
                public int DamageIncrementPerLevel { get; private set; } = 10;
            }
        }

        public KnockbackEffect(KnockbackData data, 
            ICommunicate owner, 
            EffectSpark.Pool effectSparkPool,
            EffectParticle.Pool particlesPool,
            CurseExplosionParticles.Pool curseExplosionParticles, 
            ResourcesManager resourceManager
            ) : base(data, owner)
        {
            this.data = data;
            Owner = owner;
            this.effectSparkPool = effectSparkPool;
            this.particlesPool = particlesPool;
            this.curseExplosionParticles = curseExplosionParticles;
            this.resourceManager = resourceManager;
        }
        
        public override ColorStorage.Effects.EffectColors AssociatedColors => ColorStorage.Effects.KnockBack;
        
        /// <summary>
        /// Electric and fire both read the base value of a knockback created at level count.
        /// Slowdown gives stun seconds: count 2 gives 2 + 1*1 = 3. Bleeding reads a bleeding effect
        /// created at level count*2. Curse at count 3 gives 20 + 10*2 = 40 damage. Unknown names
        /// yield 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level)
        {
            var count = ExtensionsCount(extensionName, level);
            return extensionName switch
            {
                nameof(ElectricEffect) => Factory.Create(typeof(KnockbackEffect), count).BaseData.Value,
                nameof(SlowdownEffect) => data.SlowDownMerge.StunDuration + data.SlowDownMerge.DurationIncrementPerLevel * (count - 1),
                nameof(KnockbackEffect) => data.Value,
                nameof(FireEffect) => Factory.Create(typeof(KnockbackEffect), count).BaseData.Value,
                nameof(BleedingEffect) => Factory.Create(typeof(BleedingEffect), count * data.BleedingMerge.AdditionalEffectLevelMultiplier).BaseData.Value,
                nameof(CurseEffect) => data.CurseMerge.Damage + data.CurseMerge.DamageIncrementPerLevel * (count - 1),
                _ => 1f
            };
        }

        public override void ApplyExtension(Effect effect, int count)
        {
            var extensionValue = GetExtensionValue(effect.GetType().Name, count);

            switch (effect)
            {
                case ElectricEffect:
                    TargetBehaviour.OnCollisionEnter2DAsObservable()
                            .Subscribe(x =>
                            {
                                // The level is written into the shared data before cloning, so the
                                // clone is built at the extension's level.
                                data.SetLevel(count);
                                // On each hit the current effect is replaced by a clone pushed
                                // away from the struck object, so knockback chains from collision
                                // to collision.
                                var newInstance = (KnockbackEffect)Utils.CloneExtendable(this, true);
                                var direction = ApplyedObject.GameObject.transform.position - x.transform.position;
                                direction = direction.normalized.ToVector2();
                                newInstance.Direction = direction;
                                
                                // The current instance is removed by its full type name before the
                                // clone is added to the target.
                                RemoveNow(base.GetType().ToString());
                                TargetBehaviour.AddEffect(newInstance);
                            })
                            .AddTo(Disposable);
                    break;
                case SlowdownEffect:
                    resourceManager.GeneralAudio.TryGetValue("Shield 1", out AudioClip shieldClip);
                    ApplyedObject.GameObject.OnCollisionEnter2DAsObservable()
                        .Where(x => x.gameObject.GetComponent<EnemyStateBehaviour>() != null)
                        .Subscribe(x =>
                        {
                            var enemy = x.gameObject.GetComponent<EnemyStateBehaviour>();
                            // Both the enemy that was hit and the knocked object are stunned with
                            // StunForce for extensionValue seconds, relative to the owner's
                            // transform.
                            enemy.GetBehaviorManager()?.Stun(Owner.GameObject.transform, data.SlowDownMerge.StunForce, extensionValue, new[] { new FmodAudioData("SFX/ShieldStun", enemy.transform) }, 20f);
                            ApplyedObject.GetBehaviorManager()?.Stun(Owner.GameObject.transform, data.SlowDownMerge.StunForce, extensionValue, new[] { new FmodAudioData("SFX/ShieldStun", enemy.transform) }, 20f);
                        })
                        .AddTo(Disposable);
                    break;
                case FireEffect:
                    // The roll happens once, when the extension is applied, not per collision; on
                    // failure no sphere is spawned.
                    if (Utils.RandomChance(data.FireMerge.SphereSpawnChance))
                    {
                        var sphere = effectSparkPool.Spawn(ApplyedObject.GameObject.transform.position, null, null);
                        
                        data.SetLevel(count);

                        Observable.Interval(TimeSpan.FromSeconds(data.FireMerge.Interval))
                            .Subscribe(_ =>
                            {
                                // Every Interval seconds, each ICommunicate within Radius on the
                                // Enemy or GhostEnemy layers gets a cloned knockback pointing away
                                // from the sphere's center; this repeats until OnExit disposes it.
                                foreach (var x in Physics2D.OverlapCircleAll(sphere.transform.position, data.FireMerge.Radius, LayerMask.GetMask("Enemy", "GhostEnemy"))
                                             .Select(x => x.GetComponent<ICommunicate>()).Where(x => x != null))
                                {
                                    var knockbackEffect = Utils.CloneExtendable<KnockbackEffect>(this);
                                    knockbackEffect.Direction = x.GameObject.transform.position - sphere.transform.position;
                                    x.AddEffect(knockbackEffect);
                                }
                            })
                            .AddTo(disposable);
                    }
                    break;
                case BleedingEffect:
                    TargetBehaviour.OnCollisionEnter2DAsObservable().Subscribe(x =>
                    {
                        // Each collision of the target adds a BleedingEffect through
                        // Utils.AddEffect for the owner, passing the level multiplier.
                        Utils.AddEffect(typeof(BleedingEffect), Owner, false, data.BleedingMerge.AdditionalEffectLevelMultiplier);
                    })
                    .AddTo(Disposable);
                    break;
                case CurseEffect :
                    // Built once with the curse value from GetExtensionValue, e.g. 40 at count 3,
                    // and reused for every blast.
                    var damage = new DamageData(extensionValue, 0, 0, ColorStorage.Effects.Curse.Ui, Owner.GameObject.transform.position, true,ApplyedObject, null, StateReactionType.Default, new Vector2(), true, null, DamageSource.CurseEffect);
                    // Every collision, not just the first, spawns explosion particles and damages
                    // each object Utils.Overlap returns for the curse radius.
                    ApplyedObject.GameObject.OnCollisionEnter2DAsObservable().Subscribe(_ =>
                    {
                        curseExplosionParticles.Spawn(ApplyedObject.GameObject.transform.position, data.CurseMerge.Radius, null);
                        foreach (var enemy in Utils.Overlap(data.CurseMerge.Radius))
                        {
                            enemy.DealDamage(damage);
                            particlesPool.Spawn(enemy.GameObject.transform.position, enemy.GameObject.transform, ColorStorage.Effects.Curse.Sphere);
                        }
                    })
                    .AddTo(Disposable);
                    break;
            }
        }

        public override void OnEnter(ICommunicate gameObject)
        {
            base.OnEnter(gameObject);
            // The knockback state lasts for the effect's lifetime.
            TargetBehaviour.StateManager.Knockback(BaseData.LifeTime);
            // Only the first collision counts: it deals data.Value damage to the knocked object
            // itself and ends the effect.
            ApplyedObject.GameObject.OnCollisionEnter2DAsObservable().First().Subscribe(_ =>
            {
                var data = new DamageData(this.data.Value, 0, 0, Color.white, ApplyedObject.GameObject.transform.position, true, ApplyedObject, null, StateReactionType.Default, new Vector2(0, 0), true, null, DamageSource.KnockbackEffect);
                ApplyedObject.DealDamage(data);
                RemoveNow(base.GetType().ToString());
            })
            .AddTo(disposable);
            
            Vector2 direction;
            // An explicit Direction wins; otherwise the push goes away from the owner, or in a
            // random direction when there is no owner.
            if (Direction != default)
            {
                direction = Direction;
            }
            else if (Owner != null)
            {
                direction = gameObject.GameObject.transform.position - Owner.GameObject.transform.position;
            }
            else
            {
                direction = UnityEngine.Random.insideUnitCircle;
            }

            // Impulse magnitude is Value times (ExtendsCount + 1): Value 5 with ExtendsCount 2
            // gives 15. Normalizing first keeps distance from changing the force, and a zero
            // direction gives no push.
            TargetBehaviour.Rigidbody.AddForce(direction.normalized * BaseData.Value * (ExtendsCount(base.GetType()) + 1), ForceMode2D.Impulse);
        }

        public override ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1)
        {
            var info = base.GetExtensionInfo(extensionType, level);
            
            if (extensionType == typeof(FireEffect))
            {
                // Unlike FireEffect's info, the chance is inserted here without a percent sign.
                info.Info = string.Format(info.Info, data.FireMerge.SphereSpawnChance);
            }
            
            return info;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Ends the first-collision hit and any fire-sphere interval.
            disposable?.Dispose();
        }
    }
}
