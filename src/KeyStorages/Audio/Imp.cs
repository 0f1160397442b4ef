/*
 * Event paths for the imp enemy, all in its own folder; Hiding is the only entry beyond the usual
 * coming, prepare, attack, damage and death set.
 */
namespace KeyStorages.Audio
{
    public class Imp : Enemies
    {
        public const string Coming = "Actors/Enemies/Imp/Coming";
        public const string Hiding = "Actors/Enemies/Imp/Hiding";
        public const string Prepare = "Actors/Enemies/Imp/Prepare";
        public const string Attack = "Actors/Enemies/Imp/Attack";
        public const string Damage = "Actors/Enemies/Imp/Damage";
        public const string Death = "Actors/Enemies/Imp/Death";
    }
}
