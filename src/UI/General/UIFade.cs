using DG.Tweening;
using UnityEngine;

namespace UI.General
{
    /// <summary>The dimming behind the open windows: fades in when a fading window opens, out when the last one closes.
    /// Runs on unscaled time, since a window may pause the game.</summary>
    public class UIFade : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private float duration = 0.25f;
        [SerializeField] private float fadedAlpha = 1f;

        private Tween tween;

        public Tween FadeIn() => Fade(fadedAlpha);

        public Tween FadeOut() => Fade(0f);

        private Tween Fade(float alpha)
        {
            // Killing the running tween keeps a fade-out and a fade-in from fighting over alpha.
            tween?.Kill();
            // Raycasts are blocked from the start of a fade-in and released at the start of a
            // fade-out, so clicks pass while fading out.
            canvasGroup.blocksRaycasts = alpha > 0f;
            tween = canvasGroup.DOFade(alpha, duration).SetUpdate(true);
            return tween;
        }
    }
}
