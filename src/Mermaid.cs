/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Mermaid : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.MermaidDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.MermaidAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.MermaidApplyed;
    }
}
