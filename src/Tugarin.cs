/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Tugarin : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.TugarinDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.TugarinAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.TugarinApplyed;
    }
}
