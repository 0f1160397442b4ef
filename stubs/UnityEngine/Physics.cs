// Stand-in for Unity's API: the 3D physics types that src/ names, as plain holders (no 3D queries are called).
namespace UnityEngine
{
    public partial class Collider : Component
    {
    }
}
