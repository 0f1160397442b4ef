/*
 * Extensions on MapEventStorage that pick a panel name for each event and build a localized
 * description that starts with the "NextMapEvent" translation.
 */
using System;
using UnityEngine;
using Lean.Localization;

public static class MapEventStorageEx
{
    /// <summary>
    /// All three bosses share one panel name, and any value not listed returns an empty string.
    /// </summary>
    public static string GetRewardPanelName(this MapEventStorage value)
    {
        switch (value)
        {
            case MapEventStorage.ArtifactShop:
                return "Artifacts Panel";
            case MapEventStorage.ExtraHealth:
                return "Extra Health Panel";
            case MapEventStorage.ExtraSouls:
                return "Extra Souls Panel";
            case MapEventStorage.MagicShop:
                return "Magic Shop Panel";
            case MapEventStorage.Modifier:
                return "Modifiers Panel";
            case MapEventStorage.SellModifier:
                return "Sell Modifiers Panel";
            case MapEventStorage.UpgradeModifier:
                return "Upgrade Modifiers Panel";
            case MapEventStorage.BearBoss:
            case MapEventStorage.LichBoss:
            case MapEventStorage.OctopusBoss:
                return "Boss Defeated Panel";
            default:
                return "";
        }
    }
    
    public static string GetDescription(this MapEventStorage value)
    {
        // Any enum name containing "Boss" uses the "Key" translation, so LichBoss yields
        // "<NextMapEvent text> <Key text>". Other values use their own enum name as the key, for
        // example "MagicShop".
        var value1 = value.ToString().Contains("Boss") ? "Key" : value.ToString();
        return $"{LeanLocalization.GetTranslationText("NextMapEvent")} {LeanLocalization.GetTranslationText(value1)}";
    }
}
