/*
 * A pooled UI entry that shows a name, a description and an icon. When the pool spawns it,
 * OnSpawned reparents it, resets its scale, fills in the content and restores the description font
 * size to the serialized default. Init fills in the same content without moving the entry or
 * changing the font size.
 */
using Custom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.General
{
    public class CharacterDescriptionElement : MonoBehaviour, IPoolable<Transform, string, string, Sprite>
    {
        [SerializeField] private TextMeshProUGUI name;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private Image icon;
        [SerializeField] private Image iconBackground;
        /// <summary>
        /// Restored on every spawn, so a size set through SetDescriptionFontSize lasts only until
        /// the element is reused.
        /// </summary>
        [SerializeField] private int fontSize = 36;

        public void Init(string name, string description, Sprite icon)
        {
            this.name.text = name;
            this.description.text = description;
            this.icon.sprite = icon;
        }

        public void SetEnableBackground(bool status)
        {
            iconBackground.enabled = status;
        }

        public void SetDescriptionFontSize(float size)
        {
            description.fontSize = size;
        }

        public void OnSpawned(Transform parent, string name, string description, Sprite icon)
        {
            transform.SetParent(parent);
            // The scale is reset after reparenting so that the new parent's scale does not carry
            // over into the entry.
            transform.localScale = Vector3.one;
            transform.position = transform.position.ResetZAxis();

            this.name.text = name;
            this.description.text = description;
            this.icon.sprite = icon;
            this.description.fontSize = fontSize;
        }

        /// <summary>
        /// Nothing is undone on despawn because OnSpawned overwrites all of the content.
        /// </summary>
        public void OnDespawned() {}

        public class Pool : MyMonoPool<Transform, string, string, Sprite, CharacterDescriptionElement> {}
    }
}
