using System.Collections.Generic;
using System.Linq;
using Communicate;
using Lean.Localization;
using UniRx;
using UnityEngine;
using Zenject;

namespace Effects.Base
{
    /// <summary>
    /// A status put on an actor (ICommunicate) by an owner: fire, bleeding, shield, fear...
    /// EffectManager calls OnEnter when it is put on and OnExit when it ends (after BaseData.LifeTime, or on RemoveNow).
    /// A stacking effect keeps the later copies of itself in Stacks and ends when IsRunning turns false.
    /// </summary>
    public abstract class Effect
    {
        [System.Serializable]
        public class Data
        {
            /// <summary>The effect's type name (Type.ToString()): the key of the effect in the settings and in EffectManager.</summary>
            public string Type;
            [LeanTranslationName] public string LocalizationKey;
            [field: SerializeField] public int Level { get; protected set; } = 1;
            [field: SerializeField] public float LifeTime { get; protected set; }
            [field: SerializeField] public float StartValue { get; protected set; }
            [field: SerializeField] public float IncrementValue { get; protected set; }
            [HideInInspector] public float Coefficient = 1f;
            /// <summary>
            /// Not serialized, so a saved effect starts its time again from 0 after loading.
            /// </summary>
            [System.NonSerialized] public float ElapsedTime;

            public Data() { }

            public Data(string type, int level, float lifeTime, float startValue, float incrementValue)
            {
                Type = type;
                Level = level;
                LifeTime = lifeTime;
                StartValue = startValue;
                IncrementValue = incrementValue;
            }

            /// <summary>The value at the current level, before the coefficient.</summary>
            public float DefaultValue => StartValue + IncrementValue * (Level - 1);
            /// <summary>
            /// For example start 5, increment 2, level 3 gives 9, and a coefficient of 1.5 makes it
            /// 13.5.
            /// </summary>
            public virtual float Value => DefaultValue * Coefficient;
            public string TextValue => FormatValue(Value);

            /// <summary>
            /// Shallow copy: reference fields that subclasses add stay shared with the source.
            /// </summary>
            public Data Clone => (Data)MemberwiseClone();

            public void LvlUp() => Level++;

            public void ChangeValuesFromFactory(float startValue, float incrementValue, float lifeTime)
            {
                StartValue = startValue;
                IncrementValue = incrementValue;
                LifeTime = lifeTime;
            }

            /// <summary>
            /// Rounded to two decimals, so 1.236 becomes 1.24. The text uses the current culture.
            /// </summary>
            internal static string FormatValue(float value) => (Mathf.Round(value * 100f) / 100f).ToString();
        }

        /// <summary>
        /// The copies of a stacking effect: the effect itself first, then each copy put on the same actor while it runs.
        /// </summary>
        public class EffectStacks
        {
            private readonly Effect owner;
            private readonly Dictionary<Effect, float> addTimes = new Dictionary<Effect, float>();
            private readonly Subject<Unit> tryAddStack = new Subject<Unit>();

            public bool IsStacking { get; set; }
            /// <summary>Whether time runs by itself: the effect's ElapsedTime grows and old stacks expire.</summary>
            public bool IsAutoTick { get; set; } = true;
            /// <summary>
            /// Stacks beyond this stay in AllStacks but not in ActiveStacks. AddStack itself does
            /// not check the limit.
            /// </summary>
            public int MaxStackCount { get; set; } = int.MaxValue;

            public ReactiveCollection<Effect> AllStacks { get; } = new ReactiveCollection<Effect>();
            public IEnumerable<Effect> ActiveStacks => AllStacks.Take(MaxStackCount);
            public bool IsMaxStackCount => AllStacks.Count >= MaxStackCount;

            public System.IObservable<Unit> TryAddStack => tryAddStack;
            public Subject<Unit> OnStacksUpdated { get; } = new Subject<Unit>();

            public EffectStacks(Effect owner)
            {
                this.owner = owner;
                // The effect is its own first stack, so AllStacks is never empty after
                // construction.
                Add(owner);
            }

