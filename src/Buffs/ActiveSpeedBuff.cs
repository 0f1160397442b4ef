/*
 * Gives the player a timed speed burst on the use-item button, gated by a cooldown whose remaining
 * time is kept in the saved data. Apply adds a multiply modifier to speed and wires several
 * streams. A press on an empty cooldown refills it and starts the loop sound. A per-frame tick
 * drains the cooldown and uses the elapsed part to decide whether the burst is still running, and
 * an interval spawns ghosts during the burst. Cancel removes the modifier and stops the sound.
 */
using System;
using FMOD.Studio;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Buffs
{
    public class ActiveSpeedBuff : Buff<ActiveSpeedBuff.Settings, ActiveSpeedBuff.Data>,
        IActionableBuff
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Множитель скоости при эффекте")]
            public float SpeedMultiplier = 1;

            public float Cooldown = 10;
            /// <summary>
            /// Burst length in seconds, measured from the moment the cooldown is refilled.
            /// </summary>
            public float Timer = 10;

            public float SpawnGhostInterval = 0.5f;
            public float GhostFadeTime = 0.5f;
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
        }

        private readonly ModifiableValueData modifiableValueData;
        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();
        private Custom.Values.RechargableValue cooldown;
        public Custom.Values.RechargableValue Cooldown => cooldown;
        public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

        private bool isActive = false;
        private GhostEffect.Pool ghostEffectPool;
        private Managers.AudioManagerFmod audioManager;
        private EventInstance activeSound;

        public ActiveSpeedBuff(Settings settings, Data data, GhostEffect.Pool ghostEffectPool, Managers.AudioManagerFmod audioManager) : base(settings, data)
        {
            // Starts at 1, which leaves speed unchanged under a multiply modifier until the tick
            // raises it.
            modifiableValueData =
                new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
            this.ghostEffectPool = ghostEffectPool;
            this.audioManager = audioManager;
            cooldown = new Custom.Values.RechargableValue(ImprovementSettings.Cooldown,
                ImprovementSavableData.Counter,
                _ => true, _ => true, _ => true);
        }

        /// <summary>
        /// SpeedMultiplier is shown as a percent: 0.5 becomes 50.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.SpeedMultiplier * 100);

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Speed.AddModifier(modifiableValueData);
            // Only presses count, and only when the cooldown has fully drained; refilling it
            // blocks further presses and starts the burst through the tick below.
            player.PlayerInputManager.UseItem.Where(x => x && cooldown.Value <= 0).Subscribe(x =>
            {
                cooldown.ChangeTo(cooldown.MaxValue.Value);
                audioManager.Play(new FmodAudioData("SFX/AOE/ShoesFast/Activate", player.transform));
                activeSound = audioManager.Play(new FmodAudioData("SFX/AOE/ShoesFast/Loop", player.transform));
                OnApplyed.OnNext(Unit.Default);
            }).AddTo(disposable);
            // Holding the button pauses the countdown. Disposing this subscription stops and
            // releases the loop sound.
            Observable.EveryUpdate().Where(_ => cooldown.Value > 0 && !player.PlayerInputManager.UseItem.Value).DoOnCancel(() =>
            {
                activeSound.stop(STOP_MODE.ALLOWFADEOUT);
                activeSound.release();
            }).Subscribe(_ =>
            {
                cooldown.ChangeAt(-Time.deltaTime);
                // isActive still holds the previous tick's value here, so this fires once, on the
                // first tick after an active burst has run longer than Timer.
                if (isActive && ImprovementSettings.Cooldown - ImprovementSavableData.Counter >
                    ImprovementSettings.Timer)
                {
                    audioManager.Play(new FmodAudioData("SFX/AOE/ShoesFast/Deactivate", player.transform));
                    activeSound.stop(STOP_MODE.ALLOWFADEOUT);
                    activeSound.release();
                }

                // Elapsed = Cooldown - Counter: with Cooldown 10 and Timer 4, Counter 7 gives 3
                // (active) and Counter 5 gives 5 (inactive).
                isActive = ImprovementSettings.Cooldown - ImprovementSavableData.Counter <
                           ImprovementSettings.Timer;
                // Active gives 1 + SpeedMultiplier, so 0.5 makes 1.5 times speed; inactive returns
                // to the neutral 1.
                modifiableValueData.Value = isActive
                    ? 1 + ImprovementSettings.SpeedMultiplier
                    : 1;
            }).AddTo(disposable);
            Observable.Interval(TimeSpan.FromSeconds(ImprovementSettings.SpawnGhostInterval)).Where(_ => isActive)
                .Subscribe(_ =>
                    ghostEffectPool.Spawn(player, ImprovementSettings.GhostFadeTime, Color.clear)
                ).AddTo(disposable);
            // Keeps the saved Counter equal to the cooldown; the tick reads Counter to decide
            // isActive.
            cooldown.ObservableValue.Subscribe(x => { ImprovementSavableData.Counter = x; }).AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Speed.DeleteModifier(modifiableValueData);
            activeSound.stop(STOP_MODE.ALLOWFADEOUT);
            activeSound.release();
        }

        private void SetModifier()
        {
            modifiableValueData.Value = 1 + ImprovementSettings.SpeedMultiplier;
        }

        protected override void CountChanged()
        {
        }
    }
}
