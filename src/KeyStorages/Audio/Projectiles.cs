/*
 * Groups projectile sound paths in nested classes, one per projectile type, reached as, for
 * example, Projectiles.Mine.Place. PowerShoot and Mine point into the Miner player class folder
 * and AutoArrow into the Recruit folder, so these are player projectiles, while General and
 * SlugBubble cover other shooters.
 */
namespace KeyStorages.Audio
{
    public class Projectiles
    {
        public class General
        {
            /// <summary>
            /// The arrow impact path sits at the SFX root, not in the PechenegArcher folder.
            /// </summary>
            public const string PechenegArrow = "SFX/PechenegArrowHit";
        }
        
        public class SlugBubble
        {
            public const string Shot = "Projectiles/SlugBubble/Shot";
            public const string Hit = "Projectiles/SlugBubble/Hit";
        }

        /// <summary>
        /// Charge, Shot and Fly follow one charged shot from wind-up through release to flight.
        /// </summary>
        public class PowerShoot
        {
            public const string Charge = "Actors/Players/Classes/Miner/ShootCharge";
            public const string Shot = "Actors/Players/Classes/Miner/Shoot";
            public const string Fly = "Actors/Players/Classes/Miner/Fly";
        }
        
        public class Mine
        {
            public const string Place = "Actors/Players/Classes/Miner/BombPlace";
            public const string Explosion = "Actors/Players/Classes/Miner/BombExplosion";
        }
        
        /// <summary>
        /// AutoArrow has its own ShootCharge and Shoot events, separate from PowerShoot's, plus an
        /// entry for the arrow hitting the ground.
        /// </summary>
        public class AutoArrow
        {
            public const string ShootCharge = "Actors/Players/Classes/Recruit/ShootCharge";
            public const string Shoot = "Actors/Players/Classes/Recruit/Shoot";
            public const string HitGround = "Actors/Players/Classes/Recruit/HitGround";
        }
    }
}
