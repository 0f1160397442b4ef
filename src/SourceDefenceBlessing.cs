/*
 * Multiplies the player's defence by a factor that grows each time the player uses a Fountain.
 * Apply caches the stats manager and adds one modifier object to Defence. Each fountain action
 * increments the saved count and rewrites that modifier in place, and Dispose removes it.
 */
using Architecture;
using Blessings;
using Managers;
using Models;
using System;
using UniRx;

public class SourceDefenceBlessing : Blessing<SourceDefenceBlessing.Settings,
    SourceDefenceBlessing.Data>
{
    private readonly ModifiableValueData modifiableValueData;
    private StatsManagerPlayer statsManagerPlayer;

    public SourceDefenceBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
        modifiableValueData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.Modifier * 100);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        this.statsManagerPlayer = player.StatsManagerPlayer;
        // Example: Modifier 0.05 with Count 2 gives 1.1, or +10% defence. With Count 0 the
        // multiplier is 1.
        modifiableValueData.Value = 1 + ImprovementSettings.Modifier * ImprovementSavableData.Count;
        this.statsManagerPlayer.Defence.AddModifier(this.modifiableValueData, false);

        player.OnObjectAction
            .Where(x => x is Fountain)
            .Subscribe(_ =>
            {
                // The count is saved data, so earlier fountain uses still count after a reload.
                ImprovementSavableData.Count++;
                modifiableValueData.Value = 1 + ImprovementSettings.Modifier * ImprovementSavableData.Count;
            }).AddTo(disposable);
    }

    public override void Dispose()
    {
        base.Dispose();

        // Uses the stats manager cached in Apply, so Dispose relies on Apply having run first.
        this.statsManagerPlayer.Defence.DeleteModifier(this.modifiableValueData);
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        public float Modifier;
    }

    [Serializable]
    public class Data : BlessingData
    {
        public float Count;
    }
}
