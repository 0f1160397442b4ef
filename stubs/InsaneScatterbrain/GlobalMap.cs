// Stand-in for Insane Scatterbrain's Map Graph: the global map's graph, plain. The map it lays out and the map it draws
// are the game's own types (MapData, MapRoom), which this library can't name, so they are made and read by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InsaneScatterbrain.MapGraph
{
    internal static class GlobalMap
    {
        // The map's grid: GridCount x GridCount slots of Slot cells; a room takes a slot less Margin cells of wall.
        private const int GridCount = 4, Slot = 30, Margin = 2;

        /// <summary>A map of one room per slot, each joined to the rooms beside it by an exit at a random place of their
        /// shared side; Reverse makes it inversed (the run starts at the top).</summary>
        public static object New(object settings, bool reverse)
        {
            var game = settings.GetType().Assembly;
            var roomType = game.GetType("InsaneScatterbrain.MapGraph.MapRoom");
            var exitType = roomType.GetNestedType("Exit");
            var rooms = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(roomType));
            for (int i = 0; i < GridCount * GridCount; i++)
                rooms.Add(Activator.CreateInstance(roomType, new RectInt(i % GridCount * Slot, i / GridCount * Slot, Slot - Margin, Slot - Margin)));
            for (int i = 0; i < rooms.Count; i++)
            {
                if (i % GridCount < GridCount - 1) Join(rooms[i], rooms[i + 1], true);
                if (i + GridCount < rooms.Count) Join(rooms[i], rooms[i + GridCount], false);
            }
            return Activator.CreateInstance(game.GetType("InsaneScatterbrain.MapGraph.MapData"),
                new Vector2Int(GridCount * Slot, GridCount * Slot), GridCount, Margin, rooms, reverse);

            // An exit of each room into the other: from the cell inside its own edge to the cell inside the other's.
            void Join(object a, object b, bool sideBySide)
            {
                RectInt from = Bounds(a), to = Bounds(b);
                int at = sideBySide ? UnityEngine.Random.Range(from.y, from.yMax) : UnityEngine.Random.Range(from.x, from.xMax);
                var aEdge = sideBySide ? new Vector2Int(from.xMax - 1, at) : new Vector2Int(at, from.yMax - 1);
                var bEdge = sideBySide ? new Vector2Int(to.x, at) : new Vector2Int(at, to.y);
                Exits(a).Add(Activator.CreateInstance(exitType, aEdge, bEdge, b));
                Exits(b).Add(Activator.CreateInstance(exitType, bEdge, aEdge, a));
            }
        }

        /// <summary>The map drawn one pixel a cell: the rooms the player has seen white, the rest clear.</summary>
        public static TextureData Picture(object map)
        {
            var size = (Vector2Int)Get(map, "Size");
            var colors = new Color32[size.x * size.y];
            foreach (var room in (IEnumerable)Get(map, "Rooms"))
            {
                if (!(bool)Get(room, "IsSeened")) continue;
                var bounds = Bounds(room);
                for (int y = bounds.y; y < bounds.yMax; y++)
                    for (int x = bounds.x; x < bounds.xMax; x++)
                        colors[y * size.x + x] = new Color32(255, 255, 255, 255);
            }
            return new TextureData(size.x, size.y, colors);
        }

        private static RectInt Bounds(object room) => (RectInt)Get(room, "Bounds");
        private static IList Exits(object room) => (IList)Get(room, "Exits");
        private static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);
    }
}
