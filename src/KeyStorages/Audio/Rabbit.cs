/*
 * Event paths for the rabbit enemy. Kamikaze and Prisoner reuse its Coming path, so changing that
 * event changes all three enemies' entrance sound.
 */
namespace KeyStorages.Audio
{
    public class Rabbit : Enemies
    {
        public const string Attack = "Actors/Enemies/Rabbit/Attack";
        public const string Coming = "Actors/Enemies/Rabbit/Coming";
        public const string Damage = "Actors/Enemies/Rabbit/Damage";
        public const string Death = "Actors/Enemies/Rabbit/Death";
        public const string Prepare = "Actors/Enemies/Rabbit/Prepare";
    }
}
