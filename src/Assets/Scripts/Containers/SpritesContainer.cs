/*
 * Serializable holder for a sprite array, editable in the Unity inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Containers
{
    [System.Serializable]
    public class SpritesContainer
    {
        public Sprite[] Sprites;
    }
}
