/*
 * Event paths for the drowner enemy's sounds, all in its own folder, exposed as constants on a
 * subclass of Enemies.
 */
namespace KeyStorages.Audio
{
    public class Drowner : Enemies
    {
        public const string Attack = "Actors/Enemies/Drowner/Attack";
        public const string Coming = "Actors/Enemies/Drowner/Coming";
        public const string Damage = "Actors/Enemies/Drowner/Damage";
        public const string Death = "Actors/Enemies/Drowner/Death";
        public const string Prepare = "Actors/Enemies/Drowner/Prepare";
    }
}
