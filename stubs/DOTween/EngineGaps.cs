// Engine members this stand-in needs that the engine stand-in lacks; the lead folds these into stubs/UnityEngine.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class SpriteRenderer { public Color color { get; set; } = Color.white; }
    public partial class CanvasGroup { public float alpha { get; set; } = 1f; }
    public partial class RectTransform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }

    public partial class Material
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Color color { get; set; } = Color.white;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic { public virtual Color color { get; set; } = Color.white; }
    public partial class Slider { public float value { get; set; } }
}

namespace TMPro
{
    public partial class TMP_Text { public virtual string text { get; set; } }
}
