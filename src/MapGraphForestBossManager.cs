/*
 * Runs the map graph for a boss map of inspector-set Size with a single exit at the inspector Exit
 * position. Configure takes the start from the saved exit when its room has an exit at that
 * position, and adds the one exit entry. ConfigureMapGraph passes exits, start, size and map data
 * to the runner. OnGenerate builds the nav mesh, places the player at the graph's player
 * positions, and spawns a location exit at each exit position.
 */
using InsaneScatterbrain.ScriptGraph;
using InsaneScatterbrain.MapGraph;
using UnityEngine;
using System.Linq;

public class MapGraphForestBossManager : MapGraphManager
{
    [field: SerializeField]
    public Vector2Int Size { get; private set; }
    [field: SerializeField]
    public Vector2Int Exit { get; private set; }


    protected override void OnGenerate(System.Collections.Generic.IReadOnlyDictionary<string, object> result)
    {

        size = Size;
        navMeshManager.BuildNavMesh(Size);
        var positions = (Vector2Int[])result[exitsId];
        playersPositions = (Vector2Int[])result["Players"];
        // The same player object is moved to each position in turn and added once per position, so
        // it ends at the last one.
        playersPositions.ForEach(position =>
        {
            player.transform.position = new Vector3(position.x, position.y, 0);
            Players.Add(player.gameObject);
        });

        positions.Enumerated().ForEach(tuple =>
        {
            // Positions are paired with exits by index, so the graph must return no more positions
            // than there are exits.
            var exit = exits[tuple.index];
            var obj = GameObjectFactory.Create(locationExitPrefab.gameObject, mainParent, new Vector3(tuple.item.x, tuple.item.y));
            var exitComponent = obj.GetComponent<LocationExit>();
            exitComponent.SetExit(exit.Position, exit.Exit);
            exitPrefabs.Add(exitComponent);
        });

        AsignPlayerPositions(playersPositions);

        isGenerated = true;
    }

    protected override void OnValidate()
    {
        size = Size;
        base.OnValidate();
    }

    protected override void Configure()
    {
        var savedExit = GameManager.StartPoint.Value;
        if (savedExit != null)
        {
            MapRoom.Exit exit = savedExit.ExitRoom
                                         .Exits
                                         .FirstOrDefault(e => e.EnterPosition == savedExit.ExitPosition);
            if (exit != null)
                start = GetExitData(exit, savedExit.ExitRoom.Bounds).Position;
        }
        exits.Add(new ExitData(Exit, null));
    }
    protected override void ConfigureMapGraph()
    {
        if (!mapGraphRunner)
            mapGraphRunner = GetComponent<ScriptGraphRunner>();

        // A zero size is replaced by one by one before it reaches the runner.
        if (Size == Vector2Int.zero)
            Size = Vector2Int.one;

        // Without saved map data a default is built, with direction down and zero values.
        if (mapData == null)
            mapData = new MapData(Vector2Int.down, 0, 0, new(), false);

        SetRunner(exitsId, exits.Select(exit => exit.Position).ToArray());
        SetRunner(startId, new Vector2Int[] { start });
        SetRunner(sizeId, Size);
        SetRunner(mapDataId, mapData);
    }
}
