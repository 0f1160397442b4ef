/*
 * Raises the player's ArtifactFromMonsterChence value while this blessing is active. The
 * constructor builds one additive modifier from DropChence. Apply stores the player's
 * BlessingsManager and adds that modifier, and Cancel deletes the same instance, so Apply must run
 * before Cancel.
 */
using System;
using Architecture;
using Blessings;
using Models;
using UnityEngine;

public class ArtifactFromMonsterChenceBlessing : Blessing<ArtifactFromMonsterChenceBlessing.Settings,
    ArtifactFromMonsterChenceBlessing.Data>
{
    [Serializable]
    public class Settings : BlessingSettings
    {
        public float DropChence;
    }

    [Serializable]
    public class Data : BlessingData
    {
    }

    private readonly ModifiableValueData modifiableValueData;

    private BlessingsManager blessingsManager;

    public ArtifactFromMonsterChenceBlessing(Settings improvementSettings, Data improvementData) : base(
        improvementSettings, improvementData)
    {
        // DropChence goes in as a Sum modifier. Keeping this one instance lets Cancel delete
        // exactly the entry that Apply added.
        modifiableValueData = new ModifiableValueData(GetType(), ImprovementSettings.DropChence,
            ModifiableValueData.ModifierType.Sum);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        blessingsManager = player.BlessingsManager;
        
        blessingsManager.ArtifactFromMonsterChence.AddModifier(modifiableValueData, false);
    }

    public override string GetDescription()
    {
        // DropChence is stored as a fraction and shown as a percent, so a setting of 0.15 is
        // formatted into the localized text as 15.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.DropChence*100);
    }

    public override void Cancel()
    {
        base.Cancel();
        // blessingsManager is assigned only in Apply, so Cancel depends on Apply having run first.
        blessingsManager.ArtifactFromMonsterChence.DeleteModifier(modifiableValueData);
    }
}
