// Stand-in for Unity's API: Color's byte conversions (Color32) and ColorUtility's HTML strings, with the real formulas.
using System;
using System.Globalization;

namespace UnityEngine
{
    public partial struct Color
    {
    }

    [Serializable]
    public partial struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return $"{c.r:X2}{c.g:X2}{c.b:X2}"; }

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                var named = htmlString.ToLowerInvariant() switch
                {
                    "red" => Color.red, "cyan" => Color.cyan, "blue" => Color.blue, "darkblue" => new Color(0f, 0f, 160f / 255f),
                    "lightblue" => new Color(173f / 255f, 216f / 255f, 230f / 255f), "purple" => new Color(128f / 255f, 0f, 128f / 255f),
                    "yellow" => new Color(1f, 1f, 0f), "lime" => Color.green, "fuchsia" => Color.magenta, "magenta" => Color.magenta,
                    "white" => Color.white, "silver" => new Color(192f / 255f, 192f / 255f, 192f / 255f), "grey" => new Color(128f / 255f, 128f / 255f, 128f / 255f),
                    "gray" => new Color(128f / 255f, 128f / 255f, 128f / 255f), "black" => Color.black, "orange" => new Color(1f, 165f / 255f, 0f),
                    "brown" => new Color(165f / 255f, 42f / 255f, 42f / 255f), "maroon" => new Color(128f / 255f, 0f, 0f),
                    "green" => new Color(0f, 128f / 255f, 0f), "olive" => new Color(128f / 255f, 128f / 255f, 0f), "navy" => new Color(0f, 0f, 128f / 255f),
                    "teal" => new Color(0f, 128f / 255f, 128f / 255f), "aqua" => Color.cyan, _ => (Color?)null
                };
                if (named == null) return false;
                color = named.Value;
                return true;
            }
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = "";
                foreach (var ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
