/*
 * Active buff that grants damage immunity for a short window after the player uses an item,
 * followed by a cooldown. Pressing use while the cooldown is at zero refills it, plays sounds and
 * raises OnApplyed. Each frame the cooldown ticks down and its value is mirrored into the saved
 * Counter. The immunity state and the VFX are derived from that Counter.
 */
using System;
using Models;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class ActiveDamageImmunityBuff : Buff<ActiveDamageImmunityBuff.Settings, ActiveDamageImmunityBuff.Data>, IActionableBuff
    {
        private Custom.Values.RechargableValue cooldown;
        private InvulnerabilityVFX.Pool vfxPool;
        private FMOD.Studio.EventInstance activeSound;

        public Custom.Values.RechargableValue Cooldown => cooldown;
        public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;
        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

        public ActiveDamageImmunityBuff(
            Settings improvementSettings,
            Data improvementData,
            InvulnerabilityVFX.Pool vfxPool)
            : base(improvementSettings, improvementData)
        {
            this.vfxPool = vfxPool;

            cooldown = new Custom.Values.RechargableValue(
                ImprovementSettings.Cooldown,
                ImprovementSavableData.Counter,
                x => true,
                x => true,
                x => true);
        }

        public override string Description => string.Format(GetBuffName(),
        this.ImprovementSettings.Timer,
        this.ImprovementSettings.Cooldown);

        protected override void CountChanged() { }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            var vfx = vfxPool.Spawn(player.PalleteRenderer.transform.parent);
            vfx.transform.localPosition = Vector3.back;

            player.PlayerInputManager.UseItem.Where(_ => _).Where(x => cooldown.Value <= 0f).Subscribe(x =>
            {
                cooldown.ChangeTo(cooldown.MaxValue.Value);
                OnApplyed.OnNext(new Unit());

                player.AudioManagerFmod.Play(new FmodAudioData("SFX/AOE/Chainmail/Activate", player.transform));
                activeSound = player.AudioManagerFmod.Play(new FmodAudioData("SFX/AOE/Chainmail/Loop", player.transform));
            }).AddTo(disposable);

            // Runs only while use is not held or the cooldown is running, so holding use at zero
            // cooldown leaves immunity and VFX as last set.
            Observable.EveryUpdate().Where(_ => (!player.PlayerInputManager.UseItem.Value || cooldown.Value > 0f)).Subscribe(x =>
            {
                // Immunity lasts while less than Timer has passed since the refill: with Cooldown
                // 20 and Timer 5 it holds while Counter is above 15, while a ready cooldown at 0
                // gives 20, which is not below 5.
                bool immunityConditions = ImprovementSettings.Cooldown - ImprovementSavableData.Counter < ImprovementSettings.Timer;

                vfx.Show(immunityConditions);
                player.DamageImmunity = immunityConditions;

                if (!immunityConditions)
                {
                    activeSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    activeSound.release();
                }

            }).AddTo(disposable);

            // Ticks the cooldown down by the frame time while it is above zero.
            Observable.EveryUpdate().Where(_ => cooldown.Value > 0f).Subscribe(x =>
            {
                cooldown.ChangeAt(-Time.deltaTime);
            }).AddTo(disposable);
            

            // Mirrors the cooldown into the saved Counter, which the immunity check reads.
            cooldown.ObservableValue.Subscribe(x =>
            {
                ImprovementSavableData.Counter = x;
            }).AddTo(disposable);
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            public float Cooldown = 20f;
            public float Timer = 5f;
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
        }
    }
}
