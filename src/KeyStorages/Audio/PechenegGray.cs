/*
 * Event paths for the gray Pecheneg enemy, the standard attack, coming, damage, death and prepare
 * set in its own folder.
 */
namespace KeyStorages.Audio
{
    public class PechenegGray : Enemies
    {
        public const string Attack = "Actors/Enemies/PechenegGray/Attack";
        public const string Coming = "Actors/Enemies/PechenegGray/Coming";
        public const string Damage = "Actors/Enemies/PechenegGray/Damage";
        public const string Death = "Actors/Enemies/PechenegGray/Death";
        public const string Prepare = "Actors/Enemies/PechenegGray/Prepare";
    }
}
