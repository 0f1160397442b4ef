/*
 * Grants the player a reroll in the blessings manager while this blessing is held. Apply caches
 * the manager and sets HasReroll, and Cancel clears the flag through that cached reference, so
 * Cancel must follow Apply.
 */
using Architecture;
using Blessings;
using System;

public class RerollBlessing : Blessing<RerollBlessing.Settings,
    RerollBlessing.Data>
{
    /// <summary>
    /// Cached on Apply so that Cancel can reach the same manager.
    /// </summary>
    private BlessingsManager blessingsManager;

    public RerollBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        return LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        this.blessingsManager = player.BlessingsManager;

        this.blessingsManager.HasReroll = true;
    }

    public override void Cancel()
    {
        base.Cancel();

        this.blessingsManager.HasReroll = false;
    }

    [Serializable]
    public class Settings : BlessingSettings
    {

    }

    [Serializable]
    public class Data : BlessingData
    {

    }
}
