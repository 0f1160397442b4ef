// Stand-in for Unity's API: the UI side of UnityEngine — RectTransform (anchors, pivot, size; its rect computed from them and
// its parent's rect), Canvas, CanvasGroup and CanvasRenderer, holding the values set on them.
namespace UnityEngine
{
    public partial class RectTransform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// A root RectTransform gets a parent size of zero, so its rect is sizeDelta alone; Unity
        /// drives a root screen-space Canvas's rect to the screen size instead.
        /// </summary>
        private Vector2 parentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;
        private Vector2 parentMin => parent is RectTransform p ? p.rect.min : Vector2.zero;

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        private Vector2 anchorReference
        {
            get
            {
                var a = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return parentMin + Vector2.Scale(parentSize, a);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - anchorReference;
            set { var r = anchorReference; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => m_AnchorMax; set { var a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => m_Pivot; set { var a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }

        /// <summary>The rectangle in local space: its size from the anchors' span of the parent plus sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public partial class CanvasGroup
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        private Color color = Color.white;
    }
}
