/*
 * Lays out a swamp boss arena from map graph output. Before generation, Configure fills the exits
 * list and the start point from the current room and any saved start point, and ConfigureMapGraph
 * passes exits, start, size and map data to the runner. After generation, OnGenerate reads named
 * position arrays from the result dictionary. It places players and, if CreateExit is set, an
 * exit. It then stores enemy, head, tile and tail positions in public arrays for other code to
 * read. Size sets both the runner's map size and the nav mesh bounds.
 */
using DG.Tweening;
using InsaneScatterbrain.MapGraph;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapGraphSwampBossManager : MapGraphManager
{
    [field: SerializeField] public Vector2Int Size { get; private set; }
    [field: SerializeField] public List<Vector2Int> Exits { get; private set; }
    [field: SerializeField] public bool CreateExit { get; private set; }
    [field: SerializeField] public Vector2Int Exit { get; private set; }
    public Vector2Int[] TailPositions { get; private set; }
    public Vector2Int[] EnemyPositions { get; private set; }
    public Vector2Int[] HeadPositions { get; private set; }
    public Vector2Int[] TilesPositions { get; private set; }

    protected override void OnGenerate(IReadOnlyDictionary<string, object> result)
    {
        size = Size;
        // The nav mesh is baked over the rectangle from (0,0) to Size before anything is placed.
        navMeshManager.BuildNavMesh(Size);

        playersPositions = (Vector2Int[])result["Players"];
        var exitsPositions = (Vector2Int[])result[exitsId];
        playersPositions.ForEach(position =>
        {
            player.transform.position = new Vector3(position.x, position.y);
            Players.Add(player.gameObject);
        });

        playersPositions = (Vector2Int[])result["Players"];
        var enemiesPositions = (Vector2Int[])result["Enemies"];
        var shallowPositions = (Vector2Int[])result["Shallow Points"];
        var headPositions = (Vector2Int[])result["Head Points"];
        var tailRightPositions = (Vector2Int[])result["Tail Right Points"];
        var tailLeftPositions = (Vector2Int[])result["Tail Left Points"];
        var tailTopPositions = (Vector2Int[])result["Tail Top Points"];
        var tailBottomPositions = (Vector2Int[])result["Tail Bottom Points"];

        if (CreateExit)
        {
            // Last throws on an empty exits array, and First below throws if no exit has x equal
            // to 3, so CreateExit needs both to exist.
            var last = exitsPositions.Last();
            var exit = exits.First(x => x.Position.x == 3);
            var exitPrefab = GameObjectFactory.Create(locationExitPrefab.gameObject, mainParent, new Vector3(last.x, last.y));
            var exitInstance = exitPrefab.GetComponent<LocationExit>();
            exitInstance.SetExit(exit.Position, exit.Exit);
            exitPrefabs.Add(exitInstance);
        }

        if (result.ContainsKey("Ground"))
        {
            ((Vector2Int[])result["Ground"]).ForEach(x => GroundPositions.Add(x));
        }

        EnemyPositions = enemiesPositions;
        HeadPositions = headPositions;
        // Enemy positions come first, then shallow points, so the enemy tiles fill the first
        // EnemyPositions.Length entries.
        TilesPositions = enemiesPositions.Concat(shallowPositions).ToArray();
        // Tail points are merged in the order right, left, top, bottom.
        TailPositions = tailRightPositions.Concat(tailLeftPositions).Concat(tailTopPositions).Concat(tailBottomPositions).ToArray();

        AsignPlayerPositions(playersPositions);

        isGenerated = true;
    }

    protected override void OnValidate()
    {
        // Passes the inspector Exits list to the runner under exitsId.
        SetRunner(exitsId, Exits.ToArray());
    }

    protected override void Configure()
    {
        var savedExit = GameManager.StartPoint.Value;
        if (savedExit is not null)
        {
            // Finds the exit in the room the player came from whose EnterPosition matches the
            // saved ExitPosition, and uses it as the spawn point here.
            var otherExit = savedExit.ExitRoom.Exits.FirstOrDefault(e => e.EnterPosition == savedExit.ExitPosition);
            if (otherExit is not null)
            {
                start = GetExitData(otherExit, savedExit.ExitRoom.Bounds).Position;
            }
        }

        var mapRoom = mapData.CurrentRoom;
        foreach (var e in mapRoom.Exits)
        {
            // Every room this room connects to is marked as seen before the level is built.
            e.ExitRoom.SetSeened();
        }
        var bounds = mapRoom.Bounds;

        foreach (var e in mapRoom.Exits)
        {
            exits.Add(GetExitData(e, bounds));
        }
        foreach (var e in Exits)
        {
            // Inspector exits get no linked exit data, only a position.
            exits.Add(new ExitData(e, null));
        }
    }

    protected override void ConfigureMapGraph()
    {
        if (!mapGraphRunner)
        {
            mapGraphRunner = GetComponent<InsaneScatterbrain.ScriptGraph.ScriptGraphRunner>();
        }

        // A zero size becomes (1,1), so the runner never receives an empty map.
        if (Size == Vector2Int.zero)
        {
            Size = Vector2Int.one;
        }

        if (mapData is null)
        {
            // An empty placeholder map is used when no map data was supplied.
            mapData = new MapData(Vector2Int.down, 0, 0, new List<MapRoom>(), false);
        }

        // Sends the exits list filled by Configure to the runner.
        SetRunner(exitsId, exits.Select(exit => exit.Position).ToArray());
        SetRunner(startId, new[] { start });
        SetRunner(sizeId, Size);
        SetRunner(mapDataId, mapData);
    }
}
