/*
 * Gives the player a first-aid item that heals a fraction of maximum health and recharges through
 * kills rather than time. Item use fires OnApplyed, resets the cooldown to its maximum and heals.
 * Each kill takes one off the cooldown. Every cooldown change is copied into the saved Counter.
 */
using Custom;
using System;

using Custom.Values;

using Models;

using UniRx;

using UnityEngine;

namespace Buffs
{
    public class FirstAidKit : Buff<FirstAidKit.Settings, FirstAidKit.Data>, IActionableBuff
    {
        public Custom.Values.RechargableValue Cooldown { get { return cooldown; } }

        Custom.Values.RechargableValue cooldown;
        public bool IsAutoRechargable { get { return ImprovementSettings.IsAutoRechargable; } }

        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

        public FirstAidKit(Settings buffSettings, Data buffData) : base(buffSettings, buffData)
        {
            cooldown = new Custom.Values.RechargableValue(
       ImprovementSettings.Cooldown,
       ImprovementSavableData.Counter, x => true, x => true, x => true);
        }

        /// <summary>
        /// HealPersent is shown as a percentage (0.2 becomes 20), and Cooldown is shown as the
        /// number of kills needed.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.HealPersent * 100, ImprovementSettings.Cooldown);

        protected override void CountChanged()
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.PlayerInputManager.UseItem.Where(x => x)
                .Where(_ => cooldown.Value <= 0f)
                .Subscribe(_ =>
                {
                    OnApplyed.OnNext(Unit.Default);
                    // The cooldown is reset before healing; with the default Cooldown of 5, the
                    // next use needs five kills.
                    cooldown.ChangeTo(cooldown.MaxValue.Value, false);
                    // With max health 150 and HealPersent 0.2, this heals 30.
                    float healthToHeal = player.StatsManagerPlayer.Health.MaxValue.Value * ImprovementSettings.HealPersent;
                    player.StatsManagerPlayer.Health.ChangeAt(healthToHeal, true);
                })
                .AddTo(disposable);

            // Each kill lowers the cooldown by 1, but only while it is still positive.
            player.OnKill.Where(_ => cooldown.Value > 0f)
                .Subscribe(_ =>
                {
                    cooldown.ChangeAt(-1f, false);
                })
                .AddTo(disposable);

            cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                       .AddTo(disposable);
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            public bool IsAutoRechargable = false;
            public float Cooldown = 5f;
            public float HealPersent = 0.2f;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
        }
    }
}
