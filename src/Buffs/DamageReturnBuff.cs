/*
 * Whenever the player takes damage, deals a share of the raw incoming damage back to the attacker.
 * If that damage lands, the buff plays a sound and puts the attacker into its default damage
 * state.
 */
using System;
using Communicate;
using Models;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class DamageReturnBuff : Buff<DamageReturnBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Ответный процент урона")]
            public float DamagePercent = .3f;
        }
        
        /// <summary>
        /// Shows the base percent, for example 0.3 gives 30.
        /// </summary>
        public override string Description => String.Format(GetBuffName(), ImprovementSettings.DamagePercent * 100);

        public DamageReturnBuff(Settings settings, BuffData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.AfterDamage
                .Where(x => x.IsDamaged)
                .Subscribe(response =>
                {
                    var damageData = new DamageData(
                            response.RawData.RawValue * ImprovementSettings.DamagePercent * ImprovementSavableData.Count,
                            0f,
                            1f,
                            ColorStorage.Effects.Bleeding.Ui,
                            player.transform.position,
                            false,
                            response.RawData.Owner,
                            player,
                            StateReactionType.Default,
                            default(Vector2),
                            true,
                            null,
                            DamageSource.PassiveItem);

                    var target = response.RawData.Owner;
                    // Because of the short-circuit, DealDamage runs only when the attacker is a
                    // StateBehaviour. A null or non-state owner is skipped, and the damage state
                    // is entered only if the hit reports IsDamaged.
                    if (target is StateBehaviour stateTarget && target.DealDamage(damageData).IsDamaged)
                    {
                        var data = new FmodAudioData(
                            "SFX/Bleeding",
                            player.transform
                            );
                        stateTarget.StateManager.Damage(data, stateTarget.DamageStateDefault.Duration);
                    }
                })
                .AddTo(disposable);
        }

        protected override void CountChanged()
        {
            // Баффом является эффект, нет никаких действий
        }
    }
}
