/*
 * Maps each attack speed tier to a display colour from ColorStorage, and builds a localized label
 * wrapped in a rich-text color tag of that same colour. GetText calls GetColor, so changing a
 * tier's colour changes both the tint and the label tag.
 */
using System;
using UnityEngine;

public static class AttackSpeedExt
{
    private const string FastKey = "Equip/AttackSpeed/Fast";
    private const string CommonKey = "Equip/AttackSpeed/Common";
    private const string SlowKey = "Equip/AttackSpeed/Slow";


    /// <summary>
    /// Any value outside the three defined tiers falls back to white.
    /// </summary>
    public static Color GetColor(this DamagingEquipment.AttackSpeed attackSpeed)
    {
        return attackSpeed switch
        {
            DamagingEquipment.AttackSpeed.Fast => ColorStorage.AttackSpeed.Fast,
            DamagingEquipment.AttackSpeed.Common => ColorStorage.AttackSpeed.Common,
            DamagingEquipment.AttackSpeed.Slow => ColorStorage.AttackSpeed.Slow,
            _ => Color.white,
        };
    }

    public static string GetText(this DamagingEquipment.AttackSpeed attackSpeed)
    {
        // ToHtmlStringRGB drops alpha and gives six hex digits, e.g. "FF0000" for pure red, so the
        // tag becomes <color=#FF0000>.
        var hexColor = ColorUtility.ToHtmlStringRGB(attackSpeed.GetColor());
        return attackSpeed switch
        {
            DamagingEquipment.AttackSpeed.Fast => $"<color=#{hexColor}>"+ Architecture.LocalizationManager.GetText(FastKey) + "</color>",
            DamagingEquipment.AttackSpeed.Common => $"<color=#{hexColor}>" + Architecture.LocalizationManager.GetText(CommonKey) + "</color>",
            DamagingEquipment.AttackSpeed.Slow => $"<color=#{hexColor}>" + Architecture.LocalizationManager.GetText(SlowKey) + "</color>",
            _ => String.Empty,
        };
    }
}
