/*
 * Sets up one procedurally generated map room. It reads the current room and saved entry point
 * from injected managers, turns them into input parameters for a script graph, runs the graph, and
 * builds the scene from the graph's result. Start calls Configure first, then ConfigureDifficulty
 * and ConfigureMapGraph, and only then runs the graph, because the later steps read the size,
 * start and exits that Configure sets. The processed result passes through OnGenerate, which
 * builds the nav mesh, places exit objects and the player, and sets up light grids before
 * OnGenerated fires. OnEnable re-places the player at the saved exit once the map has been
 * generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunkyCode;
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using UniRx;
using UnityEngine;
using Zenject;
using Architecture;
using Cinemachine;
using JetBrains.Annotations;
using Managers;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using Random = UnityEngine.Random;

public class MapGraphManager : MonoBehaviour
{
    /// <summary>
    /// Enemies tracked apart from the main enemies list; AddHumanEnemy adds to it, and an enemy's
    /// OnDied signal removes it.
    /// </summary>
    public ReactiveCollection<EnemyStateBehaviour> HumanEnemies = new ReactiveCollection<EnemyStateBehaviour>();

    public ICollection<GameObject> Players => players;

    /// <summary>
    /// Public backing list behind Players. AsignPlayerPositions appends the single cached player to
    /// it once for each spawn position.
    /// </summary>
    public readonly List<GameObject> players = new List<GameObject>();

    private readonly List<EnemyStateBehaviour> enemies = new List<EnemyStateBehaviour>();
    public ICollection<EnemyStateBehaviour> Enemies => enemies;

    private readonly Dictionary<Vector2, Sprite> interestPoint = new Dictionary<Vector2, Sprite>();

    public Dictionary<Vector2, Sprite> InterestPoint => interestPoint;

    private readonly List<Vector2> interests = new List<Vector2>();
    private readonly List<Vector2> chests = new List<Vector2>();

    public ICollection<Vector2> Interests => interests;

    public ICollection<Vector2> Chests => chests;

    private readonly List<Vector2> exitsPosition = new List<Vector2>();

    public ICollection<Vector2> ExitsPosition => exitsPosition;

    private readonly List<Vector2> groundPositions = new List<Vector2>();

    public ICollection<Vector2> GroundPositions => groundPositions;

    public Vector2Int Size => size;

    protected ScriptGraphRunner mapGraphRunner;
    protected NavMeshManager navMeshManager;
    private PlayersManager playersManager;
    /// <summary>
    /// OnValidate resets this to false every time the inspector changes.
    /// </summary>
    [SerializeField] protected bool update;
    /// <summary>
    /// Exit direction code and percent, in the same encoding as ExitData.Position. It is sent to
    /// the graph as the start parameter and picks the direction of the player's spawn offset. It
    /// comes from the inspector unless a saved exit or an inversed map changes it.
    /// </summary>
    [SerializeField] protected Vector2Int start;
    [SerializeField] protected float
        enemiesPercent;
    [SerializeField] protected float
        enemiesHumanPercent;
    [SerializeField] protected float trapsPercent = 2f;
    [SerializeField] protected int harderDifficulty = 4;
    [SerializeField] private bool needDebugIds;

    /// <summary>
    /// Exit data for the current room, appended in Configure in the order of the room's exits.
    /// OnGenerate pairs the graph's exit positions with these entries by index.
    /// </summary>
    protected List<ExitData> exits = new List<ExitData>();
    /// <summary>
    /// Room extent in grid cells, computed in Configure. It scales the map size and sets the chest
    /// count for castle rooms.
    /// </summary>
    private int xSizeInUnits;
    private int ySizeInUnits;
    protected readonly List<LocationExit> exitPrefabs = new List<LocationExit>();

    public IEnumerable<LocationExit> ExitPrefabs => exitPrefabs;

    /// <summary>
    /// Counts of each point-of-interest type in the current room, gathered in ConfigureDifficulty
    /// and passed to the graph.
    /// </summary>
    protected int alchemistsCount;
    protected int tradersCount;
    protected int coachesCount;
    protected int ultimatersCount;
    protected int enchantersCount;
    protected int sourcesCount;
    protected int campfireSmallCount;
    protected int campfireMediumCount;
    protected int questItemCount;
    [SerializeField] protected int interestOffsetRadius;
    [SerializeField] protected Transform mainParent;
    [SerializeField] protected Transform enemiesParent;
    [SerializeField] protected EnemyStateBehaviour[] EnemiesPrefabs;
    [SerializeField] protected EnemyStateBehaviour[] HarderEnemiesPrefabs;
    [SerializeField] protected LocationExit locationExitPrefab;

    /// <summary>
    /// Emits once for each processed graph result, after OnGenerate has finished building the
    /// scene.
    /// </summary>
    public Subject<Unit> OnGenerated = new Subject<Unit>();

    /// <summary>
    /// Names of graph input parameters. SetRunner only writes a value when the graph declares an
    /// input with the same name.
    /// </summary>
    protected const string exitsId = "Exits";
    protected const string startId = "Start";
    protected const string sizeId = "Size";
    protected const string trapsPercentId = "Traps Percent";
    protected const string enemiesPercentId = "Enemies Percent";
    protected const string enemiesHumanPercentId = "Human Enemies Percent";
    protected const string alchemistsCountId = "Alchemists Count";
    protected const string tradersCountId = "Traders Count";
    protected const string coachesCountId = "Coaches Count";
    protected const string ultimatersCountId = "Ultimaters Count";
    protected const string enchanterCountId = "Enchanters Count";
    protected const string sourcesCountId = "Sources Count";
    protected const string campfireSmallCountId = "Campfire Small Count";
    protected const string campfireMediumCountId = "Campfire Medium Count";
    protected const string mapDataId = "MapData";
    protected const string FillTilemapNameId = "Fill Tilemap Name";
    protected const string alchemistFillTilemapName = "Alchemist Fill";
    protected const string traderFillTilemapName = "Trader Fill";
    protected const string coacheFillTilemapName = "Blacksmith Fill";
    protected const string ultimaterFillTilemapName = "Ultimater Fill";
    protected const string enchanterFillTilemapName = "Enchanter Fill";
    protected const string sourceFillTilemapName = "Source Fill";
    protected const string ChestsCountId = "Chests Count";
    protected int chestsCount;
    protected const string POITilemapNameId = "POI Tilemap Name";
    protected const string alchemistPOITilemapName = "Alchemist POI";
    protected const string traderPOITilemapName = "Trader POI";
    protected const string coachPOITilemapName = "Coach POI";
    protected const string ultimaterPOITilemapName = "Ultimater POI";
    protected const string enchanterPOITilemapName = "Enchanter POI";
    protected const string sourcePOITilemapName = "Source POI";
    /// <summary>
    /// ConfigureMapGraph replaces a null value with an empty placeholder so the graph inputs can
    /// still be set when no map data was injected.
    /// </summary>
    [CanBeNull] protected MapData mapData;
    protected Vector2Int[] playersPositions;
    protected bool isGenerated;
    protected Vector2Int size;
    protected GameObject player;
    protected IFactory<GameObject, Transform, Vector3, GameObject> GameObjectFactory;
    protected EnemyFactory EnemyFactory;
    protected LocationManager locationManager;
    protected DayCycleManager dayCycleManager;
    protected CameraManager cameraManager;
    protected Custom.TransitionsFade transitionsFade;
    protected QuestMapInstaller questManager;
    /// <summary>
    /// Filled by TryStartCurrentQuest for quest rooms, then used directly as a graph parameter
    /// name.
    /// </summary>
    protected string questId = "";
    /// <summary>
    /// Overwritten by each matching point of interest in ConfigureDifficulty, so the last matching
    /// one wins. The value stays "None" when nothing matches.
    /// </summary>
    protected string currentFillTilemapName = "None";
    protected string currentPOITilemapName = "None";

    protected GameManager GameManager;
    protected DiContainer container;

    /// <summary>
    /// Zenject injection entry point. It stores the dependencies and caches the player's
    /// GameObject, which AsignPlayerPositions and OnEnable later move.
    /// </summary>
    [Inject]
    private void Init(IFactory<GameObject, Transform, Vector3, GameObject> gameObjectFactory,
        EnemyFactory enemyFactory,
        PlayersManager playersManager,
        MapData mapData,
        NavMeshManager navMeshManager,
        LocationManager locationManager,
        GameManager gameManager,
        DayCycleManager dayCycleManager,
        CameraManager cameraManager,
        Custom.TransitionsFade transitionsFade,
        QuestMapInstaller questManager,
        DiContainer container)
    {
        this.mapData = mapData;
        this.navMeshManager = navMeshManager;
        this.locationManager = locationManager;
        this.dayCycleManager = dayCycleManager;
        this.cameraManager = cameraManager;
        this.transitionsFade = transitionsFade;
        this.playersManager = playersManager;
        this.questManager = questManager;
        this.container = container;
        GameManager = gameManager;
        player = playersManager.Player.gameObject;
        GameObjectFactory = gameObjectFactory;
        EnemyFactory = enemyFactory;
    }

    /// <summary>
    /// Adds an enemy to the tracked list and arranges for it to be removed automatically when it
    /// enters the death state.
    /// </summary>
    protected void AddEnemy(EnemyStateBehaviour enemy)
    {
        enemies.Add(enemy);
        ObserveEnemyDeath(enemy);
    }
    
    protected void AddHumanEnemy(EnemyStateBehaviour enemy)
    {
        HumanEnemies.Add(enemy);
        
        // The subscription is tied to this component's lifetime through AddTo, so it is disposed
        // together with the manager.
        enemy.OnDied.Subscribe(_ => HumanEnemies.Remove(enemy)).AddTo(this);
    }

    /// <summary>
    /// Encodes an exit as a side code in x and a position percent along that side in y. Codes are 0
    /// for left, 1 for down, 2 for right, and 3 for everything else.
    /// </summary>
    public ExitData GetExitData(MapRoom.Exit exit, RectInt enterRoom)
    {
        // The step from the room-side cell to the outside cell gives the side. Only exact axis
        // unit vectors match the first three cases.
        Vector2 direction = exit.ExitPosition - exit.EnterPosition;
        direction = direction.normalized;
        int direvtionType;
        if (direction.x == -1)
            direvtionType = 0;
        else if (direction.x == 1)
            direvtionType = 2;
        else if (direction.y == -1)
            direvtionType = 1;
        else
            direvtionType = 3;
        // Used only as a fallback; every branch of the switch below overwrites it.
        var percent = 50;

        // Each edge coordinate is shifted by the map margin. The enter position is clamped into
        // the room rectangle so that the percent stays between 0 and 100.
        float bottom = Mathf.Clamp(exit.EnterPosition.y, enterRoom.y, enterRoom.yMax) + mapData.Margin;
        float left = Mathf.Clamp(exit.EnterPosition.x, enterRoom.x, enterRoom.xMax) + mapData.Margin;
        float top = enterRoom.yMax + mapData.Margin;
        float right = enterRoom.xMax + mapData.Margin;
        var height = enterRoom.height + mapData.Margin;
        var width = enterRoom.width + mapData.Margin;
        switch (direvtionType)
        {
            case 0:
                // Example: room y=0, height 10, margin 2, enter y=5 gives bottom 7, top 12, height
                // 12. That is 1 - 5/12 = 0.583, which truncates to 58.
                percent = (int)((1 - (top - bottom) / height) * 100);
                break;
            case 1:
                percent = (int)((1 - (right - left) / width) * 100);
                break;
            case 2:
                percent = (int)((1 - (top - bottom) / height) * 100);
                break;
            case 3:
                percent = (int)((1 - (right - left) / width) * 100);
                break;
        }
        // The direction code goes into x and the percent into y, so callers can switch on
        // Position.x.
        return new ExitData(new Vector2Int(direvtionType, percent), exit);
    }

    /// <summary>
    /// Caches the graph runner. ConfigureMapGraph and SetRunner fetch it again if this has not run
    /// yet, for example during OnValidate in the editor.
    /// </summary>
    protected virtual void Awake()
    {
        mapGraphRunner = GetComponent<ScriptGraphRunner>();
    }

    /// <summary>
    /// Builds the scene from the graph output dictionary. It expects a "Players" array and an exits
    /// array of Vector2Int under those keys, and the casts throw if either is missing or of another
    /// type.
    /// </summary>
    protected virtual void OnGenerate(IReadOnlyDictionary<string, object> result)
    {
        navMeshManager.BuildNavMesh(size);

        playersPositions = (Vector2Int[])result["Players"];
        var exitsPositions = (Vector2Int[])result[exitsId];

        // DestroyImmediate lowers childCount right away, which lets this loop end. A deferred
        // Destroy would leave the count unchanged during the loop.
        while (enemiesParent.childCount > 0)
        {
            DestroyImmediate(enemiesParent.transform.GetChild(0).gameObject);
        }

        // The i-th position from the graph is matched with exits[i], so the graph must return exit
        // positions in the same order as the array passed to it.
        exitsPositions.Enumerated()
            .ForEach(tuple =>
            {
                exitsPosition.Add(tuple.Item1);
                var exit = exits[tuple.Item2];
                var locationExit = GameObjectFactory.Create(locationExitPrefab.gameObject, mainParent,
                                new Vector3(tuple.Item1.x, tuple.Item1.y))
                           .GetComponent<LocationExit>();
                locationExit.SetExit(exit.Position, exit.Exit);
                exitPrefabs.Add(locationExit);
            });

        // Runs after the exits exist, and before isGenerated is set, which lets OnEnable start
        // repositioning the player.
        AsignPlayerPositions(playersPositions);
        isGenerated = true;
        // With no saved entry point, the current room is registered with the location manager.
        if (GameManager.StartPoint.Value == null)
            locationManager.AddRoom(mapData.CurrentRoom);

        // The light grids are sized from Size, so this needs the size computed in Configure.
        SetupLightGrids();

        dayCycleManager.StartCycle();
    }

    /// <summary>
    /// Partitions the three light types into spatial grids over the map size. Each predicate
    /// decides whether an object belongs to the given cell bounds.
    /// </summary>
    private void SetupLightGrids()
    {
        // Colliders without a sprite renderer are left out of every cell.
        DayLightCollider2D.Grid.Setup(Size.x, Size.y, 8, (dayLight, bounds) =>
        {
            var renderer = dayLight.mainShape.spriteShape.GetSpriteRenderer();
            if (renderer == null)
                return false;
            return bounds.Intersects(renderer.bounds);
        });
        LightCollider2D.Grid.Setup(Size.x, Size.y, 8, (light, bounds) =>
        {
            var renderer = light.mainShape.spriteShape.GetSpriteRenderer();
            if (renderer == null)
                return false;
            return bounds.Intersects(renderer.bounds);
        });
        LightSprite2D.Grid.Setup(Size.x, Size.y, 8, (light, bounds) =>
        {
            // Sprite lights are placed by their transform position alone, not by their bounds.
            return bounds.Contains(light.transform.position);
        });
    }

    /// <summary>
    /// Moves the one cached player to each spawn position in turn, so with several positions the
    /// last one decides where the player ends up. The same player is added to Players once per
    /// position.
    /// </summary>
    protected void AsignPlayerPositions(Vector2Int[] playerPositions)
    {
        playerPositions.ForEach(position =>
        {
            var offset = Vector2.zero;
            var offsetLength = 1.1f;
            // When a saved exit matches an exit of the saved room, it overrides the serialized
            // start direction.
            var savedExit = GameManager.StartPoint.Value;
            var exit = savedExit?.ExitRoom.Exits.FirstOrDefault(e =>
                e.EnterPosition == savedExit.ExitPosition);
            if (exit != null)
                start = GetExitData(exit, savedExit.ExitRoom.Bounds).Position;

            // The nudge points away from the exit side and into the room. For example, a code 0
            // exit on the left moves the player right by 1.1 units. A start.x outside 0–3 leaves
            // no offset.
            switch (start.x)
            {
                case 0:
                    offset = Vector2.right;
                    break;
                case 1:
                    offset = Vector2.up;
                    break;
                case 2:
                    offset = Vector2.left;
                    break;
                case 3:
                    offset = Vector2.down;
                    break;
            }

            offset *= offsetLength;
            player.transform.position = new Vector3(position.x + offset.x,
                position.y + offset.y, 0);
            Players.Add(player.gameObject);
        });
    }

    /// <summary>
    /// After generation, re-enabling the object rebuilds the light grids and moves the player next
    /// to the exit object that matches the saved exit. The method returns early when there is no
    /// saved exit or no matching exit object.
    /// </summary>
    private void OnEnable()
    {
        // Before OnGenerate has run there are no exit objects and no size to build the grids from.
        if (!isGenerated)
            return;
        SetupLightGrids();

        var savedExit = GameManager.StartPoint.Value;
        var offset = Vector2.zero;
        var offsetLength = 1.1f;
        var exit = savedExit?.ExitRoom.Exits.FirstOrDefault(e =>
            e.EnterPosition == savedExit.ExitPosition);
        if (exit == null)
            return;
        // start is updated even when no matching exit object is found below.
        start = GetExitData(exit, savedExit.ExitRoom.Bounds).Position;
        switch (start.x)
        {
            case 0:
                offset = Vector2.right;
                break;
            case 1:
                offset = Vector2.up;
                break;
            case 2:
                offset = Vector2.left;
                break;
            case 3:
                offset = Vector2.down;
                break;
        }

        offset *= offsetLength;
        // Exit objects are matched by reference to the saved room's exit instance. The first match
        // supplies the position.
        if (exitPrefabs.All(exitPrefab => exitPrefab.Exit != exit))
            return;
        var exitPosition = exitPrefabs.First(x => x.Exit == exit).transform.position;
        player.transform.position = new Vector3(exitPosition.x + offset.x,
            exitPosition.y + offset.y);
    }

    /// <summary>
    /// Computes the start direction, marks the neighbouring rooms as seen, derives the map size and
    /// collects the exit data. Later steps in Start depend on all of these.
    /// </summary>
    protected virtual void Configure()
    {
        var savedExit = GameManager.StartPoint.Value;
        if (savedExit != null)
        {
            // A saved entry point wins. Otherwise an inversed map adds 2 to the side code, which
            // swaps left with right (0↔2) and down with up (1↔3).
            var exit = savedExit?.ExitRoom.Exits.FirstOrDefault(e => e.EnterPosition == savedExit.ExitPosition);
            if (exit != null)
                start = GetExitData(exit, savedExit.ExitRoom.Bounds).Position;
        }
        else if (mapData.IsInversed)
            start += new Vector2Int(2, 0);

        var startRoom = mapData.CurrentRoom;
        // Every room reachable through an exit of the current room is marked as seen.
        foreach (var exit in startRoom.Exits)
        {
            exit.ExitRoom.SetSeened();
        }

        // Cells per room unit: 15 for castle generation and 20 otherwise.
        var gridSizeInUnits = locationManager.CurrentGenerationType == "CastleGeneration"
            ? new Vector2Int(15, 15)
            : new Vector2Int(20, 20);
        // These divisions are integer divisions, so remainders are dropped. For example, Size.x
        // 100 and GridCount 10 give a grid width of 10.
        var xGridSize = mapData.Size.x / mapData.GridCount;
        var yGridSize = mapData.Size.y / mapData.GridCount;
        // Continuing that example, a room width of 18 plus margin 2 gives 20 / 10 = 2 units. The
        // map width is then 20 × 2 = 40 outside castles.
        xSizeInUnits = (startRoom.Bounds.width + mapData.Margin) / xGridSize;
        ySizeInUnits = (startRoom.Bounds.height + mapData.Margin) / yGridSize;

        var width = gridSizeInUnits.x * xSizeInUnits;
        var height = gridSizeInUnits.y * ySizeInUnits;

        size = new Vector2Int(width, height);

        var bounds = startRoom.Bounds;
        // Appends without clearing, so exits grows if Configure runs more than once.
        foreach (var exit in startRoom.Exits)
        {
            exits.Add(GetExitData(exit, bounds));
        }
    }

    /// <summary>
    /// Players stay inactive and the virtual camera stays off while the graph is processing, which
    /// hides the construction of the map.
    /// </summary>
    protected void Start()
    {
        Configure();
        playersManager.Players.ForEach(x => { x.SetActive(false); });
        cameraManager.VirtualCamera.Value.enabled = false;
        // The subscription is set up before Run so that the OnProcessed event is not missed.
        Observable.FromEvent<IReadOnlyDictionary<string, object>>(
                action => mapGraphRunner.OnProcessed += action,
                action => mapGraphRunner.OnProcessed -= action)
            .DelayFrame(2)
            .Do(result => 
            { 
                // Two frames after processing, the camera is re-enabled and the scene is built.
                // After two more frames the fade-out plays and the players are shown again.
                cameraManager.VirtualCamera.Value.enabled = true; 
                OnGenerate(result);
                OnGenerated?.OnNext(Unit.Default);
            })
            .DelayFrame(2)
            .Subscribe(_ =>
            {
                transitionsFade.FadeOut();
                playersManager.Players.ForEach(x => {x.SetActive(true); });
            })
            .AddTo(this);
        // Difficulty and graph configuration must come before Run, because Run consumes the inputs
        // that these calls set.
        ConfigureDifficulty();
        ConfigureMapGraph();
        mapGraphRunner.Run();
    }

    /// <summary>
    /// Removes the enemy from the list the first time its state becomes exactly DeathStateAI.
    /// Subclasses of that state do not match.
    /// </summary>
    private void ObserveEnemyDeath(EnemyStateBehaviour enemy)
    {
        // States are only observed after a one-second delay, so the states reported during that
        // first second are ignored.
        var stateObservable = Observable.Timer(TimeSpan.FromSeconds(1)).SelectManyLatest(_ => enemy.CurrentState);
        stateObservable.Where(x => x?.GetType() == typeof(DeathStateAI)).Take(1)
            .Subscribe(_ =>
            {
                enemies.Remove(enemy);
            })
            .AddTo(this);
    }

    /// <summary>
    /// Removes only the first matching entry.
    /// </summary>
    public void RemoveGroundPosition(Vector2 groundPosition)
    {
        groundPositions.Remove(groundPosition);
    }

    /// <summary>
    /// In the editor, every inspector change resets the update flag, re-sorts exits and pushes the
    /// current values to the graph again.
    /// </summary>
    protected virtual void OnValidate()
    {
        update = false;
        SortExits();
        ConfigureMapGraph();
    }

    /// <summary>
    /// Sorts exits in place by side code in the order 1, 0, 2, 3. Down comes first, then left,
    /// right and up.
    /// </summary>
    private void SortExits()
    {
        var result = exits;
        // The two special cases put code 1 before code 0, and every other pair compares
        // numerically. List.Sort does not keep the order of equal codes.
        result.Sort((first, second) =>
        {
            if (first.Position.x == 0 && second.Position.x == 1)
                return 1;
            if (first.Position.x == 1 && second.Position.x == 0)
                return -1;
            return first.Position.x.CompareTo(second.Position.x);
        });
        exits = result;
    }

    /// <summary>
    /// Scales the enemy percentages by difficulty and game stage, counts the room's points of
    /// interest and campfires, and decides the chest and quest parameters.
    /// </summary>
    protected virtual void ConfigureDifficulty()
    {
        // Difficulty 1 yields a factor of 0, which leaves the percentages unchanged.
        var currentDifficulty = GameManager.Difficulty.Value - 1;
        float stageMultiplier = 1;
        if (GameManager.GameStage.ToString().Contains("2"))
            stageMultiplier = GameManager.Stage2EnemiesMultiplier;
        // Example: 10 percent at difficulty 3 with a multiplier of 1.5 becomes 10 + 10 × 2 × 1.5 =
        // 40. The fields are changed in place, so a second call would scale them again.
        if (enemiesPercent > 0)
            enemiesPercent += enemiesPercent * currentDifficulty * stageMultiplier;
        if (enemiesHumanPercent > 0)
            enemiesHumanPercent += (enemiesHumanPercent * currentDifficulty) * stageMultiplier;
        // Each point of interest of a known type increments its count and sets both tilemap names
        // for that type.
        foreach (var interestPoint in mapData.CurrentRoom.InterestPoints)
        {
            switch (interestPoint.POIType)
            {
                case POIKeyStorage.Alchemist:
                    alchemistsCount++;
                    currentFillTilemapName = alchemistFillTilemapName;
                    currentPOITilemapName = alchemistPOITilemapName;
                    break;
                case POIKeyStorage.Trader:
                    tradersCount++;
                    currentFillTilemapName = traderFillTilemapName;
                    currentPOITilemapName = traderPOITilemapName;
                    break;
                case POIKeyStorage.Coach:
                    coachesCount++;
                    currentFillTilemapName = coacheFillTilemapName;
                    currentPOITilemapName = coachPOITilemapName;
                    break;
                case POIKeyStorage.Ultimater:
                    ultimatersCount++;
                    currentFillTilemapName = ultimaterFillTilemapName;
                    currentPOITilemapName = ultimaterPOITilemapName;
                    break;
                case POIKeyStorage.Enchanter:
                    enchantersCount++;
                    currentFillTilemapName = enchanterFillTilemapName;
                    currentPOITilemapName = enchanterPOITilemapName;
                    break;
                case POIKeyStorage.Source:
                    sourcesCount++;
                    currentFillTilemapName = sourceFillTilemapName;
                    currentPOITilemapName = sourcePOITilemapName;
                    break;
                default:
                    break;
            }
        }

        // An empty castle room gets chests: two when its width and height in units add up to more
        // than 4, and one otherwise.
        if (mapData.CurrentRoom.InterestPoints.IsEmpty() && mapData.CurrentRoom.POB == null && locationManager.CurrentGenerationType == "CastleGeneration")
        {
            chestsCount = xSizeInUnits + ySizeInUnits > 4 ? 2 : 1;
        }

        // Only the small and medium campfire types are counted; all other fill types are ignored.
        foreach (var fillPoint in mapData.CurrentRoom.FillPoints)
        {
            switch (fillPoint.POFType)
            {
                case POFKeyStorage.CampfireSmall:
                    campfireSmallCount++;
                    break;
                case POFKeyStorage.CampfireMedium:
                    campfireMediumCount++;
                    break;
            }
        }

        // The quest id itself becomes the graph parameter name, and the count is sent as its
        // value.
        if (mapData.CurrentRoom.IsQuestRoom && questManager.TryStartCurrentQuest(out questId))
        {
            questItemCount++;
            SetRunner(questId, questItemCount);
        }
    }

    /// <summary>
    /// Pushes all configuration values to the graph inputs. It also works in the editor, where
    /// Configure has not yet run.
    /// </summary>
    protected virtual void ConfigureMapGraph()
    {
        if (!mapGraphRunner)
            mapGraphRunner = GetComponent<ScriptGraphRunner>();

        // A zero size is replaced with 1×1 before it is passed to the graph.
        if (size == Vector2Int.zero)
            size = Vector2Int.one;
        if (mapData == null)
            mapData = new MapData(Vector2Int.down, 0, 0, new List<MapRoom>(), false);

        // Only the encoded positions are sent, in the current order of exits.
        SetRunner(exitsId, exits.Select(exit => exit.Position).ToArray());
        SetRunner(startId, new[] {start});
        SetRunner(sizeId, size);
        SetRunner(enemiesPercentId, enemiesPercent);
        SetRunner(enemiesHumanPercentId, enemiesHumanPercent);
        SetRunner(trapsPercentId, trapsPercent);
        SetRunner(alchemistsCountId, alchemistsCount);
        SetRunner(tradersCountId, tradersCount);
        SetRunner(coachesCountId, coachesCount);
        SetRunner(ultimatersCountId, ultimatersCount);
        SetRunner(enchanterCountId, enchantersCount);
        SetRunner(sourcesCountId, sourcesCount);
        SetRunner(campfireSmallCountId, campfireSmallCount);
        SetRunner(campfireMediumCountId, campfireMediumCount);
        SetRunner(FillTilemapNameId, currentFillTilemapName);
        SetRunner(POITilemapNameId, currentPOITilemapName);
        SetRunner(ChestsCountId, chestsCount);

        // Map data is passed last, after every scalar input has been set.
        SetRunner(mapDataId, mapData);
    }

    /// <summary>
    /// Writes one graph input. Names the graph does not declare are skipped; when needDebugIds is
    /// set, a log message records the skip.
    /// </summary>
    protected void SetRunner<T>(string id, T value)
    {
        var runner = mapGraphRunner ? mapGraphRunner : GetComponent<ScriptGraphRunner>();
        if (runner.GraphProcessor.Graph.InputParameters.ContainsName(id))
            runner.SetIn(id, value);
        else if (needDebugIds)
            Debug.Log($"Map Graph doesn't contains {id}");
    }

    /// <summary>
    /// Exit descriptor pairing the side code and percent, as built by GetExitData, with the room
    /// exit it describes.
    /// </summary>
    public struct ExitData
    {
        public Vector2Int Position;
        public MapRoom.Exit Exit;

        public ExitData(Vector2Int position, MapRoom.Exit exit)
        {
            Position = position;
            Exit = exit;
        }
    }

}
