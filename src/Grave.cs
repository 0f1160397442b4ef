/*
 * Spawns one enemy at the grave once the map graph has been generated. First() limits this to the
 * first generation event, and the subscription is tied to this object's lifetime.
 */
using Architecture;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class Grave : MonoBehaviour
{
    [SerializeField] private EnemyStateBehaviour[] EnemyPrefabs;

    private EnemyFactory enemyFactory;
    private MapGraphManager mapGraphManager;

    [Inject]
    private void Init(EnemyFactory enemyFactory, MapGraphManager mapGraphManager)
    {
        this.enemyFactory = enemyFactory;
        this.mapGraphManager = mapGraphManager;
    }

    private void Start()
    {
        mapGraphManager.OnGenerated.First().Subscribe(_ =>
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1
            // can be picked.
            GameObject enemy = EnemyPrefabs[Random.Range(0, EnemyPrefabs.Length)].gameObject;


            Vector3 pos = transform.position;
            enemyFactory.Create(enemy, null, new Vector3(pos.x, pos.y, 0), (stateBehaviour) => stateBehaviour.IdleStateDefault);
        }).AddTo(this);
    }
}
