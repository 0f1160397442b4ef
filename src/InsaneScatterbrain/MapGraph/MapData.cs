using System.Collections.Generic;
using UnityEngine;

namespace InsaneScatterbrain.MapGraph
{
    /// <summary>The generated global map: its size in map cells, a grid of GridCount x GridCount slots (each room takes
    /// whole slots, less Margin cells of wall), its rooms and the one the player is in.</summary>
    public class MapData
    {
        public Vector2Int Size { get; }
        public int GridCount { get; }
        public int Margin { get; }
        public List<MapRoom> Rooms { get; }
        public bool IsInversed { get; }
        public MapRoom CurrentRoom { get; set; }
        /// <summary>The map's picture, as the global map's graph draws it.</summary>
        public TextureData CurrentTexture { get; set; }

        public MapData(Vector2Int size, int gridCount, int margin, List<MapRoom> rooms, bool isInversed = false)
        {
            Size = size;
            GridCount = gridCount;
            Margin = margin;
            Rooms = rooms;
            IsInversed = isInversed;
        }

        /// <summary>How many grid slots the room takes.</summary>
        public int GetRoomSize(MapRoom room)
        {
            // Integer division throughout. For example, Size 60x60 with GridCount 3 gives 20x20
            // slots. A 38x18 room with Margin 2 gives (40/20)*(20/20) = 2. A room smaller than a
            // slot less Margin counts as 0.
            int slotWidth = Size.x / GridCount;
            int slotHeight = Size.y / GridCount;
            return (room.Bounds.width + Margin) / slotWidth * ((room.Bounds.height + Margin) / slotHeight);
        }
    }
}
