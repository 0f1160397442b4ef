/*
 * Three seconds after the buff is applied, heals the player a share of max health scaled by stack
 * count, but only if the saved data marks the current room as not yet visited. Room-change events
 * keep that visited flag in saved data up to date.
 */
using System;
using Architecture;
using Buffs;
using Communicate;
using Effects.Base;
using Effects.Concrete;
using InsaneScatterbrain.MapGraph;
using UniRx;
using UnityEngine;

public class HealOnChangeRoomBuff : Buff<HealOnChangeRoomBuff.Settings, HealOnChangeRoomBuff.Data>
{
    [Serializable]
    public class Settings : BuffSettings
    {
        public float Health = 0.2f;
    }

    [Serializable]
    public class Data : BuffData
    {
        /// <summary>
        /// Defaults to visited, so no heal happens until a room change records an unvisited room.
        /// </summary>
        public bool RoomVisited = true;
    }

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.Health * 100);

    private EffectFactory effectFactory;
    private GameManager gameManager;
    /// <summary>
    /// Seconds between Apply and the heal.
    /// </summary>
    private float delay = 3;
    public HealOnChangeRoomBuff(Settings improvementSettings, Data improvementData, EffectFactory effectFactory,
                                GameManager gameManager)
        : base(improvementSettings, improvementData)
    {
        this.effectFactory = effectFactory;
        this.gameManager = gameManager;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        bool healed = false;
        gameManager.OnChangeLevel.Subscribe(x => ImprovementSavableData.RoomVisited = x.IsVisited).AddTo(disposable);
        if (!ImprovementSavableData.RoomVisited)
        {
            Debug.Log("HEAL!!");
            Observable.Timer(TimeSpan.FromSeconds(delay)).First()
                      .Subscribe(_ => {
                                   healed = true;
                                   // Share of max health times stack count: with max 100, Health
                                   // 0.2 and Count 2, the heal is 100 × 0.4 = 40.
                                   var healValue = player.StatsManagerPlayer.Health.MaxValue.Value *
                                                   (ImprovementSettings.Health * ImprovementSavableData.Count);
                                   Effect effect = effectFactory.Create(typeof(HealEffect), 1,
                                                                        healValue, 0, 0,
                                                                        Rarity.Common, player);
                                   player.EffectManager.AddEffect(effect, player);
                               })
                      .AddTo(disposable);
        }
    }

    protected override void CountChanged()
    {
    }
}
