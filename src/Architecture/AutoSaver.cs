/*
 * Runs three independent save timers and merges them into one stream of auto-save types. A tick
 * produces a save only after GameManager has passed itself in through SetGameManager and holds
 * loaded game data.
 */
using UnityEngine;
using System;
using UniRx;

namespace Architecture
{
    public class AutoSaver : MonoBehaviour
    {
        [SerializeField]
        private int autoSaveIntervalShortest;

        [SerializeField]
        private int autoSaveIntervalMid;

        [SerializeField]
        private int autoSaveIntervalLongest;

        [SerializeField]
        private SaveManager saveManager;

        private GameManager gameManager;

        void Start()
        {
            // Intervals are in seconds, and each save type keeps its own clock. With 60, 300 and
            // 900, the tick at 300 s emits both Auto1 and Auto2. Each save uses the last GameData
            // snapshot, not a new one. AddTo stops every timer when this component is destroyed.
            Observable.Merge(
                Observable
                    .Interval(TimeSpan.FromSeconds(autoSaveIntervalShortest))
                    .Select(_ => SaveManager.SaveType.Auto1),
                Observable
                    .Interval(TimeSpan.FromSeconds(autoSaveIntervalMid))
                    .Select(_ => SaveManager.SaveType.Auto2),
                Observable
                    .Interval(TimeSpan.FromSeconds(autoSaveIntervalLongest))
                    .Select(_ => SaveManager.SaveType.Auto3))
                .Where(_ => gameManager != null && gameManager.GameData.Value != null)
                .Subscribe(saveType =>
                {
                    saveManager.SaveAutoGameDataAsync(new SaveManager.SaveSettings(gameManager.GameData.Value, saveType));
                })
                .AddTo(this);
        }

        public void SetGameManager(GameManager gameManager)
        {
            this.gameManager = gameManager;
        }
    }
}
