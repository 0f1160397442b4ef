/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Forge : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.ForgeDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.ForgeAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.ForgeApplyed;
    }
}
