/*
 * Starts a video through the assigned CutsceneStarter when the player's kill stream reports a kill
 * of a target whose ICommunicate component is SwampBossHead or SmawpBossTail.
 */
using UnityEngine;
using Zenject;
using UniRx;
using Communicate;
using Enemies.Bosses.SwampBoss;
using Managers;

public class SwampBossVideo : MonoBehaviour
{
    [SerializeField] private CutsceneStarter starter;

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        playersManager.Player.OnKill
            .Where(damage =>
            {
                    if (damage.IsKilled)
                    {
                        if (damage.RawData?.Target != null && damage.RawData.Target.GameObject.TryGetComponent<ICommunicate>(out var comp))
                        {
                            return comp is SwampBossHead || comp is SmawpBossTail;
                        }
                    }

                return false;
            })
            .Subscribe(_ => starter.StartVideo())
            .AddTo(this);
    }
}
