using Architecture;
using UniRx;
using UnityEngine;
using Zenject;

public class PortalManager : MonoBehaviour
{
    [SerializeField] private Portal forestPortal;
    [SerializeField] private Portal swampPortal;
    [SerializeField] private Portal gravelandPortal;

    private GameManager gameManager;
    private PlayersContainer playersContainer;

    [Inject]
    private void Init(GameManager gameManager, PlayersContainer playersContainer)
    {
        this.gameManager = gameManager;
        this.playersContainer = playersContainer;
    }
}
