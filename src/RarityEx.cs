/*
 * Maps each Rarity to colors and a number by switching over cases and borrowing palette entries
 * from ColorStorage. Values that no switch handles fall back to black, or to 1 for GetValue.
 */
using UnityEngine;
public static class RarityEx
{
    /// <summary>
    /// Borrows each effect's Ui color, so Uncommon shows the KnockBack green and Action shows the
    /// Fire orange. Only Common uses the plain grey White.
    /// </summary>
    public static Color GetColor(this Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return ColorStorage.Effects.White;
            case Rarity.Uncommon:
                return ColorStorage.Effects.KnockBack.Ui;
            case Rarity.Rare:
                return ColorStorage.Effects.SlowDown.Ui;
            case Rarity.Epic:
                return ColorStorage.Effects.Curse.Ui;
            case Rarity.Action:
                return ColorStorage.Effects.Fire.Ui;
        }

        return Color.black;
    }
    /// <summary>
    /// Only Common, Rare and Epic are handled here, so Uncommon and Action get black.
    /// </summary>
    public static Color GetTextColor(this Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return ColorStorage.UI.White;
            case Rarity.Rare:
                return ColorStorage.UI.Blue;
            case Rarity.Epic:
                return ColorStorage.UI.Purple;
        }

        return Color.black;
    }
    /// <summary>
    /// Same cases as GetTextColor, but Common gets the dark Vinous color instead of the light
    /// White.
    /// </summary>
    public static Color GetImageColor(this Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return ColorStorage.UI.Vinous;
            case Rarity.Rare:
                return ColorStorage.UI.Blue;
            case Rarity.Epic:
                return ColorStorage.UI.Purple;
        }

        return Color.black;
    }

    /// <summary>
    /// Returns 1 for Common, 1.5 for Rare and 2 for Epic. Every other value, including Uncommon and
    /// Action, also returns 1.
    /// </summary>
    public static float GetValue(this Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return 1f;
            case Rarity.Rare:
                return 1.5f;
            case Rarity.Epic:
                return 2f;
        }

        return 1f;
    }
}
