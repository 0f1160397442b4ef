using System;
using UnityEngine;

namespace Models
{
    /// <summary>One colour swap of a palette (<see cref="ColorData.ColorPallete"/>): the sprite's original colour and the one
    /// that replaces it, as PlayerColorManager hands them to the palette material.</summary>
    [Serializable]
    public class ReplaceColorSettings
    {
        public SerializableColor originalColor = new SerializableColor();
        public SerializableColor newColor = new SerializableColor();

        [Serializable]
        public class SerializableColor
        {
            /// <summary>
            /// Only a is initialised to 1. r, g and b start at 0, so a fresh colour is opaque
            /// black.
            /// </summary>
            public float r, g, b, a = 1f;

            public Color ToColor() => new Color(r, g, b, a);
        }
    }
}
