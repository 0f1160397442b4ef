/*
 * Event paths for the prisoner enemy; Coming reuses the rabbit's path, and the rotate entries map
 * to the prisoner's Prepare and Attack events.
 */
namespace KeyStorages.Audio
{
    public class Prisoner : Enemies
    {
        public const string Coming = "Actors/Enemies/Rabbit/Coming";
        public const string PrepareRotate = "Actors/Enemies/Prisoner/Prepare";
        public const string RotateLoop = "Actors/Enemies/Prisoner/Attack";
        public const string Damage = "Actors/Enemies/Prisoner/Damage";
        public const string Death = "Actors/Enemies/Prisoner/Death";
    }
}
