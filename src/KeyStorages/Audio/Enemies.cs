namespace KeyStorages.Audio
{
    /// <summary>The FMOD event paths that every enemy shares; each enemy's own key class derives from it.</summary>
    public class Enemies
    {
        /// <summary>
        /// Kamikaze repeats these path strings as literals; they must stay identical.
        /// </summary>
        public const string Walking = "Actors/Enemies/Walking";
        public const string Hitting = "Actors/Enemies/Hitting";
    }
}