            public void AddStack(Effect effect)
            {
                tryAddStack.OnNext(Unit.Default);
                // Each new stack resets the effect's time, so the effect lasts a full LifeTime
                // from the latest stack.
                owner.BaseData.ElapsedTime = 0;
                Add(effect);
            }

            private void Add(Effect effect)
            {
                addTimes[effect] = Time.time;
                AllStacks.Add(effect);
                OnStacksUpdated.OnNext(Unit.Default);
            }

            internal void RemoveExpired()
            {
                // A stack expires once it is older than its LifeTime. Stacks with LifeTime 0 or
                // less never expire.
                var expired = AllStacks
                    .Where(x => x.BaseData.LifeTime > 0 && Time.time - addTimes[x] > x.BaseData.LifeTime)
                    .ToList();
                foreach (var effect in expired)
                {
                    addTimes.Remove(effect);
                    AllStacks.Remove(effect);
                }
                if (expired.Count > 0)
                    OnStacksUpdated.OnNext(Unit.Default);
            }
        }

        [Inject] protected internal EffectFactory eur;
        private StateBehaviour targetBehaviour;

        public Data BaseData { get; }
        public ICommunicate Owner { get; protected set; }
        public ICommunicate ApplyedObject { get; protected set; }
        public EffectStacks Stacks { get; }
        public Utils Utils { get; }
        /// <summary>Set by EffectManager: ends the effect at once (the argument is the effect's type key).</summary>
        public System.Action<string> RemoveNow;

        public virtual bool IsApplyingOnCorpses => false;
        /// <summary>
        /// A LifeTime of 0 or less means the effect runs until removed.
        /// </summary>
        public virtual bool IsRunning => BaseData.LifeTime <= 0 || BaseData.ElapsedTime <= BaseData.LifeTime;

        protected internal CompositeDisposable Disposable { get; } = new CompositeDisposable();
        /// <summary>The seconds between two ticks of OnActionInterval: the effect's own interval.</summary>
        protected virtual float ActionInterval => 1f;
        /// <summary>Ticks once every ActionInterval while the effect runs.</summary>
        protected System.IObservable<long> OnActionInterval => Observable.Interval(System.TimeSpan.FromSeconds(ActionInterval));

        protected EffectFactory effectFactory => eur;
        protected EffectFactory Factory => eur;
        protected StateBehaviour TargetBehaviour => targetBehaviour;
        protected StateBehaviour targetStateBehaviour => targetBehaviour;
        protected StateBehaviour eus => targetBehaviour;

        protected Effect(Data baseData, ICommunicate owner)
        {
            BaseData = baseData;
            // An empty Type is filled with the runtime type name, so the settings and
            // EffectManager key match the class.
            if (string.IsNullOrEmpty(baseData.Type))
                baseData.Type = GetType().ToString();
            Owner = owner;
            Stacks = new EffectStacks(this);
            Utils = new Utils(this);
        }

        public virtual void OnEnter(ICommunicate target)
        {
            SetTarget(target);
            // Only stacking, self-ticking effects count time here. Others end by EffectManager's
            // timer or RemoveNow.
            if (!Stacks.IsStacking || !Stacks.IsAutoTick)
                return;

            System.IDisposable tick = null;
            tick = Observable.EveryUpdate().Subscribe(_ =>
            {
                BaseData.ElapsedTime += Time.deltaTime;
                Stacks.RemoveExpired();
                if (IsRunning) return;
                // The tick stops before RemoveNow so it cannot call it again on the next frame.
                tick.Dispose();
                RemoveNow?.Invoke(BaseData.Type);
            });
            tick.AddTo(Disposable);
        }

        public virtual void OnExit()
        {
            // Once disposed, the CompositeDisposable disposes anything added later at once, so an
            // effect is not meant to be entered again after OnExit.
            Disposable.Dispose();
        }

        private protected void SetTarget(ICommunicate target)
        {
            ApplyedObject = target;
            // Null when the target or its GameObject is missing.
            targetBehaviour = target?.GameObject != null ? target.GameObject.GetComponent<StateBehaviour>() : null;
        }
    }
}
