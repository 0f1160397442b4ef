/*
 * Event paths for the leshy enemy in its own folder. The Disappear path is also used by Ghost for
 * its appearance entries.
 */
namespace KeyStorages.Audio
{
    public class Leshy : Enemies
    {
        public const string Attack = "Actors/Enemies/Leshy/Attack";
        public const string Coming = "Actors/Enemies/Leshy/Coming";
        public const string Damage = "Actors/Enemies/Leshy/Damage";
        public const string Death = "Actors/Enemies/Leshy/Death";
        public const string Prepare = "Actors/Enemies/Leshy/Prepare";
        public const string Disappear = "Actors/Enemies/Leshy/Disappear";
    }
}
