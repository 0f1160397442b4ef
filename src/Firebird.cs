/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Firebird : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.FirebirdDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.FirebirdAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.FirebirdApplyed;
    }
}
