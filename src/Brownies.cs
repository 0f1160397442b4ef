/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Brownies : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.BrowniesDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.BrowniesAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.BrowniesApplyed;
    }
}
