/*
 * Holds the event paths for artifact sound effects as string constants, one group per artifact,
 * which callers pass to the audio layer to play that effect. An artifact with a sustained effect
 * has a looping entry, named Active, Fly or Loop, placed after its start entry and before its end
 * entry when it has one.
 */
namespace KeyStorages.Audio
{
    public class Artifacts
    {
        /// <summary>
        /// These are const fields, so each path is copied into the calling code when that code is
        /// compiled; editing a value here takes effect only after the code that uses it is rebuilt.
        /// </summary>
        public const string BootsActivate = "SFX/AOE/ShoesFast/Activate";
        public const string BootsActive = "SFX/AOE/ShoesFast/Loop";
        public const string BootsDeactivate = "SFX/AOE/ShoesFast/Deactivate";
        public const string GiftOfTheSunActivate = "SFX/AOE/GiftSun/Activate";
        public const string GiftOfTheSunFly = "SFX/AOE/GiftSun/Loop";
        public const string GiftOfTheSunDamage = "SFX/AOE/GiftSun/Attack";
        public const string GiftOfTheSunDeactivate = "SFX/AOE/GiftSun/Deactivate";
        public const string GuardianSpiritSpawn = "SFX/AOE/QuardianSpirit/Spawn";
        public const string GuardianSpiritDamage = "SFX/AOE/QuardianSpirit/Attack";
        public const string ForcepsPickUp = "SFX/AOE/Forceps/Take";
        public const string ForcepsPlace = "SFX/AOE/Forceps/Place";
        public const string ChainmailActivate = "SFX/AOE/Chainmail/Activate";
        public const string ChainmailActive = "SFX/AOE/Chainmail/Loop";
        public const string MagicPowderActivate = "SFX/AOE/MagicPowder/Activate";
        public const string LiveWaterActivate = "SFX/AOE/LifeWater/Activate";
        public const string HeroShieldActivate = "SFX/AOE/HeroShield/Activate";
        public const string ValerianActivate = "SFX/AOE/ValerianHeal/Loop";
    }
}
