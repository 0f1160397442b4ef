/*
 * Holds an inspector-assigned sprite array and exposes it through a getter returning that same
 * array.
 */
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(fileName = "ShadowContainer" ,menuName = "Helpers/ShadowContainer")]
    public class ShadowContainer : ScriptableObject
    {
        [SerializeField]
        private Sprite[] sprites;

        public Sprite[] Sprites => sprites;
    }
}
