/*
 * Holds the event paths for the final boss, grouped by attack: a damage field, a following skull,
 * a shotgun burst and a wave, each with entries for its stages such as cast, spawn, flight and
 * hit. Unlike most enemy classes here, this class does not derive from Enemies, so it holds only
 * the constants declared in it. Most paths sit in the boss's own folder, but a few point at shared
 * enemy events.
 */
namespace KeyStorages.Audio
{
    public class FinalBoss
    {
        /// <summary>
        /// Coming holds the TeleportOut path, so the boss's arrival plays the event stored under
        /// that name, while TeleportIn stays a separate entry.
        /// </summary>
        public const string Coming = "Actors/Enemies/FinalBoss/TeleportOut";
        public const string TeleportIn = "Actors/Enemies/FinalBoss/TeleportIn";
        public const string PierceAttack = "Actors/Enemies/FinalBoss/PierceAttack";
        public const string Prepare = "Actors/Enemies/FinalBoss/Prepare";
        public const string Attack = "Actors/Enemies/FinalBoss/Attack";
        /// <summary>
        /// Prepare2 and Attack2 form a second wind-up and strike pair alongside Prepare and Attack.
        /// </summary>
        public const string Prepare2 = "Actors/Enemies/FinalBoss/Prepare2";
        public const string Attack2 = "Actors/Enemies/FinalBoss/Attack2";
        /// <summary>
        /// Walking uses the shared enemy walking path that Rat.Walking also uses, so changing that
        /// event changes both sounds.
        /// </summary>
        public const string Walking = "Actors/Enemies/Walking";
        
        public const string DamageFieldSpawned = "Actors/Enemies/FinalBoss/DamageFieldSpawned";
        public const string DamageFieldActive = "Actors/Enemies/FinalBoss/DamageFieldActive";
        public const string DamageFieldDisabled = "Actors/Enemies/FinalBoss/DamageFieldDisabled";
        
        public const string FollowingSkullSpawned = "Actors/Enemies/FinalBoss/FollowingSkullSpawned";
        public const string FollowingSkullLaunched = "Actors/Enemies/FinalBoss/FollowingSkullLaunched";
        public const string FollowingSkullActive = "Actors/Enemies/FinalBoss/FollowingSkullActive";
        public const string FollowingSkullHit = "Actors/Enemies/FinalBoss/FollowingSkullHit";
        
        /// <summary>
        /// Hit also points outside the boss folder, at a shared enemy hitting event.
        /// </summary>
        public const string Hit = "Actors/Enemies/Hitting";
        public const string  VoiceHit = "Actors/Enemies/FinalBoss/VoiceHit";
        public const string  StandToKnee = "Actors/Enemies/FinalBoss/StandToKnee";

        public const string ShotgunShoot = "Actors/Enemies/FinalBoss/ShotgunShoot";
        public const string ShotgunBulletSpawned = "Actors/Enemies/FinalBoss/ShotgunBulletSpawned";
        public const string ShotgunBulletHitted = "Actors/Enemies/FinalBoss/ShotgunBulletHitted";

        public const string Cast = "Actors/Enemies/FinalBoss/Cast";
        public const string Damage = "Actors/Enemies/FinalBoss/Damage";
        
        public const string WaveCast = "Actors/Enemies/FinalBoss/WaveCast";
        public const string WaveSpawned = "Actors/Enemies/FinalBoss/WaveSpawned";
        public const string WaveFly = "Actors/Enemies/FinalBoss/WaveFly";
        public const string Death = "Actors/Enemies/FinalBoss/Death";
    }
}
