/*
 * Event paths for the rat caller; Coming reuses the fly caller's path, and CastLoop maps to its
 * Attack event.
 */
namespace KeyStorages.Audio
{
    public class RatCaller : Enemies
    {
        public const string Coming = "Actors/Enemies/FlyCaller/Coming";
        public const string CastLoop = "Actors/Enemies/RatCaller/Attack";
        public const string Damage = "Actors/Enemies/RatCaller/Damage";
        public const string Death = "Actors/Enemies/RatCaller/Death";
    }
}
