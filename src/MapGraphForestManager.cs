/*
 * Adds counts for points of interest to the base forest map run and spawns enemies from the graph
 * output. Awake keeps one active instance and destroys later duplicates. Configure sets both enemy
 * percentages to the current difficulty. ConfigureMapGraph passes the counts and percentages to
 * the runner under named ids. OnGenerate reads named position arrays back to record interests and
 * chests, and spawns regular, camp and mini boss enemies, each from a random prefab of its own
 * array.
 */
using UnityEngine;
using InsaneScatterbrain.ScriptGraph;
using System.Collections.Generic;
using InsaneScatterbrain.MapGraph;

public class MapGraphForestManager : MapGraphManager
{
   public static MapGraphForestManager Instance { get; private set; }
    protected override void Awake()
    {
        base.Awake();
        // A missing, inactive or disabled instance is replaced by this one; otherwise this object
        // is destroyed.
        if (!Instance || !Instance.isActiveAndEnabled)
            Instance = this;
        else
            Destroy(gameObject);
    }

    [SerializeField]
    private int ruinsCount;
    [SerializeField]
    private int templesCount;
    [SerializeField]
    private int idolsCount;
    [SerializeField]
    private int fountainsCount;
    [SerializeField]
    private int shopsCount;
    [SerializeField]
    private EnemyStateBehaviour[] campEnemies;
    [SerializeField]
    private EnemyStateBehaviour[] miniBosses;

    /// <summary>
    /// Each id must match an input name in the graph, or SetRunner has nothing to set.
    /// </summary>
    private const string ruinsCountId = "Ruins Count";
    private const string templesCountId = "Temples Count";
    private const string idolsCountId = "Idols Count";
    private const string fountainsCountId = "Fountains Count";
    private const string shopsCountId = "Shops Count";
    private const string interestOffsetRadiusId = "Interest Offset Radius";
    private const string tentPercentId = "Tent Percent";
    private const string enemiesPercentId = "Enemies Percent";

    protected override void Configure()
    {
        base.Configure();
        // Difficulty drives both the tent share and the overall enemy share.
        enemiesHumanPercent = GameManager.Difficulty.Value;
        enemiesPercent = GameManager.Difficulty.Value;
    }
    protected override void OnGenerate(IReadOnlyDictionary<string, object> result)
    {
        // The base run is done first, so the arrays below come from the same result.
        base.OnGenerate(result);

        var campEnemies = (Vector2Int[])result["Camp Enemies"];
        var miniBosses = (Vector2Int[])result["Mini Bosses"];
        var enemies = (Vector2Int[])result["Enemies"];
        var interests = (Vector2Int[])result["Interests"];
        var chests = (Vector2Int[])result["Chests"];

        interests.ForEach(x => Interests.Add(x));
        chests.ForEach(x => Chests.Add(x));

        enemies
            .ForEach(position =>
            {
                // Random.Range with ints excludes the upper bound, giving an index from 0 to
                // Length - 1. An empty prefab array makes this indexing fail.
                var prefab = EnemiesPrefabs[Random.Range(0, EnemiesPrefabs.Length)].gameObject;
                // Each enemy starts in its default idle state.
                var entry = EnemyFactory.Create
                (
                    prefab,
                    enemiesParent,
                    new Vector3(position.x, position.y),
                    stateBehaviour => stateBehaviour.IdleStateDefault
                );
                AddEnemy(entry);
            });
        campEnemies
            .ForEach(position =>
            {
                var prefab = this.campEnemies[Random.Range(0, this.campEnemies.Length)].gameObject;
                var entry = EnemyFactory.Create
                (
                    prefab,
                    enemiesParent,
                    new Vector3(position.x, position.y),
                    stateBehaviour => stateBehaviour.IdleStateDefault
                );
                // Camp enemies are registered both as human enemies and in the general enemy list.
                AddHumanEnemy(entry);
                AddEnemy(entry);
            });
        miniBosses
            .ForEach(position =>
            {
                // Mini bosses come only from the inspector array, one random prefab per position.
                var prefab = this.miniBosses[Random.Range(0, this.miniBosses.Length)].gameObject;
                var entry = EnemyFactory.Create
                (
                    prefab,
                    enemiesParent,
                    new Vector3(position.x, position.y),
                    stateBehaviour => stateBehaviour.IdleStateDefault
                );
                AddEnemy(entry);
            });
    }

    protected override void ConfigureMapGraph()
    {
        base.ConfigureMapGraph();
        SetRunner(ruinsCountId, ruinsCount);
        SetRunner(templesCountId, templesCount);
        SetRunner(idolsCountId, idolsCount);
        SetRunner(fountainsCountId, fountainsCount);
        SetRunner(shopsCountId, shopsCount);
        // The tent percent input takes the human enemy percent set in Configure.
        SetRunner(tentPercentId, enemiesHumanPercent);
        SetRunner(interestOffsetRadiusId, interestOffsetRadius);
        SetRunner(enemiesPercentId, enemiesPercent);
    }
}
