/*
 * Gathers FMOD event paths under short names grouped by use, aliasing KeyStorages.Audio as Keys.
 * Every entry is a const copy of a key there, so each key must itself be a compile-time constant
 * string. Characters, Bushes, Enemies and PechenegRogue are separate nested classes, so a caller
 * names both the group and the sound.
 */
using Keys = KeyStorages.Audio;

/// <summary>
/// The FMOD event paths that the hub characters and the Pecheneg rogue play, by the names these scripts use;
/// each one is the path kept in KeyStorages.Audio.
/// </summary>
public static class SoundPath
{
    /// <summary>
    /// Sounds played when a hub character is used. The two beach entries come from the Beach keys;
    /// the rest come from their base's Act key.
    /// </summary>
    public static class Characters
    {
        public const string DealerActionIn = Keys.Locations.Beach.DealerActionIn;
        public const string FisherActionIn = Keys.Locations.Beach.FisherActionIn;

        /// <summary>
        /// The name here drops the key's "Mother" prefix; ForgeApplyed below does the same.
        /// </summary>
        public const string ForgeAct = Keys.Locations.ForestBase.MotherForgeAct;
        public const string SirinAct = Keys.Locations.ForestBase.SirinAct;
        public const string BrowniesAct = Keys.Locations.ForestBase.BrowniesAct;
        public const string SilvanAct = Keys.Locations.ForestBase.SilvanAct;

        public const string YagaAct = Keys.Locations.SwampBase.YagaAct;
        public const string KikimoraAct = Keys.Locations.SwampBase.KikimoraAct;
        public const string MermaidAct = Keys.Locations.SwampBase.MermaidAct;
        public const string PolkanAct = Keys.Locations.SwampBase.PolkanAct;

        public const string ViyAct = Keys.Locations.WastelandBase.ViyAct;
        public const string FirebirdAct = Keys.Locations.WastelandBase.FirebirdAct;
        public const string TugarinAct = Keys.Locations.WastelandBase.TugarinAct;
    }

    /// <summary>The sounds of a blessing being applied.</summary>
    public static class Bushes
    {
        /// <summary>
        /// The entry names keep the spelling of their keys, "Applyed", except SilvanApply, which
        /// follows its own key.
        /// </summary>
        public const string ForgeApplyed = Keys.Locations.ForestBase.MotherForgeApplyed;
        public const string SirinApplyed = Keys.Locations.ForestBase.SirinApplyed;
        public const string BrowniesApplyed = Keys.Locations.ForestBase.BrowniesApplyed;
        public const string SilvanApply = Keys.Locations.ForestBase.SilvanApply;

        public const string YagaApplyed = Keys.Locations.SwampBase.YagaApplyed;
        public const string KikimoraApplyed = Keys.Locations.SwampBase.KikimoraApplyed;
        public const string MermaidApplyed = Keys.Locations.SwampBase.MermaidApplyed;
        public const string PolkanApplyed = Keys.Locations.SwampBase.PolkanApplyed;

        public const string ViyApplyed = Keys.Locations.WastelandBase.ViyApplyed;
        public const string FirebirdApplyed = Keys.Locations.WastelandBase.FirebirdApplyed;
        public const string TugarinApplyed = Keys.Locations.WastelandBase.TugarinApplyed;
    }

    /// <summary>
    /// Holds a single shared walking sound.
    /// </summary>
    public static class Enemies
    {
        public const string Walking = Keys.Enemies.Walking;
    }

    /// <summary>
    /// Each name repeats the rogue's prefix, so callers write
    /// SoundPath.PechenegRogue.PechenegRogueAttack.
    /// </summary>
    public static class PechenegRogue
    {
        public const string PechenegRoguePrepare = Keys.PechenegRogue.Prepare;
        public const string PechenegRoguePrepareThrow = Keys.PechenegRogue.PrepareThrow;
        public const string PechenegRogueAttack = Keys.PechenegRogue.Attack;
        public const string PechenegRogueAttack2 = Keys.PechenegRogue.Attack2;
        public const string PechenegRogueDash = Keys.PechenegRogue.Dash;
        public const string PechenegRogueDamage = Keys.PechenegRogue.Damage;
        public const string PechenegRogueDeath = Keys.PechenegRogue.Death;
    }
}
