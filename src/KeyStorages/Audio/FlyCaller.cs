/*
 * Event paths for the fly caller and the flies it summons, kept in the fly caller's folder. This
 * class does not derive from Enemies. Its Coming path is reused by RatCaller, so editing that
 * event changes both enemies' entrance sound.
 */
namespace KeyStorages.Audio
{
    public class FlyCaller
    {
        public const string Coming = "Actors/Enemies/FlyCaller/Coming";
        public const string Idle = "Actors/Enemies/FlyCaller/Idle";
        public const string WalkingVoiceLoop = "";
        public const string WalkingStep = "Actors/Enemies/FlyCaller/WalkingStep";
        public const string Prepare = "Actors/Enemies/FlyCaller/Prepare";
        public const string Attack = "Actors/Enemies/FlyCaller/Attack";
        public const string Damage = "Actors/Enemies/FlyCaller/Damage";
        public const string Retreat = "Actors/Enemies/FlyCaller/Retreat";
        public const string Death = "Actors/Enemies/FlyCaller/Death";
        /// <summary>
        /// The three Flyes entries cover the summoned flies in flight, when drawn in, and when
        /// attacking.
        /// </summary>
        public const string FlyesFly = "Actors/Enemies/FlyCaller/FlyesFly";
        public const string FlyesAttracted = "Actors/Enemies/FlyCaller/FlyesAttracted";
        public const string FlyesAttack = "Actors/Enemies/FlyCaller/FlyesAttack";
    }
}
