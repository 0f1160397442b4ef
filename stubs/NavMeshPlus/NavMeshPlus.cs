// Stand-in for NavMeshPlus (2D navigation meshes), plain: a surface records that it was built and bakes nothing.
// Its older versions declare NavMeshSurface2d in UnityEngine.AI, which is where src/ looks for it.
namespace UnityEngine.AI
{
    public class NavMeshSurface2d : MonoBehaviour
    {
        public bool IsBuilt { get; private set; }

        public void BuildNavMesh() => IsBuilt = true;
    }

    /// <summary>Marks an object's area for the surface's bake (plain: nothing is baked here).</summary>
    public class NavMeshModifier : MonoBehaviour { }
}

namespace NavMeshPlus.Components
{
    // Named only in a using: declared empty.
    internal static class NamespaceMarker { }
}
