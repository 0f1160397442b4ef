/*
 * Event paths for the swamp boss, which does not derive from Enemies. Its head and tail have
 * separate Show and Hide entries and separate damage entries, so callers pick the one for the body
 * part involved.
 */
namespace KeyStorages.Audio
{
    public class SwampBoss
    {
        public const string Show = "Actors/Enemies/SwampBoss/Show";
        public const string Hide = "Actors/Enemies/SwampBoss/Hide";
        public const string TailHit = "Actors/Enemies/SwampBoss/TailHit";
        public const string TailShow = "Actors/Enemies/SwampBoss/TailShow";
        public const string TailHide = "Actors/Enemies/SwampBoss/TailHide";
        public const string Spit = "Actors/Enemies/SwampBoss/Spit";
        public const string Death = "Actors/Enemies/SwampBoss/Death";
        public const string DamageHead = "Actors/Enemies/SwampBoss/DamageHead";
        public const string DamageTail =  "Actors/Enemies/SwampBoss/DamageTail";
        public const string Roar = "Actors/Enemies/SwampBoss/Roar";
    }
}
