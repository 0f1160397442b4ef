/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Silvan : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.SilvanDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.SilvanAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.SilvanApply;
    }
}
