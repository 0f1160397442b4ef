/*
 * Shows a helmet's front and back sprites on two renderers and leaves them unchanged when no
 * helmet is set; the change hook reruns this in the inspector.
 */
using UnityEngine;

public class HelmetView : MonoBehaviour
{
    [SerializeField]
    [OnChangedCall(nameof(ShowInEditor))] protected Helmet helmet;

    [Space]
    [SerializeField] protected SpriteRenderer frontImage;
    [SerializeField] private SpriteRenderer backImage;

    public void Show()
    {
        if (helmet != null)
        {
            backImage.sprite = helmet.BackSprite;
            frontImage.sprite = helmet.FrontSprite;
        }
    }

    public virtual void ShowInEditor()
    {
        Show();
    }
}
