/*
 * Event paths for the kamikaze enemy; Coming reuses the rabbit's path, and Explosion maps to the
 * Attack event.
 */
namespace KeyStorages.Audio
{
    public class Kamikaze : Enemies
    {
        public const string Coming = "Actors/Enemies/Rabbit/Coming";
        public const string Damage = "Actors/Enemies/Kamikaze/Damage";
        public const string Explosion = "Actors/Enemies/Kamikaze/Attack";
        public const string Prepare = "Actors/Enemies/Kamikaze/Prepare";
    }
}
