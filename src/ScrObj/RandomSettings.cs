/*
 * Holds the normal and pressed mouse cursor textures and their hotspot offset, all set in the
 * inspector and read-only to code.
 */
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Settings/Random", fileName = "newRandomSettings")]
    public class RandomSettings : ScriptableObject
    {
        [field: SerializeField] public Vector2 MouseHotSpot { get; private set; }
        [field: SerializeField] public Texture2D MouseCursor { get; private set; }
        [field: SerializeField] public Texture2D MousePressedCursor { get; private set; }
    }
}
