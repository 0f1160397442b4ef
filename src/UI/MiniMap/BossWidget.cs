/*
 * Shows a single stage icon for a room, with the sprite chosen from the game stage. Each call to
 * Set instantiates a new image under the container and keeps a reference to it as the current
 * image.
 */
using Architecture;
using InsaneScatterbrain.MapGraph;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MiniMap
{
    public class BossWidget : MonoBehaviour
    {
        [SerializeField] private Image imagePrefab;
        [SerializeField] private Transform container;
        [SerializeField] private Sprite bossIcon;
        [SerializeField] private Sprite baseIcon;
        [SerializeField] private Sprite reversedBaseIcon;

        private Image oldImage;

        public void Set(MapRoom mapRoom, GameStage gameStage)
        {
            if (oldImage != null)
            {
                Destroy(oldImage);
            }

            oldImage = Instantiate(imagePrefab, container);
            var image = oldImage;
            // The first stage of each area (Forest1, Swamp1, Wasteland1, Castle1) uses baseIcon
            // and every other stage uses bossIcon; Castle3 is then switched to reversedBaseIcon.
            image.sprite = gameStage switch
            {
                GameStage.Forest1 or GameStage.Swamp1 or GameStage.Wasteland1 or GameStage.Castle1 => baseIcon,
                _ => bossIcon,
            };
            oldImage.sprite = gameStage == GameStage.Castle3 ? reversedBaseIcon : oldImage.sprite;
            oldImage.gameObject.name = "Boss";
        }
    }
}
