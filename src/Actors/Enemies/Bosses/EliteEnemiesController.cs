/*
 * Runs a wave fight. Once the map is generated, its exits are disabled and their fogs shown, and
 * the first entry into the start trigger begins the waves one second later. Each wave spawns
 * shielded enemies near the player and tracks them in a reactive collection. A new wave comes
 * either waveDelay seconds after the last spawn or one second after the collection empties, and
 * both paths share the progress counter. When the collection empties on the final wave, the exits
 * are re-enabled, their fogs hidden and the music switched to the battle-end state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Effects;
using Effects.Concrete;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Actors.Enemies.Bosses
{
    public class EliteEnemiesController : MonoBehaviour
    {
        [SerializeField] private int EnemiesInWaveCount;
        [SerializeField] private EnemyStateBehaviour[] EnemyPrefabs;
        [SerializeField] private int waveCount;
        [SerializeField] private float waveDelay;
        [SerializeField] private float spawnRadius;
        [SerializeField] private float safeRadius;

        [SerializeField] private GameObject StartWavesTrigger;
        [SerializeField] private MapGraphManager mapGraphManager;
        
        private Managers.PlayersManager playersManager;
        private EffectFactory effectFactory;
        private EnemyFactory enemyFactory;

        /// <summary>
        /// Holds the living enemies from the waves; a removal that empties it drives either the
        /// next wave or the ending.
        /// </summary>
        private ReactiveCollection<EnemyStateBehaviour> spawnedEnemies = new ReactiveCollection<EnemyStateBehaviour>();
        private Subject<Unit> onWaveStart = new Subject<Unit>();

        private float startWaveTime;
        private bool wavesStarted;

        private LocationExit exit;
        private Vector3[] groundTiles;
        /// <summary>
        /// Index of the current wave, advanced by both the timer path and the cleared-wave path.
        /// </summary>
        private int progress;
        private Managers.AudioManagerFmod audioManager;
        

        [Inject]
        private void Init(EnemyFactory enemyFactory, Managers.PlayersManager playersManager, EffectFactory effectFactory, Managers.AudioManagerFmod audioManager)
        {
            this.enemyFactory = enemyFactory;
            this.playersManager = playersManager;
            this.effectFactory = effectFactory;
            this.audioManager = audioManager;
        }
        
        private void Start()
        {
            FunkyCode.DayLightCollider2D.Grid.Reset();
            FunkyCode.LightCollider2D.Grid.Reset();
            FunkyCode.LightSprite2D.Grid.Reset();
            FunkyCode.Light2D.Grid.Reset();
            mapGraphManager.OnGenerated.Subscribe(_ =>
            {
                Debug.Log(mapGraphManager.ExitPrefabs.Count());
                mapGraphManager.ExitPrefabs.ForEach(x =>
                {
                    x.Fogs.ForEach(b =>
                    {
                        b.Show();
                    });
                    x.enabled = false;
                });
                
            }).AddTo(this);
            // Take(1) together with the wavesStarted check means only the first entry starts the
            // waves.
            StartWavesTrigger.OnTriggerEnter2DAsObservable().Where(_ => wavesStarted == false).Take(1).Subscribe(_ =>
            {
                onWaveStart.OnNext(Unit.Default);
                audioManager.PauseMusic(false);
            }).AddTo(this);
            onWaveStart.Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                SpawnWave();
                // This is set only after the first spawn, so the timer loop cannot run before
                // startWaveTime holds a value.
                wavesStarted = true;
            }).AddTo(this);

            Observable.EveryUpdate().Where(x => progress < waveCount && wavesStarted).Subscribe(_ =>
            {
                // Timer path, e.g. with waveCount 3: after each waveDelay, progress goes to 1 and
                // then 2 with a spawn each time, then to 3 with no spawn, which also ends this
                // loop. Each spawn resets startWaveTime, so the next wait starts over.
                if (Time.time >= startWaveTime + waveDelay)
                {
                    progress++;
                    if (progress < waveCount)
                        SpawnWave();
                }
            }).AddTo(this);
            spawnedEnemies.ObserveRemove().Where(_ => spawnedEnemies.Count == 0).Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                // Cleared-wave path, e.g. with waveCount 3: clearing at progress 1 spawns wave 2,
                // while clearing at progress 2 meets 2 + 1 >= 3 and opens the exits instead.
                if (progress + 1 >= waveCount)
                {
                    mapGraphManager.ExitPrefabs.ForEach(x =>
                    {
                        x.Fogs.ForEach(b =>
                        {
                            b.Hide();
                        });
                        x.enabled = true;
                    });
                    audioManager.ChangeMusicState("Battle_end");
                    Debug.Log("End Waves");
                    return;
                }
                progress ++;
                SpawnWave();
            }).AddTo(this);
        }


        private void TryGetGroundTiles()
        {
            // Collects the positions of Respawn-tagged colliders on the Environment layer within
            // spawnRadius of the player, keeping only those farther away than safeRadius.
            groundTiles = Physics2D.OverlapCircleAll(playersManager.Player.transform.position, spawnRadius,
                    LayerMask.GetMask("Environment"))
                .Where(x => x != null)
                .Where(x => x.gameObject.CompareTag("Respawn"))
                .Select(x => x.transform.position)
                .Where(x => Vector3.Distance(x, playersManager.Player.transform.position) > safeRadius).ToArray();
        }

        private Vector3 GetSpawnPosition()
        {
            if (groundTiles.Length > 0)
            {
                return groundTiles[Random.Range(0, groundTiles.Length)];
            }

            // Fallback when no tile qualifies: a random direction scaled to a distance between
            // safeRadius and spawnRadius around the player.
            return playersManager.Player.transform.position + MyVector
                .ToVector3(Random.insideUnitCircle.normalized)
                * Random.Range(safeRadius, spawnRadius);
        }

        private void SpawnWave()
        {
            // Restarts the timer path's countdown and recomputes the tiles around the player's
            // current position.
            startWaveTime = Time.time;
            TryGetGroundTiles();
            for (int i = 0; i < EnemiesInWaveCount; i++)
            {
                var prefab = EnemyPrefabs[Random.Range(0, EnemyPrefabs.Length)].gameObject;
                var spawnPosition = GetSpawnPosition();
                // The position is rebuilt from x and y only, so z is 0, and each enemy starts in
                // its ComingStateDefault.
                var enemy = enemyFactory.Create(prefab,
                    null,
                    new Vector3(spawnPosition.x, spawnPosition.y), x => x.ComingStateDefault);

                var shieldEffect =
                    (ShieldEffect)effectFactory.Create(typeof(ShieldEffect), 1, enemy);
                // The shield is set to the enemy's current health value.
                shieldEffect.ShieldData.Value = enemy.StatsManager.Health.Value;
                enemy.AddEffect(shieldEffect);
                
                spawnedEnemies.Add(enemy);
                
                
                // Removal on death is what feeds the cleared-wave path; the subscription is
                // disposed together with this controller.
                enemy.OnDied.Subscribe(x =>
                {
                    spawnedEnemies.Remove(enemy);
                }).AddTo(this);

            }

        }
    }
}
