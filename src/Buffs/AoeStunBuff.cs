/*
 * Stuns enemies around the player on the use-item button, gated by a saved cooldown. A press on an
 * empty cooldown refills it and shows a charge radius. The stun lands once the charge time has run
 * out and the button has been released, whichever comes last. It then clears the radius view,
 * plays a VFX and sound at the player, and asks each nearby enemy's behaviour manager to stun it.
 * The cooldown drains every frame and its value is copied into the saved Counter.
 */
using System;
using System.Linq;
using FMOD;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using Object = System.Object;

namespace Buffs
{
    public class AoeStunBuff : Buff<AoeStunBuff.Settings, AoeStunBuff.Data>,
        IActionableBuff
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Cooldown = 20;
            public float ActionRadius = 2;
            public float StunForce = 1;
            public float StunDuration = 6;
            public float ChargeTime = 0.5f;
            public Color RadiusColor = new Color(0f, 0f, 0f, 0.25f);
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
        }

        private Custom.Values.RechargableValue cooldown;
        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();
        public Custom.Values.RechargableValue Cooldown => cooldown;
        public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

        private PlayStunVFX.Pool stunVFXPool;
        private PlayStunVFX vfxStun;
        private Managers.AudioManagerFmod audioManager;
        /// <summary>
        /// Filled by Zenject field injection after construction.
        /// </summary>
        [Inject] private AOERadiusManager radiusManager;
        private AOEBuffsRadiusView buffRadius;

        public AoeStunBuff(Settings improvementSettings, Data improvementData,
            PlayStunVFX.Pool stunVFXPool, Managers.AudioManagerFmod audioManager) : base(improvementSettings,
            improvementData)
        {
            this.stunVFXPool = stunVFXPool;
            this.audioManager = audioManager;
            cooldown = new Custom.Values.RechargableValue(ImprovementSettings.Cooldown,
                ImprovementSavableData.Counter,
                _ => true, _ => true, _ => true);
        }

        /// <summary>
        /// Both values are rounded for display, so the defaults show 6 and 20.
        /// </summary>
        public override string Description => string.Format(GetBuffName(),
            Mathf.RoundToInt(ImprovementSettings.StunDuration), Mathf.RoundToInt(ImprovementSettings.Cooldown));

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Counts down during a charge and is reset after each stun; the stream and the handler
            // below share it through the closure.
            var chargeTime = ImprovementSettings.ChargeTime;
            // Each press subscribes to this stream afresh. Frames past the charge are zipped with
            // releases, so a release during the charge waits for the charge to end; Take(1) allows
            // one stun per press.
            var actionStream= Observable.EveryUpdate().Do(_ =>
            {
                chargeTime -= Time.deltaTime;
                // Feeds the remaining charge time to the radius view each frame.
                buffRadius.Counter = chargeTime;
            }).Where(x => chargeTime <= 0).Zip(player.PlayerInputManager.UseItem.Where(x => !x), (_, _) => true).Take(1);

            // Shared so that the refill and radius spawn in Do run once per press, even though two
            // subscribers follow.
            var subject = player.PlayerInputManager.UseItem.Where(x => x).Where(_ => cooldown.Value <= 0).Do(_ =>
                {
                    cooldown.ChangeTo(cooldown.MaxValue.Value);
                    buffRadius = radiusManager.SpawnRadius((player.transform), ImprovementSettings.ActionRadius, ImprovementSettings.ChargeTime);
                })
                .SelectMany(_ =>
                    actionStream).Share();
            subject.Subscribe(x =>
            {
                radiusManager.DespawnRadius(buffRadius);
                // Nulling the field tells Cancel that there is no pending radius to remove.
                buffRadius = null;
                chargeTime = ImprovementSettings.ChargeTime;
                vfxStun = stunVFXPool.Spawn();
                vfxStun.transform.position = player.transform.position;
                audioManager.Play(new FmodAudioData("SFX/AOE/AoeStun", vfxStun.transform));
                Act();
            }).AddTo(disposable);
            // Returns the VFX to its pool two seconds after the most recent stun.
            subject.SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(2))).Subscribe(_ =>
                stunVFXPool.Despawn(vfxStun)).AddTo(disposable);
            Observable.EveryUpdate().Where(x => cooldown.Value > 0).Subscribe(_ =>
                {
                    cooldown.ChangeAt(-Time.deltaTime);
                })
                .AddTo(disposable);
            cooldown.ObservableValue.Subscribe(x => { ImprovementSavableData.Counter = x; }).AddTo(disposable);
        }

        private void Act()
        {
            OnApplyed.OnNext(Unit.Default);
            var stunDuration = ImprovementSettings.StunDuration;
            var playerObject = player.gameObject;
            // Any collider on the Enemy or GhostEnemy layers inside ActionRadius is treated as a
            // StateBehaviour target.
            Physics2D.OverlapCircleAll(playerObject.transform.position, ImprovementSettings.ActionRadius,
                    LayerMask.GetMask("Enemy", "GhostEnemy"))
                .Select(collider => collider.GetComponent<StateBehaviour>()).ToArray().ForEach(
                    enemyStateBehaviour =>
                    {
                        // The null-conditional skips targets without a behaviour manager; the
                        // player transform is passed along with StunForce and StunDuration.
                        enemyStateBehaviour.GetBehaviorManager()?.Stun(playerObject.transform,
                            ImprovementSettings.StunForce,
                            stunDuration, new[]
                            {
                                new FmodAudioData("SFX/ShieldBlock", enemyStateBehaviour.transform),
                                new FmodAudioData("SFX/ShieldStun", enemyStateBehaviour.transform)
                            }, 20f);
                    });
        }

        public override void Cancel()
        {
            base.Cancel();
            // Set only between a press and its stun, so this cleans up a charge that Cancel
            // interrupts.
            if (buffRadius != null)
            {
                radiusManager.DespawnRadius(buffRadius);
            }
        }

        protected override void CountChanged()
        {
        }
    }
}
