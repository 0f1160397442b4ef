/*
 * Event paths for the boar enemy's sounds, all in the boar's own folder, exposed as constants on a
 * subclass of Enemies.
 */
namespace KeyStorages.Audio
{
    public class Boar : Enemies
    {
        public const string Attack = "Actors/Enemies/Boar/Attack";
        public const string Coming = "Actors/Enemies/Boar/Coming";
        public const string Damage = "Actors/Enemies/Boar/Damage";
        public const string Death = "Actors/Enemies/Boar/Death";
        public const string Prepare = "Actors/Enemies/Boar/Prepare";
    }
}
