/*
 * Receives the UI manager, waves manager and spawn point container through Zenject injection and
 * exposes an inspector flag, spawn points, a Cinemachine target group and an enemies container;
 * Start does nothing.
 */
using Cinemachine;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

public class SpawnManager : MonoBehaviour
{
    [SerializeField] private bool spawn;

    private Transform[] spawnPoints;

    private CinemachineTargetGroup targetGroup;
    private Transform enemiesContainer;

    private UIManager uiManager;
    private WavesManager wavesManager;
    private SpawnPointsContainer spawnPointsContainer;

    [Inject]
    private void Init(UIManager uiManager, WavesManager wavesManager, SpawnPointsContainer spawnPointsContainer)
    {
        this.uiManager = uiManager;
        this.wavesManager = wavesManager;
        this.spawnPointsContainer = spawnPointsContainer;
    }

    void Start()
    {
    }
}
