/*
 * A buff with no effect of its own. KoshcheiSword looks for this type among the player's
 * improvements to decide whether the sword can be used. Its description is the localized text for
 * its key.
 */
using System;
using Architecture;
using Buffs;

public class LatexGloves : Buff<LatexGloves.Settings, BuffData>
{
    public LatexGloves(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string Description => LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyName);

    protected override void CountChanged()
    {
        
    }

    [Serializable]
    public class Settings : BuffSettings
    {
        
    }
}
