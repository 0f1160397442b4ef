using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>World-to-map conversions of the mini map and the full map.</summary>
    public static class Map
    {
        /// <summary>The position of the first active player, if there is one.</summary>
        public static bool TryGetPlayerPosition(out Vector3 position, IEnumerable<GameObject> players)
        {
            // A null, empty or all-inactive list gives zero and false.
            if (players != null)
            {
                foreach (var player in players)
                {
                    if (player != null && player.activeInHierarchy)
                    {
                        position = player.transform.position;
                        return true;
                    }
                }
            }

            position = Vector3.zero;
            return false;
        }

        /// <summary>A world point of a map of the given size, as a point of the map's rect (0,0 at its lower left corner).</summary>
        public static Vector3 WorldCoordsToRect(Vector3 worldPosition, Vector2 worldSize, Rect rect)
        {
            // Scales only, with no offset, so the world origin maps to the rect's corner. E.g.
            // world (50, 25) of a 200×100 map in a 400×300 rect gives (100, 75). A zero world size
            // gives infinite or NaN coordinates.
            return new Vector3(worldPosition.x / worldSize.x * rect.width, worldPosition.y / worldSize.y * rect.height, 0f);
        }
    }
}
