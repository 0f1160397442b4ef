/*
 * Builds a day of enemy waves for the current scene. On the boss scene the day holds only the
 * first serialized bear wave. Elsewhere it creates new empty waves whose difficulty comes from the
 * game's difficulty level.
 */
using System.Linq;
using Architecture;
using Managers;
using UnityEngine;
using Zenject;

public class WavesManager : MonoBehaviour {
  [SerializeField] private Wave[] bearWaves;

  private GameManager gameManager;

  [Inject]
  private void Init(GameManager gameManager) {
    this.gameManager = gameManager;
  }

  public WaveDay Generate() {
    int locationLevel = gameManager.Difficulty.Value;
    int waveCount = 1;
    // With difficulty 3 and one wave, the result is one wave with difficult 3. On the boss scene,
    // First throws when bearWaves is empty.
    var waves = gameManager.CurrentScene == "ForestBossLocation"
      ? new System.Collections.Generic.List<Wave>() { bearWaves.First() }
      : Enumerable.Range(0, waveCount).Select(x => {
        Wave wave = ScriptableObject.CreateInstance<Wave>();
        wave.difficult = locationLevel + x;
        wave.enemType = EntityTypes.EnemyTypes;
        wave.Enemies = new System.Collections.Generic.List<Wave.Enemy>();
        return wave;
      }).ToList();

    WaveDay generated = ScriptableObject.CreateInstance<WaveDay>();
    generated.Waves = waves;

    return generated;
  }
}
