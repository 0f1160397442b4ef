/*
 * Event paths for the rat enemy; it has no Coming entry, and Walking is the shared enemy walking
 * event that FinalBoss also uses.
 */
namespace KeyStorages.Audio
{
    public class Rat : Enemies
    {
        public const string Attack = "Actors/Enemies/Rat/Attack";
        public const string Damage = "Actors/Enemies/Rat/Damage";
        public const string Death = "Actors/Enemies/Rat/Death";
        public const string Prepare = "Actors/Enemies/Rat/Prepare";
        public const string Walking = "Actors/Enemies/Walking";
    }
}
