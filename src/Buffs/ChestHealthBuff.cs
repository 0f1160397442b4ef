/*
 * Heals the player through a HealEffect each time they act on a chest loot object, with the heal
 * amount scaled by stack count.
 */
using System;
using Communicate;
using Effects;
using Effects.Base;
using Effects.Concrete;
using UniRx;

namespace Buffs
{
    public class ChestHealthBuff : Buff<ChestHealthBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Health = 20f;
        }

        private EffectFactory effectFactory;
        
        public ChestHealthBuff(Settings settings, BuffData data, EffectFactory effectFactory) : base(settings, data)
        {
            this.effectFactory = effectFactory;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.OnObjectAction
                .Where(x => x is Custom.ChestLoot)
                .Subscribe(_ =>
                {
                    // The amount Health * Count is passed to the factory, for example 20 * 3 = 60;
                    // the player is passed as well.
                    Effect effect = effectFactory.Create(typeof(HealEffect), 
                        1,
                        ImprovementSettings.Health * ImprovementSavableData.Count,
                        0f,
                        0f, 
                        Rarity.Common, 
                        player);
                    player.EffectManager.AddEffect(effect, player);
                })
                .AddTo(disposable);
        }

        public override string Description => String.Format(GetBuffName(), ImprovementSettings.Health * ImprovementSavableData.Count);

        protected override void CountChanged()
        {
            // Бафф только срабатывает при активации сундука
        }
    }
}
