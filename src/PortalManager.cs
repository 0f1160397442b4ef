/*
 * Holds three inspector-assigned portal references and receives the game manager and players
 * manager through Zenject method injection; no other behaviour is defined here.
 */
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
    private Managers.PlayersManager playersContainer;

    [Inject]
    private void Init(GameManager gameManager, Managers.PlayersManager playersContainer)
    {
        this.gameManager = gameManager;
        this.playersContainer = playersContainer;
    }
}
