/*
 * Exposes this object's child transforms as spawn points and keeps the whole group centred on the
 * current player every frame. The first instance to wake becomes the static Instance.
 */
using System.Linq;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class SpawnPointsContainer : MonoBehaviour
{
    public static SpawnPointsContainer Instance { get; private set; }

    public Transform[] SpawnPoints { get; private set; }

    private PlayersManager playersManager;
    
    [Inject] private void Init(PlayersManager playersManager)
    {
        this.playersManager = playersManager;
    }
    
    private void Awake()
    {
        // Later instances do not replace the first one, but they still collect their own points.
        if (Instance == null)
        {
            Instance = this;
        }

        SpawnPoints = transform.GetChildren().ToArray();

        // Frames with no player are skipped, leaving the container where it was.
        this.UpdateAsObservable().Where(_ => playersManager.Player != null)
            .Subscribe(_ => transform.position = playersManager.Player.transform.position).AddTo(this);
    }
}
