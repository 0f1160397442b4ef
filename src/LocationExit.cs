/*
 * Controls one room exit. It hides the exit and shows fog while living enemies are near, shows the
 * exit while the player stands in it, and moves the player on when it is used. SetExit must run
 * before the player reaches the trigger, because it picks the side exit and fog group that
 * ShowExit and the battle check use. Once per second, the component looks for colliders on the
 * Enemy or GhostEnemy layers within 10 units, other than a TugarinsPechenegGhost, whose health is
 * above 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Custom;
using Managers;
using UI.General;
using UnityEngine;
using DG.Tweening;
using InsaneScatterbrain.MapGraph;
using Models;
using UniRx;
using UniRx.Triggers;
using Zenject;
using Sequence = DG.Tweening.Sequence;
using Random = UnityEngine.Random;

public class LocationExit : MonoBehaviour
{
	[SerializeField] private float coolDown = 1f;
    [SerializeField] private GameObject[] fogGroups;
    [SerializeField] private ExitSide[] sideExits;
    
    private float fightRadius = 10f;
    public InsaneScatterbrain.MapGraph.MapRoom.Exit Exit;
    private List<Fog> fogs = new List<Fog>();

    private ExitSide currentExit;
    private PlayerStateBehaviour playerStateBehaviour;
    private PlayerInputManager playerInputManager;
    private AudioManagerFmod audioManager;
    private ButtonHint buttonHint;
    private LocationManager locationManager;
    private GameManager gameManager;
    private MapData mapData;
    public List<Fog> Fogs => fogs;
    public bool isBattle { get; private set; }

    [Inject]
    private void Init(PlayersManager playersManager, LocationManager locationManager, GameManager gameManager, AudioManagerFmod audioManager, MapData mapData)
    {
        this.gameManager = gameManager;
        this.mapData = mapData;
        this.audioManager = audioManager;
        this.locationManager = locationManager;
        
        playerInputManager = playersManager.Player.PlayerInputManager;
    }

    private void Awake()
    {
        // All side exits start hidden, and SetExit later picks the one that will be shown.
        sideExits.ForEach(x => x.SetActive(false));
    }

    private void Start()
    {
        Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => gameObject.activeInHierarchy && enabled).Subscribe(_ =>
        {
            // The null-conditionals count a collider without StateBehaviour, stats or health as
            // dead, because comparing null with 0 is false.
            bool any = Physics2D.OverlapCircleAll(transform.position, fightRadius, LayerMask.GetMask("Enemy", "GhostEnemy"))
                .Where(x => x.gameObject.GetComponent<TugarinsPechenegGhost>() == null).Any(e => e.gameObject.GetComponent<StateBehaviour>()?.StatsManager?.Health?.Value > 0);
            
            if (any)
            {
                fogs.ForEach(fog => { fog.Show(); });
                isBattle = true;
                // Hiding the exit during battle keeps it closed even while the player stands in
                // it.
                ShowExit(false);
            }
            else
            {
                fogs.ForEach(fog => { fog.Hide(); });
                isBattle = false;
            }
        }).AddTo(this);

        // Stay events show the exit only outside battle. Exit events hide it regardless, so
        // leaving the trigger always closes it.
        gameObject.OnTriggerStay2DAsObservable().Where(x => x.tag == "Player" && !isBattle).SelectTo(true)
            .Merge(gameObject.OnTriggerExit2DAsObservable().Where(x => x.tag == "Player").SelectTo(false))
            .Subscribe(ShowExit).AddTo(this);
    }

    private void ShowExit(bool status)
    {
        currentExit.SetActive(status);
    }

    public void SetExit(Vector2Int position, MapRoom.Exit exit)
    {
        Exit = exit;
        // The side exit is matched by casting SideDirection to int and comparing it with
        // position.x. First throws if no side exit matches.
        currentExit = sideExits.First(x => (int)x.SideDirection == position.x);
        currentExit.SetExit(this);
        fogs.Clear();
        // The fog group is the first whose name contains the Side enum name for position.x.
        Transform fog = fogGroups.First(x => x.name.Contains(Enum.GetName(typeof(Side), position.x) ?? "")).transform;
        fog.gameObject.SetActive(true);
        for (int i = 0; i < fog.childCount; i++)
        {
            for (int j = 0; j < fog.childCount; j++)
            {
                Fog f = fog.GetChild(j).GetComponent<Fog>();
                f.Hide();
                fogs.Add(f);
            }
        }
    }
    
    public void RoomExit(PlayerStateBehaviour actor)
    {
        void GoToLocation(GameStage gameStage, string location)
        {
            gameManager.GameStage = gameStage;
            audioManager.StopAllMusic(false);
            locationManager.RestartTo(location, false);
        }

        // Elite and boss rooms leave to a fixed location and skip the cooldown check. For example,
        // ForestBossLocation returns to ForestBase in stage Forest2. Every other generation type
        // falls through to the room-to-room change.
        switch (locationManager.CurrentGenerationType)
        {
            case "ForestEliteLocation":
                GoToLocation(GameStage.Forest2, "ForestGeneration");
                return;
            case "ForestBossLocation":
                GoToLocation(GameStage.Forest2, "ForestBase");
                return;
            case "SwampEliteLocation":
                GoToLocation(GameStage.Swamp2, "SwampGeneration");
                return;
            case "SwampBossLocation":
                GoToLocation(GameStage.Swamp2, "SwampBase");
                return;
            case "WastelandEliteLocation":
                GoToLocation(GameStage.Wasteland2, "WastelandGeneration");
                return;
            case "WastelandBossLocation":
                GoToLocation(GameStage.Wasteland2, "WastelandBase");
                return;
            case "CastleEliteLocation":
                GoToLocation(GameStage.Castle2, "CastleGeneration");
                return;
        }
        // Uses within coolDown seconds of the last level change are ignored. With coolDown 1 and a
        // change at 10.0 s, uses before 11.0 s do nothing.
        if (gameManager.LastChangeLevelTime + coolDown > Time.time) return;

        // The entry exit and current room are set before ChangeLevel runs. The new room is marked
        // visited only after the change.
        gameManager.StartPoint.Value = Exit;
        
        mapData.CurrentRoom = Exit.ExitRoom;
        
        gameManager.ChangeLevel(Exit.ExitRoom);

        mapData.CurrentRoom.SetVisited();
    }
}
