/*
 * Displays an artifact entry. Init stores the id, uses the artifact sprite for both the icon and
 * the outline, and tints the outline with the rarity colour. SetFounded then tints the icon with
 * the found or not-found colour and shows the outline only when found.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    public class UIFoundedItemElement : MonoBehaviour
    {
        [SerializeField] private Image itemIcon;
        [SerializeField] private Image outline;
        [SerializeField] private Color foundedColor;
        [SerializeField] private Color notFoundedColor;
        
        public string Id { get; private set; }
        
        public bool IsFounded { get; private set; }
        
        public ArtifactSettings ArtifactSettings { get; private set; }

        public void Init(string id, ArtifactSettings artifactSettings)
        {
            Id = id;
            
            ArtifactSettings = artifactSettings;
            itemIcon.sprite = ArtifactSettings.Sprite;
            outline.sprite = ArtifactSettings.Sprite;
            outline.color = ArtifactSettings.Rarity.GetColor();
        }

        public void SetFounded(bool isFounded)
        {
            IsFounded = isFounded;
            itemIcon.color = isFounded ? foundedColor : notFoundedColor;
            outline.enabled = isFounded;
        }
    }
}
