using System;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    // A player class's colour palettes: each one swaps colours of the class's sprite through ChangeColorMaterial.
    [Serializable]
    public class ColorData
    {
        public Material ChangeColorMaterial;
        public List<ColorPallete> ColorPalletes = new List<ColorPallete>();

        [Serializable]
        public class ColorPallete
        {
            /// <summary>
            /// One palette is a list of colour replacements, applied together.
            /// </summary>
            public List<ReplaceColorSettings> ColorSettingses = new List<ReplaceColorSettings>();
        }
    }
}
