namespace Custom
{
    /// <summary>The player outline effect's binding: one per scene (PlayerEffectsInstaller); the camera and raw image that
    /// draw the outline are bound beside it under the "ShieldEffect" id, and nothing asks it for more.</summary>
    public class Outliner
    {
    }
}
