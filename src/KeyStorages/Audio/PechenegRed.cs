/*
 * Event paths for the red Pecheneg enemy, using the same five names as the other basic Pecheneg
 * variants.
 */
namespace KeyStorages.Audio
{
    public class PechenegRed : Enemies
    {
        public const string Attack = "Actors/Enemies/PechenegRed/Attack";
        public const string Coming = "Actors/Enemies/PechenegRed/Coming";
        public const string Damage = "Actors/Enemies/PechenegRed/Damage";
        public const string Death = "Actors/Enemies/PechenegRed/Death";
        public const string Prepare = "Actors/Enemies/PechenegRed/Prepare";
    }
}
