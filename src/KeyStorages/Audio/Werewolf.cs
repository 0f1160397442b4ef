/*
 * Event paths for the werewolf enemy, the standard five entries plus Cry, all in its own folder.
 */
namespace KeyStorages.Audio
{
    public class Werewolf : Enemies
    {
        public const string Attack = "Actors/Enemies/Werewolf/Attack";
        public const string Coming = "Actors/Enemies/Werewolf/Coming";
        public const string Damage = "Actors/Enemies/Werewolf/Damage";
        public const string Death = "Actors/Enemies/Werewolf/Death";
        public const string Prepare = "Actors/Enemies/Werewolf/Prepare";
        public const string Cry = "Actors/Enemies/Werewolf/Cry";
    }
}
