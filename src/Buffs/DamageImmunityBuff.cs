/*
 * After the player takes damage that does not kill them, grants damage immunity and shows a shield
 * effect for Timer * Count seconds.
 */
using System;
using Architecture;
using UniRx;

namespace Buffs
{
    public class DamageImmunityBuff : Buff<DamageImmunityBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Timer = 1;
        }

        private InvulnerabilityVFX.Pool vfxPool;

        public DamageImmunityBuff(Settings improvementSettings, BuffData improvementData,
            InvulnerabilityVFX.Pool vfxPool) 
            : base(improvementSettings, improvementData)
        {
            this.vfxPool = vfxPool;
        }

        public override string Description => String.Format(GetBuffName(), ImprovementSettings.Timer * ImprovementSavableData.Count);

        protected override void CountChanged()
        {
            // Обновление после того, как буфф был взят изнутри интерфейса прокачки.
            disposable.Dispose();
            // A disposed CompositeDisposable disposes anything added to it later, so a fresh one
            // is needed before Apply resubscribes with the new duration.
            disposable = new CompositeDisposable();
            Apply(player);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            var vfx = vfxPool.Spawn(player.transform);
            player.AfterDamage
                .Where(x => x.IsDamaged && !x.IsKilled)
                .Do(_ =>
                {
                    player.DamageImmunity = true;
                    vfx.Show(true);
                    player.AudioManagerFmod.Play(new Models.FmodAudioData("SFX/AOE/HeroShield/Activate",
                        player.transform));
                })
                .Delay(TimeSpan.FromSeconds(ImprovementSettings.Timer * ImprovementSavableData.Count))
                .Subscribe(_ =>
                {
                    player.DamageImmunity = false;
                    vfx.Show(false);
                })
                .AddTo(disposable);
            // Disposing the subscriptions cancels any pending delayed reset, so this cleanup
            // clears immunity and hides the effect itself.
            Disposable.Create(() =>
                {
                    player.DamageImmunity = false;
                    vfx.Show(false);
                })
                .AddTo(disposable);
        }
    }
}
