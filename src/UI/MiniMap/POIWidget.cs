/*
 * Lists a room's points of interest as icons, each named after its type. Set first clears both
 * containers, then places all of the icons in one of them based on the room's shape.
 */
using InsaneScatterbrain.MapGraph;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MiniMap
{
    public class POIWidget : MonoBehaviour
    {
        [SerializeField] private Image imagePrefab;
        [SerializeField] private Transform horizontalContainer;
        [SerializeField] private Transform verticalContainer;

        public void Set(MapRoom mapRoom)
        {
            foreach (Transform child in horizontalContainer)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in verticalContainer)
            {
                Destroy(child.gameObject);
            }

            // A room at least as wide as it is tall uses the horizontal container, so a 10x10 room
            // goes horizontal; a taller room goes vertical.
            if (mapRoom.Bounds.width >= mapRoom.Bounds.height)
            {
                foreach (MapRoom.PointOfInterest point in mapRoom.InterestPoints)
                {
                    Image image = Instantiate(imagePrefab, horizontalContainer);
                    image.sprite = point.Icon;
                    image.gameObject.name = point.POIType.ToString();
                }
            }
            else
            {
                foreach (MapRoom.PointOfInterest point in mapRoom.InterestPoints)
                {
                    Image image = Instantiate(imagePrefab, verticalContainer);
                    image.sprite = point.Icon;
                    image.gameObject.name = point.POIType.ToString();
                }
            }
        }
    }
}
