/*
 * Bakes a Gradient into a 128 by 1 texture and assigns it to a named texture property of a
 * material, in edit mode as well as play mode. Every frame, Update compares the gradient with a
 * cached copy and rebuilds the texture only when the mode, key counts, colors, alphas or key times
 * differ, then sets the current texture on the material. When the object has a Renderer, Start
 * swaps in that renderer's shared material for the serialized one.
 */
using UnityEngine;

namespace Helpers
{
    [ExecuteInEditMode]
    public class ShaderGradientParameter : MonoBehaviour
    {
        /// <summary>
        /// Horizontal resolution of the baked gradient, one sample per texel.
        /// </summary>
        private const int TextureWidth = 128;
        private const int TextureHeight = 1;

        [SerializeField]
        private Gradient gradient = new Gradient();
        
        [SerializeField]
        private Material material;
        
        [SerializeField]
        private string parameterName = "_GradientColor";

        [SerializeField]
        private TextureWrapMode wrapMode = TextureWrapMode.Clamp;
        
        [SerializeField]
        private FilterMode filterMode = FilterMode.Point;

        [Header("File")]
        [SerializeField]
        private string fileName;
        
        private Texture2D gradientTexture;

        /// <summary>
        /// Copy of the gradient as it was last baked, compared each frame to detect edits.
        /// </summary>
        private Gradient cachedGradient = new Gradient();
        
        private void Start()
        {
            Renderer renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                // sharedMaterial is the material asset itself, so the texture reaches every
                // renderer that uses it, not a per-renderer instance.
                material = renderer.sharedMaterial;
            }
        }

        /// <summary>
        /// ExecuteInEditMode makes this run in the editor too, so inspector edits show without
        /// entering play mode.
        /// </summary>
        private void Update()
        {
            GenerateTexture();
            UpdateMaterial();
        }
        
        private void GenerateTexture()
        {
            //Skip generation if the gradient are the same.
            if (GradientsMatch(gradient, cachedGradient))
            {
                return;
            }
            
            // A new texture is created each time the gradient changes, with the serialized wrap
            // and filter modes; Point filtering keeps hard edges between texels.
            gradientTexture = new Texture2D(TextureWidth, TextureHeight, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None)
            {
                wrapMode = wrapMode,
                filterMode = filterMode
            };

            for (int y = 0; y < TextureHeight; y++)
            {
                for (int x = 0; x < TextureWidth; x++)
                {
                    // Samples at the left edge of each texel: x = 64 gives 0.5, and the last
                    // texel, x = 127, samples 127/128 ≈ 0.992, so the gradient value at 1 is never
                    // read.
                    float normalizedX = x / (float)TextureWidth;
                    Color pixel = gradient.Evaluate(normalizedX);
                    gradientTexture.SetPixel(x, y, pixel);
                }
            }

            // Uploads the SetPixel writes to the GPU; without it the material would see stale
            // pixels.
            gradientTexture.Apply();

            //Store the gradient to avoid regenerating the texture
            cachedGradient = new Gradient { mode = gradient.mode };
            // Copies the keys into a new Gradient instead of keeping a reference to the same
            // object, so later inspector edits still differ from the cache.
            cachedGradient.SetKeys(gradient.colorKeys, gradient.alphaKeys);
        }
        
        private void UpdateMaterial()
        {
            //Check for instance
            if (material == null)
            {
                return;
            }
            
            // Set every frame, even when the texture has not changed.
            material.SetTexture(parameterName, gradientTexture);
        }
        
        /// <summary>
        /// Returns true only when the mode, the key counts and each key, compared pairwise in
        /// order, all match.
        /// </summary>
        private static bool GradientsMatch(Gradient gradient1, Gradient gradient2)
        {
            if (gradient1.mode != gradient2.mode)
            {
                return false;
            }
            
            if (gradient1.colorKeys.Length != gradient2.colorKeys.Length)
            {
                return false;
            }
            
            if (gradient1.alphaKeys.Length != gradient2.alphaKeys.Length)
            {
                return false;
            }
            
            for (int i = 0; i < gradient1.colorKeys.Length; ++i)
            {
                GradientColorKey key1 = gradient1.colorKeys[i];
                GradientColorKey key2 = gradient2.colorKeys[i];
                
                // A tolerance of float.Epsilon, the smallest positive float, makes the time
                // comparison effectively exact.
                if (key1.color != key2.color || System.Math.Abs(key1.time - key2.time) > float.Epsilon)
                {
                    return false;
                }
            }

            for (int i = 0; i < gradient1.alphaKeys.Length; ++i)
            {
                GradientAlphaKey key1 = gradient1.alphaKeys[i];
                GradientAlphaKey key2 = gradient2.alphaKeys[i];
                
                if (System.Math.Abs(key1.alpha - key2.alpha) > float.Epsilon || System.Math.Abs(key1.time - key2.time) > float.Epsilon)
                {
                    return false;
                }
            }
            
            return true;
        } 
    }
}
