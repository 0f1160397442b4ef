/*
 * Holds general sound effect paths that are not tied to a single actor: teleporting, damage types,
 * barriers, falling objects, item pickups, rune effects, traps and ambience. Effects that last
 * over time usually come as an In or start entry, a Loop entry and an Out or end entry, and
 * callers are expected to play them in that order. Not every path here is in the SFX folder: some
 * point into Actors/Players, UI or Test.
 */
namespace KeyStorages.Audio
{
    public class SFX
    {
        /// <summary>
        /// The teleport trio follows the In, Loop, Out pattern, but its loop path uses an
        /// underscore, Teleport_loop, unlike the other loop names.
        /// </summary>
        public const string TeleportIn = "SFX/Teleport/TeleportIn";
        public const string TeleportOut = "SFX/Teleport/TeleportOut";
        public const string TeleportLoop = "SFX/Teleport/Teleport_loop";

        public const string PlayerDeath = "SFX/Death";
        public const string Heal = "SFX/Heal";
        public const string Bleeding = "SFX/Bleeding";
        public const string Electricity = "SFX/Electricity";
        public const string Cut = "SFX/Cut";
        public const string Fire = "SFX/Fire";
        public const string FireDamage = "SFX/FireDamage";

        /// <summary>
        /// CurseIn and CurseOut have no loop entry between them.
        /// </summary>
        public const string CurseIn = "SFX/CurseIn";
        public const string CurseOut = "SFX/CurseOut";

        public const string BarrierBlock = "SFX/BarrierBlock";
        public const string BarrierDestroy = "SFX/BarrierDestroy";

        public const string ArrowShoot = "SFX/ArrowShoot";
        public const string PlayerArrowHit = "SFX/PlayerArrowHit";

        public const string ShieldStun = "SFX/ShieldStun";
        public const string ShieldBlock = "SFX/ShieldBlock";

        /// <summary>
        /// The fall entries cover different kinds of falling objects, each with its own event.
        /// </summary>
        public const string WoodDestroy = "SFX/WoodDestroy";
        public const string Explode = "SFX/Explode";
        public const string WoodFall = "SFX/WoodFall";
        public const string ExplodableFall = "SFX/ExplodableFall";
        public const string SpikeFall = "SFX/SpikeFall";
        public const string EnemyFall  = "SFX/EnemyFall";
        public const string IronTrap = "SFX/IronTrap";

        public const string  BushDamage = "SFX/BushDamage";

        public const string Score = "SFX/Score";

        public const string ChestOpen =  "SFX/ChestOpen/ChestOpen";

        public const string ItemTake = "SFX/ItemTake/Item/ItemTake";
        
        public const string PotionTake = "SFX/ItemTake/PotionItem/PotionTake";
        
        /// <summary>
        /// The rune entries cover taking and applying a rune, and the effects a rune can start,
        /// such as the black hole, fire totem and area stun, push and rise.
        /// </summary>
        public const string RuneTake = "SFX/ItemTake/RuneItem/RuneTake";
        public const string RuneApply = "SFX/ItemTake/RuneItem/RuneApply";
        public const string BlackHoleIn = "SFX/ItemTake/RuneItem/BlackHoleIn";
        public const string BlackHoleLoop = "SFX/ItemTake/RuneItem/BlackHoleLoop";
        public const string BlackHoleOut = "SFX/ItemTake/RuneItem/BlackHoleIn";
        public const string FireTotemShoot = "SFX/FireTotemShoot";
        public const string FireTotemProjectile = "SFX/FireTotemProjectile";
        public const string ParticleExplode = "SFX/ItemTake/RuneItem/ParticleExplode";
        public const string AoeStun = "SFX/AOE/AoeStun";
        public const string AoePush = "SFX/AOE/AoePush";
        public const string AoeRise = "SFX/AOE/RiseUp";
        /// <summary>
        /// RotateUltimate and the ShieldMagnet trio point into the Actors/Players folder despite
        /// being declared here.
        /// </summary>
        public const string RotateUltimate = "Actors/Players/RotateUltimate";

        public const string BannerIn = "SFX/ItemTake/RuneItem/BannerIn";
        public const string BannerLoop = "SFX/ItemTake/RuneItem/BannerLoop";
        public const string BannerOut = "SFX/ItemTake/RuneItem/BannerOut";
        
        public const string ShieldMagnetIn = "Actors/Players/ShieldMagnetIn";

        public const string ShieldMagnetLoop = "Actors/Players/ShieldMagnetLoop";

        public const string ShieldMagnetOut = "Actors/Players/ShieldMagnetOut";

        public const string FireStart = "SFX/FireStart";

        /// <summary>
        /// The StoneHit and WoodHit names map to paths ending in StoneSwordHit and WoodSwordHit.
        /// </summary>
        public const string StoneHit = "SFX/StoneSwordHit";
        
        public const string WoodHit = "SFX/WoodSwordHit";
        
        /// <summary>
        /// This path points into the UI folder.
        /// </summary>
        public const string AchievementComplete = "UI/Quests/AchievementUnlock";
        
        /// <summary>
        /// Each trap has a Prepare entry followed by an Attack entry.
        /// </summary>
        public const string WallTrapPrepare = "SFX/Traps/WallTrapPrepare";
        public const string WallTrapAttack = "SFX/Traps/WallTrapAttack";
        public const string FloorTrapPrepare = "SFX/Traps/FloorTrapPrepare";
        public const string FloorTrapAttack = "SFX/Traps/FloorTrapAttack";
        public const string LavaDamage = "Test/test_oneshot_3d";

        /// <summary>
        /// These grain paths are in SFX/FireBird, a different folder from the grain entries in
        /// Npc.Firebird.
        /// </summary>
        public const string GrainShoot = "SFX/FireBird/GrainShoot";
        public const string GrainCatch = "SFX/FireBird/GrainCatch";
        public const string GrainFail = "SFX/FireBird/GrainFail";

        /// <summary>
        /// FearEffect points at a looping event, so it keeps playing until the caller stops it.
        /// </summary>
        public const string FearEffect = "SFX/FearLoop";


        /// <summary>
        /// The thunder loop sits in the ambience folder for locations.
        /// </summary>
        public const string ThunderLoop = "SFX/Ambience_Locations/Thunder_loop";
    }
}
