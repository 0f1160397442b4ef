// Stand-in for Unity's API: the engine types that several stand-ins use, declared once here;
// their members live in partial files beside the code that owns them.
namespace UnityEngine
{
    public partial class Renderer : Component { }
    public partial class SpriteRenderer : Renderer { }
    public partial class Sprite : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class Material : Object { }
    public partial class Shader : Object { }
    public partial class AudioClip : Object { }
    public partial class AudioSource : Behaviour { }
    public partial class Camera : Behaviour { }
    public partial class Collider2D : Behaviour { }
    public partial class Collision2D { }
    public partial class Rigidbody2D : Component { }
    public partial class RectTransform : Transform { }
    public partial class Canvas : Behaviour { }
    public partial class CanvasGroup : Behaviour { }
    public partial struct Vector4 { }
    public partial struct Vector2Int { }
    public partial struct Vector3Int { }
    public partial struct Color32 { }
    public partial struct Rect { }
    public partial struct LayerMask { }
}

namespace UnityEngine.Events
{
    [System.Serializable] public partial class UnityEventBase { }
    [System.Serializable] public partial class UnityEvent : UnityEventBase { }
    [System.Serializable] public partial class UnityEvent<T0> : UnityEventBase { }
}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }
    public partial class BaseEventData { }
    public partial class PointerEventData : BaseEventData { }
    public partial class AxisEventData : BaseEventData { }
}

namespace UnityEngine.UI
{
    public partial class Graphic : EventSystems.UIBehaviour { }
    public partial class MaskableGraphic : Graphic { }
    public partial class Image : MaskableGraphic { }
    public partial class Text : MaskableGraphic { }
    public partial class Selectable : EventSystems.UIBehaviour { }
    public partial class Button : Selectable { }
    public partial class Slider : Selectable { }
    public partial class Toggle : Selectable { }
}

namespace TMPro
{
    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic { }
    public partial class TextMeshProUGUI : TMP_Text { }
}
