/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and its bush's apply
/// sound.
/// </summary>
public class Viy : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.ViyDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.ViyAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.ViyApplyed;
    }
}
