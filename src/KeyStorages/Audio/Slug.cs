/*
 * Event paths for the slug enemy; Sliming is its extra entry, and SlugMother repeats the same
 * names under its own folder.
 */
namespace KeyStorages.Audio
{
    public class Slug : Enemies
    {
        public const string Attack = "Actors/Enemies/Slug/Attack";
        public const string Coming = "Actors/Enemies/Slug/Coming";
        public const string Damage = "Actors/Enemies/Slug/Damage";
        public const string Death = "Actors/Enemies/Slug/Death";
        public const string Prepare = "Actors/Enemies/Slug/Prepare";
        public const string Sliming = "Actors/Enemies/Slug/Sliming";
    }
}
