/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Sirin : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.SirinDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.SirinAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.SirinApplyed;
    }
}
