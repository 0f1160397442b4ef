/// <summary>
/// Names these scripts share: the ids (and animation states) of the enemy states, the hint shown beside a character
/// one can talk to, and the key prefixes under which each blessing character's phrases are found
/// (LocalizationManager.GetKeys returns every key that contains the prefix).
/// </summary>
public static class LocalizationKeys
{
    /// <summary>
    /// Each state id is also an animation state name, so a rename must be made in both places.
    /// </summary>
    public const string Idle = "Idle";
    public const string Walking = "Walking";
    public const string Prepare = "Prepare";
    public const string Attack = "Attack";
    public const string Retreat = "Retreat";
    public const string Retreat2 = "Retreat2";
    public const string Dash = "Dash";
    public const string Death = "Death";
    public const string Additional = "Additional";
    public const string Additional2 = "Additional2";
    public const string Additional3 = "Additional3";
    public const string Additional4 = "Additional4";

    public const string Talk = "Talk";

    /// <summary>
    /// GetKeys matches prefixes as substrings, so no prefix may appear inside a key meant for
    /// another character.
    /// </summary>
    public const string ForgeDialogue = "Forge/Dialogue";
    public const string SirinDialogue = "Sirin/Dialogue";
    public const string BrowniesDialogue = "Brownies/Dialogue";
    public const string SilvanDialogue = "Silvan/Dialogue";
    public const string YagaDialogue = "Yaga/Dialogue";
    public const string KikimoraDialogue = "Kikimora/Dialogue";
    public const string MermaidDialogue = "Mermaid/Dialogue";
    public const string PolkanDialogue = "Polkan/Dialogue";
    public const string ViyDialogue = "Viy/Dialogue";
    public const string FirebirdDialogue = "Firebird/Dialogue";
    public const string TugarinDialogue = "Tugarin/Dialogue";
}
