/*
 * Adds a summed crit-chance modifier that grows each time the player acts on a Fountain. The
 * running total is stored in the savable Data, so Apply starts the modifier from the stored total.
 * The stack count scales each fountain's increment.
 */
using System;
using Communicate;
using Models;
using Player;
using UniRx;
using UnityEngine;
using Utils;
using Zenject;

namespace Buffs
{
    public class SourceCritChenceBuff : Buff<SourceCritChenceBuff.Settings, SourceCritChenceBuff.Data>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float ChenceModifier = 0.5f;
        }

        [Serializable]
        public class Data : BuffData
        {
            public float Modifier;
        }

        private readonly ModifiableValueData statModel;

        public SourceCritChenceBuff(
            Settings settings,
            Data data, EffectFactory effectFactory) : base(settings, data)
        {
            // A Sum-type modifier keyed to this buff's type. The same object is added in Apply and
            // removed in Cancel.
            statModel = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.CritChance.AddModifier(statModel, false);

            statModel.Value = ImprovementSavableData.Modifier;
            player.OnObjectAction
                .Where(x => x is Fountain)
                .Subscribe(_ =>
                {
                    // Example: ChenceModifier 0.5 and Count 2 add 0.5 × 100 × 2 = 100 per fountain
                    // to the stored total, which is then pushed into the modifier.
                    ImprovementSavableData.Modifier += ImprovementSettings.ChenceModifier * 100 * ImprovementSavableData.Count;
                    statModel.Value = ImprovementSavableData.Modifier;
                })
                .AddTo(disposable);
        }

        /// <summary>
        /// Shows the per-fountain percentage for one stack, not the accumulated total.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.ChenceModifier * 100);

        public override void Cancel()
        {
            player.StatsManagerPlayer.CritChance.DeleteModifier(statModel);
        }

        protected override void CountChanged()
        {
        }
    }
}
