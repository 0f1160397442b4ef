/*
 * Runs a timed curse on one target that explodes when it ends, dealing its base damage plus any
 * damage built up from bleeding stacks. OnEnter starts a per-frame timer on data.ElapsedTime, and
 * once the timer passes CurseLifeTime it invokes RemoveNow with the effect type. OnExit raises
 * OnExploded and then deals the damage. ApplyExtension merges other effect types into the curse:
 * each case either changes the Data or subscribes to OnExploded or the stack streams, and adds
 * that subscription to Disposable. GetExtensionValue turns a merge level into a number, and
 * GetExtensionInfo puts numbers into the description text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Models;
using UniRx;
using UnityEngine;
using Zenject;


namespace Effects.Concrete
{
    public class CurseEffect : Effects.Base.ExtendableEffect
    {
        public Subject<Unit> OnExploded = new Subject<Unit>();

        private Data data;
        private System.IObservable<long> trigger;
        
        private EffectSpark.Pool effectSparkPool;
        private EffectParticle.Pool particlesPool;
        private Managers.AudioManagerFmod audioManager;

        /// <summary>
        /// Extra explosion damage from bleeding merges; it grows by the bleeding extension value on
        /// each stack count change while the stack count is below its maximum.
        /// </summary>
        private int stackedDamage = 0;

        /// <summary>
        /// Critical chance as a fraction, for example 0.5, set only by the slowdown merge and
        /// otherwise 0; OnExit multiplies it by 100 before handing it to DamageData.
        /// </summary>
        private float critChance;

        /// <summary>
        /// Objects the electric spread must skip; the object this curse was on when the merge was
        /// applied is added, so the spread does not pick it.
        /// </summary>
        private List<ICommunicate> effectedGameObjects = new List<ICommunicate>();

        private int chargeCount = 3;
        private float actionInterval = 0.5f;

        
        
        
        public CurseEffect(Data data, ICommunicate owner, EffectSpark.Pool effectSparkPool, EffectParticle.Pool particlesPool, Managers.AudioManagerFmod audioManager) : base(data, owner)
        {
            this.data = data;
            this.effectSparkPool = effectSparkPool;
            this.particlesPool = particlesPool;
            this.audioManager = audioManager;

            Stacks.IsAutoTick = false;
        }
        
        public override ColorStorage.Effects.EffectColors AssociatedColors => ColorStorage.Effects.Curse;
        /// <summary>
        /// Lifetime comes from CurseLifeTime rather than the base LifeTime, which Data zeroes. The
        /// check is inclusive, so the effect still runs on a frame where ElapsedTime equals
        /// CurseLifeTime exactly.
        /// </summary>
        public override bool IsRunning => data.ElapsedTime <= data.CurseLifeTime;

        /// <summary>
        /// Each merge value grows linearly from its base by (count - 1) increments, where count
        /// comes from ExtensionsCount. With default data, fire at count 3 gives 20 + 5*2 = 30
        /// damage, and slowdown at count 3 gives 0.5 + 0.05*2 = 0.6 crit chance. Unlisted types
        /// return 1.
        /// </summary>
        public override float GetExtensionValue(string extensionName, int level)
        {
            int count = ExtensionsCount(extensionName, level);
            
            switch (extensionName)
            {
                case nameof(ElectricEffect):
                    return data.ElectricMerge.TransferCount + data.ElectricMerge.IncrementValue*(count - 1);
                case nameof(SlowdownEffect):
                    return data.SlowDownMerge.CriticalChance + data.SlowDownMerge.IncrementPerLevel*(count - 1);
                case nameof(KnockbackEffect):
                    // Knockback's value is read from a newly created knockback effect at this
                    // count, not from the curse data.
                    return effectFactory.Create(typeof(KnockbackEffect), count, null).BaseData.Value;
                case nameof(FireEffect):
                    return data.FireMerge.Damage + data.FireMerge.IncrementPerLevel*(count - 1);
                case nameof(BleedingEffect):
                    return data.BleedingMerge.AdditionalDamagePerHit + data.BleedingMerge.IncrementPerLevel*(count - 1);
                case nameof(CurseEffect):
                    return data.Value;
                default:
                    return 1;
            }
        }

        public override void ApplyExtension(Base.Effect effect, int count)
        {
            var value = GetExtensionValue(effect.GetType().Name, count);

            switch (effect)
            {
                case ElectricEffect _:
                    effectedGameObjects.Add(ApplyedObject);
                    // Only the first explosion counts, and it spreads only if the TransferChance
                    // roll succeeds. It then clones this curse onto up to value nearby unmarked
                    // objects; with default data at count 2 that is 1 + 1*1 = 2 targets.
                    OnExploded.First()
                        .Where(_ => Utils.RandomChance(data.ElectricMerge.TransferChance))
                        .Subscribe(_ =>
                        {
                            foreach (var communicate in Utils.Overlap(data.ElectricMerge.OverlapRadius, false).Where(communicate => !effectedGameObjects.Contains(communicate)).Take((int)value))
                            {
                                var curse = Utils.CloneExtendable<CurseEffect>(this, true, typeof(ElectricEffect));
                                // The clone's timer is reset so its lifetime starts from zero on
                                // the new object.
                                curse.data.ElapsedTime = 0;
                                communicate.AddEffect(curse);
                                particlesPool.Spawn(communicate.GameObject.transform.position, communicate.GameObject.transform, AssociatedColors.Sphere);
                            }
                        })
                        .AddTo(Disposable);
                    break;
                case SlowdownEffect _:
                    // Lengthens the curse; with default data it goes from 2 to 4 seconds.
                    data.CurseLifeTime += data.SlowDownMerge.AdditionalLifeTime;
                    critChance = value;
                    break;
                case KnockbackEffect _:
                    // This subscription is not limited to the first explosion, so every OnExploded
                    // raise knocks back all objects in the radius, each with its own new effect at
                    // the merge count.
                    OnExploded.Subscribe(_ =>
                    {
                        foreach (var damagable in Utils.Overlap(data.KnockBackMerge.OverlapRadius, false))
                        {
                            var kbEffect = effectFactory.Create(typeof(KnockbackEffect), count, ApplyedObject);
                            damagable.AddEffect(kbEffect);
                            particlesPool.Spawn(damagable.GameObject.transform.position, damagable.GameObject.transform, AssociatedColors.Sphere);
                        }
                    })
                    .AddTo(Disposable);
                    break;
                case FireEffect _:
                    // On the first explosion a spark is spawned at the target and made explosive,
                    // dealing the merge value within FireMerge.Radius on the configured layer.
                    OnExploded.First()
                        .Subscribe(_ =>
                        {
                            effectSparkPool.Spawn(ApplyedObject.GameObject.transform.position, null, this)
                                .AssignedSphere
                                .ApplyExplosive(data.FireMerge.ExplosionTime, value, data.FireMerge.Radius,
                                    LayerMask.GetMask(data.FireMerge.Layer), ColorStorage.Effects.Curse.Sphere, DamageSource.CurseEffect, false);
                        })
                        .AddTo(Disposable);
                    break;
                case BleedingEffect _:
                    
                    // Bleeding makes the curse stack, and each attempt to add a stack resets
                    // ElapsedTime, so reapplying the curse keeps it from expiring.
                    Stacks.IsStacking = true;
                    Stacks.TryAddStack
                        .Subscribe(_ =>
                        {
                            data.ElapsedTime = 0;
                        })
                        .AddTo(Disposable);

                    // ObserveCountChanged(false) does not emit the current count on subscription,
                    // so damage is added only on later changes. Once the maximum stack count is
                    // reached no more damage is added, but listeners are still notified.
                    Stacks.AllStacks.ObserveCountChanged(false)
                        .Subscribe(_ =>
                        {
                            if (!Stacks.IsMaxStackCount) stackedDamage += (int) value;
                            
                            Stacks.OnStacksUpdated.OnNext(Unit.Default);
                        })
                        .AddTo(Disposable);

                    break;
            }
        }

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);
            audioManager.Play(new FmodAudioData("SFX/CurseIn", target.GameObject.transform));
            
            // While the lifetime has run out, RemoveNow is invoked on every frame until this
            // subscription is disposed.
            Observable.EveryUpdate().Subscribe((_ =>
            {
                data.ElapsedTime += Time.deltaTime;
                if (!IsRunning)
                {
                    RemoveNow?.Invoke(data.Type);
                }
            }))
                .AddTo(Disposable);
        }

        public override void OnExit()
        {
            // Merge reactions run before the curse's own hit, so spreads, knockback and fire
            // explosions go off even when the target already has no health.
            OnExploded.OnNext(Unit.Default);
            
            // For example, base 10 and two counted bleeding stacks at value 4 give 10 + 8 = 18
            // damage, and a crit chance of 0.6 is sent as 60.
            var damageData = new DamageData(BaseData.Value + stackedDamage, critChance*100, data.SlowDownMerge.CriticalMultiplier, 
                AssociatedColors.Ui, ApplyedObject.GameObject.transform.position, true, ApplyedObject, Owner, StateReactionType.Empty, source: DamageSource.CurseEffect);
            // The exit sound plays only when the target still had health and the hit registered.
            if (ApplyedObject.GetStats().Health.Value > 0 && ApplyedObject.DealDamage(damageData).IsDamaged)
            {
                // With a state behaviour and a behavior manager, the sound goes through the
                // manager's Damage call for the default damage state duration; otherwise it plays
                // directly.
                if (targetStateBehaviour &&  ApplyedObject.GetBehaviorManager() != null)
                {
                    ApplyedObject.GetBehaviorManager().Damage(new FmodAudioData("SFX/CurseOut", targetStateBehaviour.transform), targetStateBehaviour.DamageStateDefault.Duration);
                }
                else
                {
                    audioManager.Play(new FmodAudioData("SFX/CurseOut", ApplyedObject.GameObject.transform));
                }
                
            }
            
            base.OnExit();
        }

        public override ExtensionInfo GetExtensionInfo(Type extensionType, int level = 1)
        {
            var info = base.GetExtensionInfo(extensionType, level);
            // Each template takes one number: the lifetime for the curse itself, the transfer
            // chance for electric, and the added lifetime for slowdown. Other types keep the base
            // text.
            if (extensionType == typeof(CurseEffect))
            {
                info.Info = string.Format(info.Info, data.CurseLifeTime);
            }
            
            if (extensionType == typeof(ElectricEffect))
            {
                info.Info = string.Format(info.Info, data.ElectricMerge.TransferChance);
            }
            
            if (extensionType == typeof(SlowdownEffect))
            {
                info.Info = string.Format(info.Info, data.SlowDownMerge.AdditionalLifeTime);
            }
            
            return info;
        }

        [Serializable]
        public class Data : Base.ExtendableEffect.ExtendableData
        {
            [Header("LifeTime эффекта должен быть 0! Используется вместо него этот")]
            public float CurseLifeTime = 2.0f;
            [field: SerializeField]
            public Electric ElectricMerge{get; private set;} = new Electric();
            [field: SerializeField]
            public SlowDown SlowDownMerge{get; private set;} = new SlowDown();
            [field: SerializeField]
            public KnockBack KnockBackMerge{get; private set;} = new KnockBack();
            [field: SerializeField]
            public Fire FireMerge{get; private set;} = new Fire();
            [field: SerializeField]
            public Bleeding BleedingMerge{get; private set;} = new Bleeding();

            public Data()
            {
                LifeTime = 0f;
            }

            [Serializable]
            public class Electric
            {
                [field: SerializeField]
                public float OverlapRadius { get; private set; } = 1.5f;
                [field: SerializeField]
                public int TransferCount { get; private set; } = 1;
                [field: SerializeField]
                public int IncrementValue { get; private set; } = 1;
                [field: SerializeField]
                public int TransferChance { get; private set; } = 40;
            }

            [Serializable]
            public class SlowDown
            {
                [field: SerializeField]
                public float AdditionalLifeTime { get; private set; } = 2f;
                [field: SerializeField]
                public float CriticalChance { get; private set; } = 0.5f;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 0.05f;
                [field: SerializeField]
                public float CriticalMultiplier { get; private set;} = 2;
            }

            [Serializable]
            public class KnockBack
            {
                [field: SerializeField]
                public float OverlapRadius { get; private set; } = 2;
            }

            [Serializable]
            public class Fire
            {
                [field: SerializeField]
                public float ExplosionTime { get; private set; } = 1.5f;
                [field: SerializeField]
                public float Damage { get; private set; } = 20;
                [field: SerializeField]
                public float IncrementPerLevel { get; private set; } = 5;
                [field: SerializeField]
                public float Radius { get; private set; } = 1.2f;
                [field: SerializeField]
                public string Layer { get; private set; } = "Enemy";

            }

            [Serializable]
            public class Bleeding
            {
                [field: SerializeField]
                public int AdditionalDamagePerHit { get; private set; } = 2;
                [field: SerializeField]
                public int IncrementPerLevel {get; private set; } = 2;
            }
        }
    }

}
