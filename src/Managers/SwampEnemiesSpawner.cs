/*
 * Spawns spawnCount enemies, each from a random prefab at a random map position, through the
 * injected EnemyFactory.
 */
using UnityEngine;
using Zenject;

namespace Managers
{
    public class SwampEnemiesSpawner : MonoBehaviour
    {
        [SerializeField]
        private MapGraphSwampBossManager mapGraph;
        [SerializeField]
        private EnemyStateBehaviour[] enemyPrefabs;
        [SerializeField]
        private int spawnCount;

        [Inject]
        private EnemyFactory enemyFactory;

        /// <summary>
        /// Spawn enemies
        /// </summary>
        public void SpawnEnemies()
        {
            // Picks may repeat. Both arrays must be non-empty when spawnCount is positive.
            for (int i = 0; i < spawnCount; i++)
            {
                var prefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)].gameObject;
                var position = mapGraph.EnemyPositions[Random.Range(0, mapGraph.EnemyPositions.Length)];
                // Each enemy is parented here at z 0 and starts in ComingStateDefault.
                enemyFactory.Create(prefab, transform,
                    new Vector3(position.x, position.y, 0), stateBehaviour => stateBehaviour.ComingStateDefault);
            }
        }
    }
}
