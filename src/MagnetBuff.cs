/*
 * Player buff that launches a pooled magnet ball on item use. When the use button is pressed with
 * the cooldown at zero, it restarts the cooldown and spawns a ball at the player, aimed in the
 * current input direction. Fly time, magnet time, radius and pull force come from settings. The
 * cooldown ticks down every frame, and its value is written to saved data so it carries over.
 */
using System;
using Architecture;
using Buffs;
using Custom.Values;
using UniRx;
using UnityEngine;
using Zenject;

public class MagnetBuff : Buff<MagnetBuff.Settings, MagnetBuff.Data>, IActionableBuff
{
    [Serializable]
    public class Settings : BuffSettings
    {
        public float Cooldown = 20;
        public float ActionRadius = 2;
        public float FlyDuration = 2;
        public float MagnetDuration = 6;
        public float PlayerMagnetForce = 10;
        public bool IsAutoRechargable = true;
    }

    [Serializable]
    public class Data : BuffData
    {
        /// <summary>
        /// Remaining cooldown in saved data; it seeds the cooldown at construction and follows
        /// every change.
        /// </summary>
        public float Counter = 0;
    }

    public RechargableValue Cooldown => cooldown;

    public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.MagnetDuration,
                                                        ImprovementSettings.Cooldown);

    public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

    private MagnetBall.Pool magnetPool;

    private RechargableValue cooldown;

    /// <summary>
    /// Holds the ball spawned by the latest use; each use overwrites it.
    /// </summary>
    private MagnetBall magnet;

    public MagnetBuff(
        Settings improvementSettings,
        Data improvementData,
        MagnetBall.Pool magnetPool
    )
        : base(improvementSettings, improvementData)
    {
        this.magnetPool = magnetPool;
        // The cooldown resumes from the saved counter.
        cooldown = new RechargableValue(ImprovementSettings.Cooldown,
                                        ImprovementSavableData.Counter,
                                        _ => true,
                                        _ => true,
                                        _ => true);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        // Only press events (true) count, and only while the cooldown is at zero; releases are
        // ignored.
        player.PlayerInputManager.UseItem.Where(x => x).Where(_ => cooldown.Value <= 0)
              .Subscribe(x =>
                         {
                             OnApplyed.OnNext(Unit.Default);
                             // The cooldown restarts before the spawn, so another press in the
                             // same frame fails the zero check above.
                             cooldown.ChangeTo(cooldown.MaxValue.Value);
                             magnet = magnetPool.Spawn(player.transform.position,
                                                       player.PlayerInputManager.Direction.Value,
                                                       ImprovementSettings.FlyDuration,
                                                       ImprovementSettings.MagnetDuration,
                                                       ImprovementSettings.ActionRadius,
                                                       ImprovementSettings.PlayerMagnetForce);
                         })
              .AddTo(disposable);
        // Counts down by each frame's elapsed time, and only while positive.
        Observable.EveryUpdate().Where(_ => cooldown.Value > 0).Subscribe(_ => cooldown.ChangeAt(-Time.deltaTime))
                  .AddTo(disposable);
        cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                .AddTo(disposable);
    }

    protected override void CountChanged()
    {
    }
}
