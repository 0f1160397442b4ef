/*
 * Pooled view for one dialogue phrase. It shows the speaker icon and localized name, plays the
 * phrase sound, and types the localized text in with a tween while InProgress is true.
 * StoryDialoguesController calls Show for each phrase and StopPhrase to finish typing early. The
 * hint text uses the close key on the last phrase and the next key otherwise.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using TMPro;
using Architecture;
using Custom;
using DG.Tweening;
using Lean.Localization;
using Managers;

public class StoryDialoguesUIView : MonoBehaviour, IPoolable
{
    public bool InProgress => inProgress;

    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text nameField;
    [SerializeField] private TMP_Text phraseField;
    [SerializeField] private TMP_Text hint;

    /// <summary>
    /// Passed as the duration argument of the typing tween for the whole phrase.
    /// </summary>
    [SerializeField] private float speed = 2.8f;
    private string phraseText;
    private Tween phraseFill;

    private AudioManagerFmod audioManager;
    [SerializeField, LeanTranslationName] private string nextHintKey;
    [SerializeField, LeanTranslationName] private string closeHintKey;

    private bool inProgress;
    private bool isLastPhrase;

    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }

    public void Show(StoryPhrase phrase, bool isLast = false)
    {
        icon.sprite = phrase.Icon;
        nameField.text = LocalizationManager.GetText(phrase.Name);
        phraseField.text = "";
        isLastPhrase = isLast;
        audioManager.Play(new Models.FmodAudioData(phrase.Sound, transform, null, 0, true, true));
        // Kept so StopPhrase can show the full text at once without localizing it again.
        phraseText = LocalizationManager.GetText(phrase.Phrase);
        phraseFill = StartPhrase(phrase.Phrase).Play();
        hint.text = LocalizationManager.GetText(isLastPhrase ? closeHintKey : nextHintKey);
    }

    public void OnSpawned()
    {
    }

    /// <summary>
    /// Clears typing state so a reused view does not report an old phrase as in progress.
    /// </summary>
    public void OnDespawned()
    {
        inProgress = false;
        phraseField.text = "";
        phraseText = "";
        phraseFill = null;
    }

    private Tween StartPhrase(string phrase)
    {
        var seq = DOTween.Sequence();
        // inProgress becomes true only when the sequence actually starts, and false again in its
        // final callback.
        seq.AppendCallback(() => { inProgress = true; });
        seq.Append(phraseField.DOTMPText(LocalizationManager.GetText(phrase), speed).SetEase(Ease.Linear));
        seq.AppendCallback(() =>
        {
            hint.text = LocalizationManager.GetText(isLastPhrase ? closeHintKey : nextHintKey);
            inProgress = false;
        });
        return seq;
    }

    public void StopPhrase()
    {
        // Killing the sequence skips its remaining callbacks, so text, hint and flag are set here
        // by hand.
        phraseFill.Kill();
        phraseField.text = phraseText;
        hint.text = LocalizationManager.GetText(isLastPhrase ? closeHintKey : nextHintKey);
        inProgress = false;
    }


    public class Pool : MyMonoPool<StoryDialoguesUIView>
    {
    }
}
