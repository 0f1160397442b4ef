/*
 * Plays a one-shot glow: it shows the glow image, grows it from zero to full scale while fading
 * in, then shrinks and fades it out and hides it. Each phase lasts glowAnimationDuration, which is
 * 2 s in total with the default.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiGlowFlash : MonoBehaviour
{
    [SerializeField] private Image glow;
    [SerializeField] private float glowAnimationDuration = 1f;

    private void Awake()
    {
        // The host object starts hidden, and the glow appears only through PlayGlowAnimation
        // activating the glow's own object.
        if(gameObject.activeInHierarchy)
            gameObject.SetActive(false);
    }

    public void PlayGlowAnimation() 
    {
        var sequence = DOTween.Sequence().AppendCallback(() =>
        {
            // The glow is activated inside the sequence, so it appears only when the animation
            // starts.
            glow.gameObject.SetActive(true);
        }).Append(glow.transform.DOScale(Vector3.one, glowAnimationDuration).From(Vector3.zero).SetEase(Ease.OutBack))
            .Join(glow.DOFade(1f, glowAnimationDuration).From(0f)).Append(glow.transform.DOScale(Vector3.zero, glowAnimationDuration).SetEase(Ease.InSine))
            .Join(glow.DOFade(0f, glowAnimationDuration)).AppendCallback(() =>
            {
                glow.gameObject.SetActive(false);
            });
    }
}
