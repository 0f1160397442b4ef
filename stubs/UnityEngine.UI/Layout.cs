// Stand-in for Unity's API: UnityEngine.UI layout and scrolling — LayoutElement, LayoutRebuilder (does nothing: there is no
// layout pass), ScrollRect (its content), CanvasScaler; they hold the values set on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public virtual float minWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }
    }

    public class CanvasScaler : UIBehaviour
    {
    }
}
