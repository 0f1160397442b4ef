/*
 * Event paths for the skeleton enemy, the standard set plus an Idle entry, all in its own folder.
 */
namespace KeyStorages.Audio
{
    public class Skeleton : Enemies
    {
        public const string Coming = "Actors/Enemies/Skeleton/Coming";
        public const string Idle = "Actors/Enemies/Skeleton/Idle";
        public const string Prepare = "Actors/Enemies/Skeleton/Prepare";
        public const string Attack = "Actors/Enemies/Skeleton/Attack";
        public const string Damage = "Actors/Enemies/Skeleton/Damage";
        public const string Death = "Actors/Enemies/Skeleton/Death";
    }
}
