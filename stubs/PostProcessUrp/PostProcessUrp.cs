// Stand-in for the URP post-processing renderer feature (PostProcessUrp) that the game's PostProcessManager drives, plain:
// its settings hold the values they are given and Create (which rebuilds the render pass) draws nothing.
using UnityEngine;

public class PostProcessUrp : ScriptableObject
{
    public Settings settings = new Settings();

    public void Create() { }

    [System.Serializable]
    public class Settings
    {
        public bool Bloom;
        public Color BloomColor = Color.white;
        public float BloomAmount, BloomDiffuse, BloomThreshold, BloomSoftness;

        public bool Vignette;
        public float VignetteAmount, VignetteSoftness, VignetteSoftness2, VignetteSoftness3;
        public Color VignetteColor = Color.black;

        public bool ChromaticAberration;
        public float Offset, GlitchAmount;

        public bool Distortion;
        public float LensDistortion, FishEyeDistortion;

        public bool LUT, ImageFiltering, Blur;
        public float Saturation, Contrast, Exposure;
    }
}
