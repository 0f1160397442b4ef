/*
 * Event paths for the Pecheneg shield enemy. On top of the standard five entries, it has
 * PrepareShield, Shield and ShieldStep for raising its shield and moving behind it.
 */
namespace KeyStorages.Audio
{
    public class PechenegShield : Enemies
    {
        public const string Attack = "Actors/Enemies/PechenegShield/Attack";
        public const string Coming = "Actors/Enemies/PechenegShield/Coming";
        public const string Damage = "Actors/Enemies/PechenegShield/Damage";
        public const string Death = "Actors/Enemies/PechenegShield/Death";
        public const string Prepare = "Actors/Enemies/PechenegShield/Prepare";
        public const string PrepareShield = "Actors/Enemies/PechenegShield/PrepareShield";
        public const string Shield = "Actors/Enemies/PechenegShield/Shield";
        public const string ShieldStep = "Actors/Enemies/PechenegShield/ShieldStep";
    }
}
