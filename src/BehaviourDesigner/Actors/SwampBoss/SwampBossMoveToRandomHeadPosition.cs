/*
 * Tweens the boss to a randomly chosen head position over MoveTime seconds with an InOutQuad ease.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace BehaviourDesigner.Actors.SwampBoss
{
    [TaskCategory("_Actors/Swamp Boss")]
    public class SwampBossMoveToRandomHeadPosition : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private MapGraphSwampBossManager mapGraphManager;
        public SharedFloat MoveTime;

        private const float containerOffset = 0.5f;

        public override void OnStart()
        {
            // HeadPositions needs at least one entry for the random index to be valid.
            Vector2Int randomPoint = mapGraphManager.HeadPositions[Random.Range(0, mapGraphManager.HeadPositions.Length)];

            // The 0.5 offset on both axes turns the cell (3, -2) into (3.5, -1.5, 0).
            transform.DOMove(new Vector3(randomPoint.x + containerOffset, randomPoint.y + containerOffset), MoveTime.Value).SetEase(Ease.InOutQuad);
        }
    }
}
