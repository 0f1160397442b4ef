/*
 * Event paths for the Pecheneg archer's own sounds; the sound of its arrow hitting is kept
 * separately, as Projectiles.General.PechenegArrow.
 */
namespace KeyStorages.Audio
{
    public class PechenegArcher : Enemies
    {
        public const string Attack = "Actors/Enemies/PechenegArcher/Attack";
        public const string Coming = "Actors/Enemies/PechenegArcher/Coming";
        public const string Damage = "Actors/Enemies/PechenegArcher/Damage";
        public const string Death = "Actors/Enemies/PechenegArcher/Death";
        public const string Prepare = "Actors/Enemies/PechenegArcher/Prepare";
    }
}
