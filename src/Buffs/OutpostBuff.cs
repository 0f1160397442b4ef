/*
 * Gives the player a usable outpost, spawned from a pool at the player's position. It lasts Timer
 * seconds and is then returned to the pool. An item press passes only when the cooldown has
 * drained. A per-frame tick drains the cooldown, and a mirror saves it into Counter. The spawned
 * outpost is held in one field. When the timer ends, when the timer is cancelled, and in Dispose,
 * the outpost is despawned and the field is cleared, so later paths find it null and skip it.
 */
using System;

using Custom;

using Custom.Values;

using Models;

using UniRx;

using UnityEngine;

using Zenject;

namespace Buffs
{
    public class OutpostBuff : Buff<OutpostBuff.Settings, OutpostBuff.Data>, IActionableBuff
    {
        public bool IsAutoRechargable { get { return ImprovementSettings.IsAutoRechargable; } }
        public RechargableValue Cooldown { get { return cooldown; } }

        public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

        /// <summary>
        /// The pool is set by field injection after the constructor runs, so it is used only from
        /// Apply onward.
        /// </summary>
        [Inject]
        OutpostArtifact.Pool artifactPool;
        OutpostArtifact artifact;

        RechargableValue cooldown;

        public OutpostBuff(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
        {
            cooldown = new Custom.Values.RechargableValue(
            ImprovementSettings.Cooldown,
            ImprovementSavableData.Counter, x => true, x => true, x => true);
        }


        /// <summary>
        /// Slot 0 is the outpost lifetime and slot 1 is the cooldown.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.Timer, ImprovementSettings.Cooldown);

        protected override void CountChanged()
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.PlayerInputManager.UseItem.Where(x => x)
                     .Where(_ => cooldown.Value <= 0f)
                     .Do(_ =>
                     {
                         OnApplyed.OnNext(Unit.Default);
                         // The single artifact field holds one outpost at a time. With the
                         // defaults, the 20-second Cooldown exceeds the 15-second Timer, so the
                         // previous outpost is despawned before another can spawn.
                         cooldown.ChangeTo(cooldown.MaxValue.Value, false);
                         artifact = artifactPool.Spawn(player.transform.position,
                         ImprovementSettings.SpeedBuff,
                         ImprovementSettings.AttackBuff,
                         ImprovementSettings.DefenceBuff,
                         ImprovementSettings.Radius,
                         ImprovementSettings.Color);

                         // SetParent with worldPositionStays true keeps the spawn position.
                         // Clearing the parent right after leaves the outpost standing in the
                         // world instead of following the player.
                         artifact.transform.SetParent(player.transform, true);
                         artifact.transform.parent = null;
                     })
                     .Delay(TimeSpan.FromSeconds(ImprovementSettings.Timer))
                     .DoOnCancel(() =>
                     {
                         // Runs when the subscription is disposed while the delay is still
                         // pending, so the outpost goes back to the pool.
                         if (artifact != null)
                         {
                             artifactPool.Despawn(artifact);
                             artifact = null;
                         }
                     })
                    .Subscribe(x =>
                    {
                        // Normal end after Timer seconds: the outpost returns to the pool.
                        if (artifact != null)
                        {
                            artifactPool.Despawn(artifact);
                            artifact = null;
                        }
                    })
                .AddTo(disposable);

            Observable.EveryUpdate()
                .Where(_ => cooldown.Value > 0f)
              .Subscribe(_ =>
              {
                  cooldown.ChangeAt(-Time.deltaTime, false);
              })
            .AddTo(disposable);

            cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                    .AddTo(disposable);
        }

        /// <summary>
        /// After the base cleanup, any outpost still live is returned to the pool.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (artifact != null)
            {
                artifactPool.Despawn(artifact);
                artifact = null;
            }
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            public float Cooldown = 20f;
            public float Timer = 15f;
            public float SpeedBuff = 5f;
            public float AttackBuff = 5f;
            public float DefenceBuff = 5f;
            public float Radius = 5f;
            public Color Color = Color.gray;
            public bool IsAutoRechargable = true;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Counter;
        }
    }
}
