/*
 * Event paths for the Pecheneg rogue, which has two melee attacks, a dash, and a dagger throw. The
 * throw runs through PrepareThrow, ThrowDagger and DaggerHit, while Prepare goes with the melee
 * attacks.
 */
namespace KeyStorages.Audio
{
    public class PechenegRogue : Enemies
    {
        public const string Coming = "Actors/Enemies/PechenegRogue/Coming";
        public const string Prepare = "Actors/Enemies/PechenegRogue/Prepare";
        public const string PrepareThrow = "Actors/Enemies/PechenegRogue/PrepareThrow";
        public const string Attack = "Actors/Enemies/PechenegRogue/Attack";
        public const string Attack2 = "Actors/Enemies/PechenegRogue/Attack2";
        public const string ThrowDagger = "Actors/Enemies/PechenegRogue/ThrowDagger";
        public const string DaggerHit = "Actors/Enemies/PechenegRogue/DaggerHit";
        public const string Dash = "Actors/Enemies/PechenegRogue/Dash";
        public const string Damage = "Actors/Enemies/PechenegRogue/Damage";
        public const string Death = "Actors/Enemies/PechenegRogue/Death";
    }
}
