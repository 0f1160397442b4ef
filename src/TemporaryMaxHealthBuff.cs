/*
 * Player buff that grants temporary health on item use. The use starts the cooldown, and while the
 * cooldown runs, max health and current health are raised by HealthBuff; when it runs out, the
 * bonus is taken back. A sum modifier is attached to max health at Apply, and its value is
 * switched between the bonus and zero. A per-frame tick emits whether the cooldown is still
 * running, and a distinct-value stream turns the bonus on and off once per period. Healing
 * received while the bonus is active is tallied so the player keeps it when the bonus is removed.
 * Cancel stops the tally, removes the bonus and detaches the modifier.
 */
using System;
using System.Linq;
using Buffs;
using Communicate;
using Custom.Values;
using Models;
using UnityEngine;
using UniRx;

public class TemporaryMaxHealthBuff : Buff<TemporaryMaxHealthBuff.Settings, TemporaryMaxHealthBuff.Data>, IActionableBuff
{
    [Serializable]
    public class Settings : BuffSettings
    {
        public int HealthBuff = 50;
        public float Cooldown = 10;
        public float Timer = 10;
        public bool IsAutoRechargable = true;
    }

    [Serializable]
    public class Data : BuffData
    {
        public float Counter = 0;
        /// <summary>
        /// Current health at the moment the bonus turned on; zero means no bonus is active.
        /// </summary>
        public float HealthOnStart = 0;
        /// <summary>
        /// Total health gained while the cooldown runs.
        /// </summary>
        public float HealValue = 0;
    }

    /// <summary>
    /// Stays attached for the buff's lifetime; its value is set to the bonus or to zero instead of
    /// being re-added.
    /// </summary>
    private readonly ModifiableValueData modifiableValueData;
    private RechargableValue cooldown;

    public RechargableValue Cooldown => cooldown;

    public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

    public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();
    private Subject<bool> healthBuff = new Subject<bool>();

    private CompositeDisposable healDisposable = new CompositeDisposable();

    public TemporaryMaxHealthBuff(Settings improvementSettings, Data improvementData) : base(improvementSettings,
                                                                                              improvementData)
    {
        modifiableValueData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        cooldown = new RechargableValue(ImprovementSettings.Cooldown,
                                        ImprovementSavableData.Counter,
                                        _ => true,
                                        _ => true,
                                        _ => true);
    }

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.HealthBuff);

    protected override void CountChanged()
    {
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        player.StatsManagerPlayer.Health.MaxValue.AddModifier(modifiableValueData);

        DebugData("Apply");
        // The cooldown filter sits before Pairwise, so only values seen while the cooldown runs
        // are compared, and every rise is added to the tally.
        player.StatsManagerPlayer.Health.ObservableValue.Where(_ => cooldown.Value > 0).Pairwise()
              .Where(x => x.Current > x.Previous).Subscribe(x =>
                                                  {
                                                      ImprovementSavableData.HealValue += x.Current - x.Previous;
                                                  })
              .AddTo(healDisposable);
        // The press only starts the cooldown; the bonus itself switches on when the next tick
        // emits true.
        player.PlayerInputManager.UseItem.Where(x => x && cooldown.Value <= 0).Subscribe(x =>
                                                                   {
                                                                       OnApplyed.OnNext(Unit.Default);
                                                                       cooldown.ChangeTo(cooldown.MaxValue.Value);
                                                                   })
              .AddTo(disposable);


        // DistinctUntilChanged makes the on and off branches run once per period rather than every
        // frame.
        healthBuff.DistinctUntilChanged()
                  .Subscribe(status =>
                             {
                                 if (status)
                                 {
                                     modifiableValueData.Value = ImprovementSettings.HealthBuff;

                                     ImprovementSavableData.HealthOnStart = player.StatsManagerPlayer.Health.Value;
                                     player.StatsManagerPlayer.Health.ChangeTo(ImprovementSavableData.HealthOnStart +
                                                                               ImprovementSettings.HealthBuff,
                                                                               true);
                                     // Reset after the raise above, because that raise passes
                                     // through the health stream while the cooldown runs and would
                                     // otherwise be counted as healing.
                                     ImprovementSavableData.HealValue = 0;
                                 }
                                 else
                                 {
                                     RemoveTemporaryHealth();
                                 }

                                 DebugData("Use");
                             }).AddTo(disposable);

        // Ticks first, then emits; on the frame the cooldown reaches zero, false is emitted and
        // the bonus is removed.
        Observable.EveryUpdate().Where(_ => cooldown.Value > 0).Do(_ => cooldown.ChangeAt(-Time.deltaTime))
                  .Subscribe(_ => healthBuff.OnNext(cooldown.Value > 0))
                  .AddTo(disposable);
        cooldown.ObservableValue.Subscribe(x => ImprovementSavableData.Counter = x)
                .AddTo(disposable);
    }

    public override void Cancel()
    {
        // Stops the tally first, so the health change made during removal is not counted as
        // healing.
        healDisposable.Clear();
        RemoveTemporaryHealth();
        base.Cancel();
        // The modifier is detached only after its value has been zeroed during removal.
        player.StatsManagerPlayer.Health.MaxValue.DeleteModifier(modifiableValueData);

        DebugData("Cancel");
    }

    private void RemoveTemporaryHealth()
    {
        modifiableValueData.Value = 0;
        // Example: the bonus started at 80 and lifted health to 130, and 20 was healed meanwhile,
        // so health stands at 110; removal sets min(80, 110) + 20 = 100. With no active bonus,
        // current health plus the tally is kept.
        var min = ImprovementSavableData.HealthOnStart > 0
                      ? Mathf.Min(ImprovementSavableData.HealthOnStart, player.StatsManagerPlayer.Health.Value)
                      : player.StatsManagerPlayer.Health.Value;
        player.StatsManagerPlayer.Health.ChangeTo(min + ImprovementSavableData.HealValue, true);
        ImprovementSavableData.HealthOnStart = 0;
        ImprovementSavableData.HealValue = 0;
    }

    private void DebugData(string from)
    {
        // Logs the tracked values and current health at each stage, tagged by caller.
        Debug.LogError(from + "\n"
                            + $"HealthOnStart {ImprovementSavableData.HealthOnStart} \n"
                            + $"Health {player.StatsManagerPlayer.Health.Value} \n"
                            + $"HealValue {ImprovementSavableData.HealValue}"
        );
    }
}
