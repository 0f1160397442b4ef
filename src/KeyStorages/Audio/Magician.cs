/*
 * Event paths for the magician enemy and its magic circle. WalkingLoop and EscapeLoop both hold
 * the IdleLoop path, so a single looping event covers idling, walking and escaping until one of
 * them is given its own path.
 */
namespace KeyStorages.Audio
{
    public class Magician : Enemies
    {
        public const string Coming = "Actors/Enemies/Magician/Coming";
        public const string IdleLoop = "Actors/Enemies/Magician/IdleLoop";
        public const string Prepare = "Actors/Enemies/Magician/Prepare";
        
        public const string WalkingLoop = "Actors/Enemies/Magician/IdleLoop";
        public const string EscapeLoop = "Actors/Enemies/Magician/IdleLoop";
        public const string AttackHold = "";
        
        public const string Attack = "Actors/Enemies/Magician/Attack";
        public const string Damage = "Actors/Enemies/Magician/Damage";
        public const string Death = "Actors/Enemies/Magician/Death";
        
        /// <summary>
        /// The circle entries cover the magic circle appearing and then exploding.
        /// </summary>
        public const string MagicianCircleAppear = "Actors/Enemies/Magician/MagicianCircleAppear";
        public const string MagicianCircleExplode = "Actors/Enemies/Magician/MagicianCircleExplode";
    }
}
