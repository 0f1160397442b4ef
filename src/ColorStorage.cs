/*
 * Holds the game's palette as hex strings and turns them into Unity Color values when they are
 * read, grouped into nested classes. Most members are expression-bodied properties, so they parse
 * the hex again on every access. Eletricity is the exception: it is a static field built once when
 * Effects is first used. The Knight sliders choose between two colors by checking whether the
 * active scene is named "Laboratory" on each read. SpeechHex returns the raw hex text rather than
 * Color values, for callers that need the string form.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ColorStorage
{
    /// <summary>
    /// Returns whatever color TryParseHtmlString writes out and discards its success flag. For
    /// "#AB2C2C" that is red 171/255, green 44/255, blue 44/255, with alpha 1 because the string
    /// has no alpha digits.
    /// </summary>
    private static Color GetColorFromHex(string hex)
    {

        ColorUtility.TryParseHtmlString(hex, out Color black);
        return black;
    }

    public class Effects
    {
        /// <summary>
        /// Bundles three colors per effect: Ui, Modifialable and Sphere. Some effects use one color
        /// for all three (Fire), while others use a stronger Modifialable shade (SlowDown uses
        /// #0092ff between two #83D6FF).
        /// </summary>
        public struct EffectColors
        {
            public Color Ui;
            public Color Modifialable;
            public Color Sphere;

            public EffectColors(Color ui, Color modifialable, Color sphere)
            {
                Ui = ui;
                Modifialable = modifialable;
                Sphere = sphere;
            }
        }

        public static Color White => GetColorFromHex("#C3C3C3");

        public static EffectColors Bleeding => new EffectColors(GetColorFromHex("#AB2C2C"),
                                                                            GetColorFromHex("#AB2C2C"),
                                                                            GetColorFromHex("#E04141"));
        public static EffectColors SlowDown => new EffectColors(GetColorFromHex("#83D6FF"),
                                                                        GetColorFromHex("#0092ff"),
                                                                        GetColorFromHex("#83D6FF"));

        public static EffectColors KnockBack => new EffectColors(GetColorFromHex("#3ECB46"),
                                                                         GetColorFromHex("#4dff00"),
                                                                         GetColorFromHex("#3ECB46"));

        /// <summary>
        /// Unlike its neighbours this is a field with "=", not a "=&gt;" property, so it is created
        /// once and can be reassigned. Its Ui and Sphere colors are built directly, giving red 1,
        /// green about 0.82, blue 0.
        /// </summary>
        public static EffectColors Eletricity = new EffectColors(new Color(255f / 255f, 210f / 255f, 0f / 255f),
                                                                         GetColorFromHex("#ffc000"),
                                                                         new Color(255f / 255f, 210f / 255f, 0f / 255f));
        public static EffectColors Curse => new EffectColors(GetColorFromHex("#B87ABF"),
                                                             GetColorFromHex("#d100ff"),
                                                             GetColorFromHex("#B87ABF"));
        public static EffectColors Fire => new EffectColors(GetColorFromHex("#CF6118"),
                                                            GetColorFromHex("#CF6118"),
                                                            GetColorFromHex("#CF6118"));

    }

    public class UI
    {
        public static Color Vinous => GetColorFromHex("#66372F");
        public static Color White => GetColorFromHex("#E8E4D9");
        public static Color Blue => GetColorFromHex("#2475BA");
        public static Color Purple => GetColorFromHex("#9F289C");

        public static Color FurySlider => GetColorFromHex("#E49C2F");
        public static Color PreFurySlider => GetColorFromHex("#E4652F");

        public static Color VignetteFury => GetColorFromHex("#FF4300");
        public static Color GreenTrainingSlider =>GetColorFromHex("#40C138");
    }
    
    public class SpeechHex
    {
        public static string Blue => "#36C4E0";
        public static string Green => "#3FBC47";
        public static string Orange => "#E49C2F";
        public static string Yellow => "#D4CD3B";
    }

    public class Knight
    {
        /// <summary>
        /// The scene is checked on every read, so the result follows the scene that is active at
        /// that moment. In "Laboratory" both sliders share #9BADB7; in other scenes they use
        /// different colors.
        /// </summary>
        public static Color AttackChargeSlider => SceneManager.GetActiveScene().name == "Laboratory" ?
            GetColorFromHex("#9BADB7") : GetColorFromHex("#575757");
        public static Color StaminaSlider => SceneManager.GetActiveScene().name == "Laboratory" ?
            GetColorFromHex("#9BADB7") : GetColorFromHex("#FFD249");
        public static Color PerfectAttackChargeFill =>GetColorFromHex("#C86E2D");
    }

    public class AttackSpeed
    {
        public static Color Slow =>GetColorFromHex("#F44336");
        public static Color Common =>GetColorFromHex("#8FCE00");
        public static Color Fast =>GetColorFromHex("#2986CC");
    }

    public class Rarity
    {
        public static Color Common => GetColorFromHex("#48FF00");
        public static Color Rare => GetColorFromHex("#001DFF");
        public static Color Epic => GetColorFromHex("#8600FF");
        public static Color Active => GetColorFromHex("#FF8F00");
    }
}
