/*
 * Revives the player the first time a hit leaves health at zero or below, then removes itself from
 * the player's blessings. While a LastChanceBuff is among the player's improvements, a lethal hit
 * does nothing here and the blessing remains.
 */
using Architecture;
using Blessings;
using Buffs;
using System;
using System.Linq;
using UniRx;

public class ReviveBlessing : Blessing<ReviveBlessing.Settings,
    ReviveBlessing.Data>
{
    public ReviveBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        return LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        // This runs after the damage is applied, so the health check already includes the hit.
        player.AfterDamage
            .Where(x=> player.StatsManagerPlayer.Health.Value <= 0)
            .Subscribe(damageData =>
            {
                if (player.ArtifactManager.Improvements.Any(x => x.Buffs.First().GetType() == typeof(LastChanceBuff)))
                {
                    return;
                }
                
                // Heals by the configured HealPercent, where the default of 1 means full health.
                player.Revive(ImprovementSettings.HealPercent, ImprovementSettings.Icon);
                // Removing itself right after the revive makes the effect one-shot.
                player.BlessingsManager.Remove(this);
            }).AddTo(disposable);
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        public float HealPercent = 1f;
    }

    [Serializable]
    public class Data : BlessingData
    {
        
    }
}
