namespace Host
{
    /// <summary>The run's locations: the generated rooms, the elite and the boss locations (host/Scenes.cs makes the hub and the bases).</summary>
    public static partial class Scenes
    {
        private static void RegisterLocations()
        {
        }
    }
}
