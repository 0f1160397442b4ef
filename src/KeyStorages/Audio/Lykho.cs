/*
 * Holds the event paths for the Lykho enemy, grouped by ability: spheres, rockets, a laser beam
 * and lava, each running from cast or launch through flight or activity to impact or damage. Every
 * ability path is in the Likho folder except LavaDamage, which sits at the root of the SFX folder.
 * Coming holds the same path as Ghost.Coming, so changing that event affects both enemies.
 */
namespace KeyStorages.Audio
{
    public class Lykho : Enemies
    {
        public const string Coming = "Actors/Enemies/Likho/Coming";
        public const string MoveStep = "Actors/Enemies/Likho/MoveStep";
        
        public const string Damage = "Actors/Enemies/Likho/Damage";
        public const string Death = "Actors/Enemies/Likho/Death";
        
        /// <summary>
        /// Sphere entries run in order: cast, spawn, flight, shake, then explosion.
        /// </summary>
        public const string CastSphere = "Actors/Enemies/Likho/CastSphere";
        public const string SpheresSpawn = "Actors/Enemies/Likho/SpheresSpawn";
        public const string SphereFly = "Actors/Enemies/Likho/SphereFly";
        public const string SphereShake = "Actors/Enemies/Likho/SphereShake";
        public const string SphereExplosion = "Actors/Enemies/Likho/SphereExplosion";
        
        /// <summary>
        /// Rocket entries follow one rocket from launch through its fall to landing.
        /// </summary>
        public const string RocketLaunch = "Actors/Enemies/Likho/RocketLaunch";
        public const string RocketFall = "Actors/Enemies/Likho/RocketFall";
        public const string RocketLand = "Actors/Enemies/Likho/RocketLand";
        
        public const string LaserBeamCast = "Actors/Enemies/Likho/LaserBeamCast";
        public const string LaserBeam = "Actors/Enemies/Likho/LaserBeam";
        public const string LaserBeamDamage = "Actors/Enemies/Likho/LaserBeamDamage";
        
        public const string LavaCast = "Actors/Enemies/Likho/LavaCast";
        public const string Lava = "Actors/Enemies/Likho/Lava";
        public const string LavaDamage = "SFX/LavaDamage";
    }
}
