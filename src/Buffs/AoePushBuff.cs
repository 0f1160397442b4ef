/*
 * Pushes nearby enemies away on the use-item button, gated by a saved cooldown. A press on an
 * empty cooldown refills it and shows a radius view that counts down the charge. The push fires
 * once the charge has elapsed and the button has been released, in either order. It then clears
 * the view, plays a VFX and sound, knocks back each enemy in range and announces them through the
 * global event manager. A per-frame tick drains the cooldown and mirrors it into the saved
 * Counter.
 */
using System;
using System.Linq;
using Communicate;
using Effects.Base;
using Effects.Concrete;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Buffs
{
    public class AoePushBuff : Buff<AoePushBuff.Settings, AoePushBuff.Data>,
        IActionableBuff
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float PushRadius => Cooldown;
            public float Cooldown = 10;
            public float ActionRadius = 2.5f;
            public float PushForce = 70;
            public float EffectLifeTime = 1;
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

        private EffectFactory effectFactory;
        private PlayPushVFX.Pool pushVFXPool;
        private PlayPushVFX vfxPush;
        private Managers.AudioManagerFmod audioManager;
        private GlobalEventManager eventManager;
        /// <summary>
        /// Filled by Zenject field injection rather than the constructor, so it cannot be used
        /// inside the constructor.
        /// </summary>
        [Inject] private AOERadiusManager radiusManager;
        /// <summary>
        /// Radius view of the charge in progress; null when no charge is pending.
        /// </summary>
        private AOEBuffsRadiusView buffRadius;

        public AoePushBuff(Settings buffSettings, Data buffData, EffectFactory effectFactory,
            PlayPushVFX.Pool pushVFXPool, Managers.AudioManagerFmod audioManager, GlobalEventManager eventManager) : base(
            buffSettings, buffData)
        {
            this.effectFactory = effectFactory;
            this.pushVFXPool = pushVFXPool;
            this.audioManager = audioManager;
            this.eventManager = eventManager;
            cooldown = new Custom.Values.RechargableValue(ImprovementSettings.Cooldown,
                ImprovementSavableData.Counter,
                _ => true, _ => true, _ => true);
        }

        public override string Description => string.Format(GetBuffName(), Mathf.RoundToInt(ImprovementSettings.Cooldown));

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Shared through the closure by the charge stream and the push handler; it is reset
            // after each push so the next charge starts full.
            var chargeTime = ImprovementSettings.ChargeTime;
            // Each press subscribes to this stream afresh. Zip pairs the first frame past the
            // charge with the first release, so an early release is held until the charge ends;
            // Take(1) ends the stream after one push.
            var actionStream= Observable.EveryUpdate().Do(_ =>
            {
                chargeTime -= Time.deltaTime;
                buffRadius.Counter = chargeTime;
            }).Where(x => chargeTime <= 0).Zip(player.PlayerInputManager.UseItem.Where(x => !x), (_, _) => true).Take(1);

            // Share makes both subscribers below use one chain, so each press refills the cooldown
            // and spawns a single radius view rather than two.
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
                // Cleared so that Cancel does not despawn a view that is already gone.
                buffRadius=null;
                chargeTime = ImprovementSettings.ChargeTime;
                vfxPush = pushVFXPool.Spawn();
                vfxPush.transform.position = player.transform.position;
                audioManager.Play(new FmodAudioData("SFX/AOE/AoePush", vfxPush.transform));
                Act();
            }).AddTo(disposable);
            // Despawns the VFX two seconds after the latest push; a new push restarts that timer.
            subject.SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(2))).Subscribe(_ =>
                pushVFXPool.Despawn(vfxPush)).AddTo(disposable);
            // Drains the cooldown every frame, whether or not the button is held.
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
            // Searches the Enemy and GhostEnemy layers within ActionRadius of the player.
            var enemyBehaviourNearby =
                Physics2D.OverlapCircleAll(player.gameObject.transform.position, ImprovementSettings.ActionRadius,
                        LayerMask.GetMask("Enemy", "GhostEnemy"))
                    .Select(collider => collider.GetComponent<EnemyStateBehaviour>()).ToArray();
            enemyBehaviourNearby.ForEach(enemyStateBehaviour =>
            {
                Effect effect = effectFactory.Create(typeof(KnockbackEffect), level: 1, ImprovementSettings.PushForce, 0,
                    ImprovementSettings.EffectLifeTime, Rarity.Common, player);
                enemyStateBehaviour.AddEffect(effect);
            });
            // Publishes this buff's type together with the affected enemies.
            eventManager.OnEnemyPushedEvent.OnNext(new GlobalEventManager.PushData(GetType(), enemyBehaviourNearby));
        }

        public override void Cancel()
        {
            base.Cancel();
            // Non-null only if the buff is cancelled mid-charge.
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
