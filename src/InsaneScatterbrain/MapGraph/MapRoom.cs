using System.Collections.Generic;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UnityEngine;

namespace InsaneScatterbrain.MapGraph
{
    /// <summary>A room of the generated global map: its bounds on the map, its exits to the rooms beside it,
    /// what stands in it (points of interest, fill points, a boss) and whether the player has seen or visited it.</summary>
    public class MapRoom
    {
        /// <summary>
        /// Fixed at construction; only the contents and flags below change afterwards.
        /// </summary>
        public RectInt Bounds { get; }
        /// <summary>
        /// The lists start empty rather than null, so callers can add to them directly; the setters
        /// allow replacing a whole list.
        /// </summary>
        public List<Exit> Exits { get; set; } = new List<Exit>();
        public List<PointOfInterest> InterestPoints { get; set; } = new List<PointOfInterest>();
        public List<PointOfFill> FillPoints { get; set; } = new List<PointOfFill>();
        /// <summary>
        /// Stays null unless assigned; the constructor never sets it.
        /// </summary>
        public PointOfBoss POB { get; set; }
        public bool IsQuestRoom { get; set; }
        /// <summary>
        /// Both flags only ever go from false to true in this class; nothing here clears them.
        /// </summary>
        public bool IsVisited { get; private set; }
        public bool IsSeened { get; private set; }

        public MapRoom(RectInt bounds)
        {
            Bounds = bounds;
        }

        /// <summary>The player has entered the room: a visited room is seen too.</summary>
        public void SetVisited()
        {
            IsVisited = true;
            IsSeened = true;
        }

        /// <summary>The room shows on the map (a neighbour of a visited room).</summary>
        public void SetSeened() => IsSeened = true;

        /// <summary>A passage out of a room: EnterPosition lies on this room's edge, ExitPosition on the edge of
        /// ExitRoom, the room it leads to.</summary>
        public class Exit
        {
            public Vector2Int EnterPosition { get; }
            public Vector2Int ExitPosition { get; }
            public MapRoom ExitRoom { get; }

            public Exit(Vector2Int enterPosition, Vector2Int exitPosition, MapRoom exitRoom)
            {
                EnterPosition = enterPosition;
                ExitPosition = exitPosition;
                ExitRoom = exitRoom;
            }
        }

        /// <summary>
        /// Immutable pair of a point-of-interest key and the icon shown for it.
        /// </summary>
        public class PointOfInterest
        {
            public POIKeyStorage POIType { get; }
            public Sprite Icon { get; }

            public PointOfInterest(POIKeyStorage poiType, Sprite icon)
            {
                POIType = poiType;
                Icon = icon;
            }
        }

        public class PointOfFill
        {
            public POFKeyStorage POFType { get; }

            public PointOfFill(POFKeyStorage pofType)
            {
                POFType = pofType;
            }
        }

        public class PointOfBoss
        {
            public Sprite Icon { get; }

            public PointOfBoss(Sprite icon)
            {
                Icon = icon;
            }
        }
    }
}
