/*
 * Hands out localization keys for civilian phrases of the current location's generation type,
 * never repeating a key. Init loads the keys once; before it, or once every key has been said,
 * GetRandomPhraseKey returns false with an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using UniRx;

public class CivilianDialogueManager : IDisposable
{
    private readonly CompositeDisposable disposable = new CompositeDisposable();

    private string currentGenerationType;
    private string[] phraseKeys = new string[0];
    private List<string> sayedPhrases = new List<string>();

    private bool inited = false;

    /// <summary>
    /// Captures the generation type once; later location changes are not seen.
    /// </summary>
    public CivilianDialogueManager(Managers.LocationManager locationManager)
    {
        currentGenerationType = locationManager.CurrentGenerationType;
    }

    public void Init()
    {
        if (inited)
            return;

        phraseKeys = LocalizationManager.GetKeys($"Civilian/{currentGenerationType}");

        inited = true;
    }

    public bool GetRandomPhraseKey(out string phrase)
    {
        // Example: keys {a,b,c} with a already said leaves {b,c} to choose from. Except also drops
        // duplicate keys.
        var enableKeys = phraseKeys.Except(sayedPhrases).ToArray();

        if (enableKeys.Length > 0)
        {
            var newPhrase = enableKeys.GetRandomElement();
            sayedPhrases.Add(newPhrase);

            phrase = newPhrase;
            return true;
        }

        phrase = "";
        return false;
    }

    public void Dispose()
    {
        disposable.Dispose();
    }
}
