// Stand-in for Insane Scatterbrain's Map Graph: TextureData, the texture a graph outputs, as pixels that become a Texture2D.
using UnityEngine;

namespace InsaneScatterbrain.MapGraph
{
    public class TextureData
    {
        private readonly int width, height;
        private readonly Color32[] colors;

        internal TextureData(int width, int height, Color32[] colors) { this.width = width; this.height = height; this.colors = colors; }

        public Texture2D ToTexture2D()
        {
            var texture = new Texture2D(width, height);
            for (int i = 0; i < colors.Length; i++) texture.SetPixel(i % width, i / width, colors[i]);
            texture.Apply();
            return texture;
        }
    }
}
