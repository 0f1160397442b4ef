/*
 * Represents one exit side of a room. While the player stays in its trigger outside battle, it
 * remembers that player and shows the hint. Leaving clears both, and pressing Action with a player
 * remembered forwards that player to LocationExit.RoomExit. SetExit must supply the LocationExit
 * before any trigger fires, since the stay filter reads it.
 */
using System;
using Architecture;
using Managers;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class ExitSide : MonoBehaviour
{
    public Side SideDirection => sideDirection;

    [SerializeField] private Side sideDirection;

    [SerializeField] private ButtonHint hint;

    private PlayerInputManager playerInputManager;
    private PlayerStateBehaviour playerStateBehaviour;
    private LocationExit locationExit;

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        playerInputManager = playersManager.Player.PlayerInputManager;
    }

    private void Awake()
    {
        // Uses the stay event rather than enter, so the hint appears as soon as a battle ends even
        // if the player is already inside the trigger.
        gameObject.OnTriggerStay2DAsObservable()
            .Where(x => x.tag == "Player" && !locationExit.isBattle && enabled).Subscribe(x =>
            {
                if (x.TryGetComponent(out PlayerStateBehaviour player))
                {
                    playerStateBehaviour = player;
                    hint.SetVisible(true);
                }
            });

        gameObject.OnTriggerExit2DAsObservable()
            .Where(x => x.tag == "Player" && enabled)
            .SelectTo(false)
            .Subscribe(x =>
            {
                playerStateBehaviour = null;
                hint.SetVisible(false);
            })
            .AddTo(this);

        // Reacts only to true action values, and only while a player is remembered, so presses
        // elsewhere are ignored.
        playerInputManager.Action.Where(x => x)
            .Select(_ => playerStateBehaviour).Where(player => player != null)
            .Subscribe(player =>
            {
                Act(player);
            }).AddTo(this);

        hint.SetVisible(false);
    }

    private void Act(PlayerStateBehaviour player)
    {
        locationExit.RoomExit(player);
    }

    public void SetActive(bool status)
    {
        gameObject.SetActive(status);
    }

    public void SetExit(LocationExit exit)
    {
        locationExit = exit;
    }
}
