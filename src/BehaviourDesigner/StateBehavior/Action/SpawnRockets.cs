/*
 * Launches a volley of rockets at the player: one at once from this object's position, then extra
 * ones aimed at offsets around where the player stood, spaced by interval. OnStart snapshots the
 * player position, filters and shuffles the offsets and caps their number. OnUpdate then spends
 * them one at a time, pairing each with the next hand offset as its launch point. The task stays
 * Running until every kept offset is used.
 */
using System.Collections.Generic;
using System.Linq;
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using InsaneScatterbrain.Extensions;
using Managers;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]
    public class SpawnRockets : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedInt maxEnabledCount = 2;
        [SerializeField]
        private List<Vector2> additionalPositions;
        /// <summary>
        /// Launch offsets from this object, used in list order and refilled from the start once all
        /// have been used.
        /// </summary>
        [SerializeField]
        private List<Vector2> hands;
        [SerializeField]
        private SharedFloat interval;
        [SerializeField]
        private LykhoRocket lykhoRocketPrefabRadius;

        private List<Vector2> positionsToLaunch = new List<Vector2>();
        /// <summary>
        /// Not reset in OnStart, so a new volley carries on with whichever hands the previous one
        /// left unused.
        /// </summary>
        private List<Vector2> handsToLaunch = new List<Vector2>();
        private const string ignoredEdgeColliderName = "Clamp";
        private LykhoRocket.Pool pool;
        private PlayersManager playersManager;
        private Vector3 playerPosition;
        private float lastSpawnedTime;
        private int enabledCount = 0;


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoRocket.Pool>();
            playersManager = currentDiContainer.Value.Resolve<PlayersManager>();
        }

        public override TaskStatus OnUpdate()
        {
            if (positionsToLaunch.Count <= 0)
            {
                return base.OnUpdate();
            }
            // Strict comparison: with interval 0.5 and a start at t=10, the first extra rocket
            // fires on the first frame after t=10.5.
            if (Time.time > lastSpawnedTime + interval.Value)
            {
                if (handsToLaunch.IsNullOrEmpty())
                {
                    handsToLaunch = new List<Vector2>(hands);
                }
                // The offset is chosen with GetRandomElement and removed after use, so each kept
                // offset fires once.
                var positionToLaunch = positionsToLaunch.GetRandomElement();
                var handToLaunch = handsToLaunch.First();
                pool.Spawn(transform.position + handToLaunch.ToVector3(0), playerPosition + positionToLaunch.ToVector3(0));
                positionsToLaunch.Remove(positionToLaunch);
                handsToLaunch.Remove(handToLaunch);
                lastSpawnedTime = Time.time;
            }
            return TaskStatus.Running;
        }
        public override void OnStart()
        {
            playerPosition = playersManager.Player.transform.position;
            pool.Spawn(transform.position, playerPosition);
            positionsToLaunch = new List<Vector2>(additionalPositions);
            for (int i = positionsToLaunch.Count - 1; i >= 0; i--)
            {
                // Drops an offset when a circle of the rocket prefab's OverlapRadius around its
                // target point touches an EdgeCollider2D, ignoring objects named "Clamp".
                if (Physics2D.OverlapCircleAll(playerPosition + positionsToLaunch[i].ToVector3(0), lykhoRocketPrefabRadius.OverlapRadius).Where(x => x.gameObject.name != ignoredEdgeColliderName).Any(x => x.GetComponent<EdgeCollider2D>() != null))
                {
                    positionsToLaunch.RemoveAt(i);
                }
            }
            positionsToLaunch.Shuffle(new System.Random());
            // Example: 4 offsets with one blocked by an edge collider leaves 3; with
            // maxEnabledCount 2 the shuffled list is cut to its first 2.
            if (positionsToLaunch.Count > maxEnabledCount.Value)
            {
                positionsToLaunch = positionsToLaunch.Take(maxEnabledCount.Value).ToList();
            }
            // Starting the clock here puts the first extra rocket one interval after the immediate
            // shot.
            lastSpawnedTime = Time.time;
        }
    }
}
