/*
 * Event paths for the slug mother, mirroring Slug's six names exactly, but with paths under the
 * SlugMother folder, so each enemy can sound different.
 */
namespace KeyStorages.Audio
{
    public class SlugMother : Enemies
    {
        public const string Attack = "Actors/Enemies/SlugMother/Attack";
        public const string Coming = "Actors/Enemies/SlugMother/Coming";
        public const string Damage = "Actors/Enemies/SlugMother/Damage";
        public const string Death = "Actors/Enemies/SlugMother/Death";
        public const string Prepare = "Actors/Enemies/SlugMother/Prepare";
        public const string Sliming = "Actors/Enemies/SlugMother/Sliming";
    }
}
