/*
 * Gives the player a usable fire totem with a timed cooldown. Apply adds three subscriptions to
 * the shared disposable. A use-item press spawns a FireTotemArtifact at the player and restarts
 * the cooldown. A per-frame tick drains the cooldown. A mirror writes every cooldown value into
 * the saved Counter, so a reload resumes the remaining time. The cooldown is built in the
 * constructor from the settings maximum and the saved Counter, so it exists before Apply wires
 * anything to it.
 */
using Custom;
using System;

using Custom.Values;

using Models;

using UniRx;

using UnityEngine;

using Zenject;

namespace Buffs
{
    public class FireTotemBuff : Buff<FireTotemBuff.Settings, FireTotemBuff.Data>, IActionableBuff
    {
        public Custom.Values.RechargableValue Cooldown { get { return cooldown; } }

        Custom.Values.RechargableValue cooldown;
        public bool IsAutoRechargable { get { return ImprovementSettings.IsAutoRechargable; } }

        /// <summary>
        /// GetBuffName() serves as the format string: slot 0 gets Damage (40 by default) and slot 1
        /// gets the constant 1.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.Damage, 1);

        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

        private readonly IInstantiator instantiator;

        public FireTotemBuff(Settings settings, Data data, IInstantiator instantiator) : base(settings, data)
        {
            this.instantiator = instantiator;
            // The maximum is Settings.Cooldown and the starting value is the saved Counter, so a
            // saved 12.5 keeps the item unusable for 12.5 more seconds. All three predicates
            // accept every value.
            cooldown = new Custom.Values.RechargableValue(
            ImprovementSettings.Cooldown,
            ImprovementSavableData.Counter, x => true, x => true, x => true);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            var inputManager = player.PlayerInputManager;
            var resourceManager = player.ResourcesManager;
            // A press passes only when UseItem emits true and the cooldown has drained to zero or
            // below.
            inputManager.UseItem.Where(x => x)
                .Where(_ => cooldown.Value <= 0)
                .Subscribe(_ =>
                {
                    OnApplyed.OnNext(Unit.Default);
                    // Enum.GetName turns the enum member into its name, which is then the key into
                    // OldArtifacts.
                    string key = Enum.GetName(typeof(ArtifactKeyStorage), ArtifactKeyStorage.FireTotem_Action);
                    var totem = instantiator.InstantiatePrefabForComponent<FireTotemArtifact>(resourceManager.OldArtifacts[key]);
                    totem.transform.position = player.transform.position;
                    totem.StartAction(ImprovementSettings.Damage,
                    ImprovementSettings.Speed,
                    ImprovementSettings.Frequency,
                    ImprovementSettings.LifeTime,
                    this,
                    player);

                    // Resetting to MaxValue blocks further presses until the update loop below
                    // drains it, which takes 40 seconds with the default settings.
                    cooldown.ChangeTo(cooldown.MaxValue.Value, false);
                })
                .AddTo(disposable);

            // Each frame subtracts the frame time, but only while the cooldown is positive; 60
            // frames at 1/60 s remove one second.
            Observable.EveryUpdate()
                .Where(_ => cooldown.Value > 0f)
              .Subscribe(_ =>
              {
                  cooldown.ChangeAt(-Time.deltaTime, false);
              })
            .AddTo(disposable);

            // Keeps the saved Counter equal to the live cooldown after every change.
            cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                    .AddTo(disposable);
        }

        protected override void CountChanged()
        {

        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Урон шаров тотема")]
            public float Damage = 40f;
            public int DamageModifierPerHit = 1;
            [Header("Скорость движения шаров тотема")]
            public float Speed = 45f;
            [Header("Частота стрельбы в секундах")]
            public float Frequency = 1f;
            [Header("Время жизни тотема")]
            public float LifeTime = 10f;
            [Header("Время перезарядки предмета в секундах")]
            public float Cooldown = 40f;
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
            public int DamageModifier;
        }
    }
}
