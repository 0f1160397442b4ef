/*
 * Shows a localized difficulty label. Without animation, the text is set at once. With animation,
 * the old value (difficult - 1) is shown first and the rect grows and shrinks back. At 0.7 seconds
 * a sound plays and a glow starts. At the glow's peak the text changes to the new value.
 */
using System.Linq;
using Architecture;
using Cinemachine;
using DG.Tweening;
using Lean.Localization;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

public class UIDifficulty : MonoBehaviour {
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private TMP_Text Text;

    [SerializeField]
    [LeanTranslationName]
    private string difficultyTextLocalizationKey;

    [SerializeField]
    private Vector2 growingToSize = new Vector2(350, 80);

    [SerializeField]
    private Ease growingEase = Ease.OutBack;

    [SerializeField]
    private Image glow;

    [SerializeField]
    private bool needAnimation = true;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private float glowAnimationDuration;

    public void SetDifficult(int difficult) {
        if (!needAnimation) {
            Text.text = string.Format(LocalizationManager.GetText(difficultyTextLocalizationKey), difficult);
            return;
        }
        // The pulse is held back by a two-second delay before it starts.
        BuildChangeDifficult(difficult)
            .Play()
            .SetDelay(2);
    }

    private Tween BuildChangeDifficult(int difficult) {
        var sequence = DOTween.Sequence();

        // The current size is saved so that the second step returns the rect to it. Growing takes
        // 0.5 s and shrinking 0.3 s, 0.8 s in all.
        var size = rectTransform.sizeDelta;
        // For example, a difficulty of 3 shows 2 here until the glow swaps the text to 3.
        Text.text = string.Format(LocalizationManager.GetText(difficultyTextLocalizationKey), difficult - 1);

        sequence.Append(rectTransform.DOSizeDelta(growingToSize, 0.5f));
        sequence.Append(rectTransform.DOSizeDelta(size, 0.3f).SetEase(growingEase));
        // At 0.7 s the rect is still shrinking, so the glow and sound start just before the pulse
        // ends.
        sequence.InsertCallback(0.7f, () => {
            PlayGlowAnimation(difficult);
            audioSource.Play();
        });

        return sequence;
    }

    /// <summary>
    /// Resets the glow to zero scale and full transparency, then shows it. It grows and fades in,
    /// swaps the text, then shrinks and fades out, taking 2 × glowAnimationDuration in total before
    /// it hides again.
    /// </summary>
    private Tween PlayGlowAnimation(int difficult) {
        var sequence = DOTween.Sequence();

        sequence.AppendCallback(() => {
            glow.transform.localScale = Vector3.zero;
            glow.DOFade(0f, 0);
            glow.gameObject.SetActive(true);
        });
        // Join runs the fade at the same time as the scale step it follows.
        sequence.Append(glow.transform.DOScale(Vector3.one, glowAnimationDuration).SetEase(Ease.OutBack));
        sequence.Join(glow.DOFade(1f, glowAnimationDuration));
        // The text changes only after the glow is fully grown, so the glow covers the change.
        sequence.AppendCallback(() => {
            Text.text = string.Format(LocalizationManager.GetText(difficultyTextLocalizationKey), difficult);
        });

        sequence.Append(glow.transform.DOScale(Vector3.zero, glowAnimationDuration).SetEase(Ease.InSine));
        sequence.Join(glow.DOFade(0, glowAnimationDuration));
        sequence.AppendCallback(() => {
            glow.gameObject.SetActive(false);
        });

        return sequence;
    }
}
