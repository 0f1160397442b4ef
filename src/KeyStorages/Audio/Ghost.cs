/*
 * Event paths for the ghost enemy. Coming reuses the Likho folder's path, the same one
 * Lykho.Coming holds, and the appearance entries take a path from the Leshy folder; the remaining
 * sounds use the ghost's own folder.
 */
namespace KeyStorages.Audio
{
    public class Ghost : Enemies
    {
        public const string Coming = "Actors/Enemies/Likho/Coming";
        public const string Appearance = "Actors/Enemies/Leshy/Disappear";
        public const string DisAppearance = "Actors/Enemies/Leshy/Disappear";
        public const string Fly = "Actors/Enemies/Ghost/Fly";
        public const string Prepare = "Actors/Enemies/Ghost/Prepare";
        public const string Attack = "Actors/Enemies/Ghost/Attack";
        public const string Damage = "Actors/Enemies/Ghost/Damage";
        public const string Death = "Actors/Enemies/Ghost/Death";
    }
}
