/// <summary>
/// Gives BlessingCharacter this character's phrase key, its acting sound and the sound its bush
/// plays on apply.
/// </summary>
public class Kikimora : BlessingCharacter
{
    protected override string PhrasesKey => LocalizationKeys.KikimoraDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.KikimoraAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.KikimoraApplyed;
    }
}
