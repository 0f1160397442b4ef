/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Polkan : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.PolkanDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.PolkanAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.PolkanApplyed;
    }
}
