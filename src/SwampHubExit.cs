/*
 * Enables the exit only for a player who owns an improvement whose first buff type equals the
 * first buff type in artifactSettings. Entering the trigger stores that player and shows the hint,
 * and leaving clears both. While a player is stored, Act runs each time their Action stream emits
 * true after its first value; a null player switches to an empty stream and ends the previous
 * listener. The exit chosen is the first one whose room's Bounds.y is lower than the current
 * room's.
 */
using System.Linq;
using InsaneScatterbrain.MapGraph;
using UnityEngine;
using UniRx;

public class SwampHubExit : Hub.HubExit
{
    [SerializeField] private Models.ArtifactSettings artifactSettings;

    public override void Start()
    {
        highlightedObject.OnTriggered
            .Where(playerState => playerState.ArtifactManager.Improvements.Any(x =>
                x.Buffs.First().GetType() == artifactSettings.Buffs.First().Type))
            .Subscribe(playerState =>
            {
                player.Value = playerState;
                hint.SetActive(true);
            })
            .AddTo(this);

        highlightedObject.OnTriggerExit
            .Subscribe(playerState =>
            {
                player.Value = null;
                hint.SetActive(false);
            }).AddTo(this);
        
        player
            .Where(playerState => playerState == null || playerState.ArtifactManager.Improvements.Any(x =>
                x.Buffs.First().GetType() == artifactSettings.Buffs.First().Type))
            .SelectManyLatest(x => x != null
                ? x.PlayerInputManager.Action.Skip(1).Where(b => b).Select(_ => x)
                : Observable.Empty<PlayerStateBehaviour>())
            .Where(x => x != null)
            .Subscribe(_ => { Act(); })
            .AddTo(this);

        exit = mapData.CurrentRoom.Exits.FirstOrDefault(x => x.ExitRoom.Bounds.y < mapData.CurrentRoom.Bounds.y);
    }
}
