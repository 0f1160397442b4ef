/*
 * On Awake, picks a darkness level from the active scene's name and applies it as the alpha of a
 * black darkness colour on the first lightmap preset of the 2D lighting profile; SetDarkness can
 * be called later to change that value.
 */
using FunkyCode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeatherManager : MonoBehaviour
{
    [SerializeField] private RainController rainController;
    [SerializeField] private SnowController snowController;
    public float Lightness { get; private set; }

    private void Awake()
    {
        // Scenes not listed fall back to 0.025, the same value as the forest and swamp scenes.
        var darkness = SceneManager.GetActiveScene().name switch
        {
            "BeachLocation" => 0.05f,
            "ForestGeneration" => 0.025f,
            "SwampGeneration" => 0.025f,
            "WastelandGeneration" => 0.3f,
            "WastelandBossLocation" => 0.3f,
            "WastelandBase" => 0.3f,
            "WastelandEliteLocation" => 0.3f,
            "CastleGeneration" => 0.3f,
            "CastleEliteLocation" => 0.3f,
            _ => 0.025f,
        };

        SetDarkness(darkness);
    }

    public void SetDarkness(float darkness)
    {
        Lightness = darkness;

        LightingManager2D.Get().profile.lightmapPresets.list[0].darknessColor = new Color(0, 0, 0, darkness);
    }
}
