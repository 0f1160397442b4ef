/*
 * Runs a wave-defence quest around the Polkan character. Talking to Polkan plays a help dialogue,
 * and when it ends the quest gathers spawn points and fires onWaveStart, which starts the first
 * wave a second later. After that, two paths call UpdateQuest(false) and may spawn the next wave:
 * a per-frame timer that runs once WaveDelay has passed since the last wave, and a check that runs
 * when every spawned enemy has died. Once Progress reaches Requested after the field is cleared,
 * Polkan is rescued, a gratitude dialogue plays, and the quest completes and drops amber. Every
 * subscription is added to the quest's disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Localization;
using Managers;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public class DefendPolkanQuest : Quests.Quest<DefendPolkanQuest.Settings, DefendPolkanQuest.Data>
{
    [Serializable] public class Settings : Quests.Settings
    {
        /// <summary>
        /// Number of enemies SpawnWave creates on each call.
        /// </summary>
        public int            EnemiesInWaveCount;
        public EnemyStateBehaviour[] EnemyPrefabs;
        /// <summary>
        /// Radius searches around Polkan for spawn tiles; tiles no farther than SafeRadius from
        /// Polkan are dropped, so enemies never spawn right beside him.
        /// </summary>
        public float          Radius;
        public float          SafeRadius;
        /// <summary>
        /// Seconds after a wave's start before the per-frame check advances the quest and spawns
        /// another wave, even if enemies are still alive.
        /// </summary>
        public float          WaveDelay;
    }

    [Serializable] public class Data : Quests.ResettableData
    {
        /// <summary>
        /// Set the first time Apply runs, so MapGraphInputId is handed out only once across resets.
        /// </summary>
        public bool PolkanWasShowed;
    }

    private PlayerStateBehaviour player;
    private EnemyFactory         enemyFactory;
    private QuestablePolkan      polkan;
    /// <summary>
    /// Enemies still alive; OnDied removes them, and the remove stream checks for an empty
    /// collection to decide that a wave has been cleared.
    /// </summary>
    private ReactiveCollection<EnemyStateBehaviour> spawnedEnemies = new();
    /// <summary>
    /// Spawn positions, computed once when the help dialogue ends; SpawnWave reads them, so it must
    /// not run before that.
    /// </summary>
    private Vector3[]            groundTiles;
    /// <summary>
    /// Time.time at the last SpawnWave call, used as the base for the WaveDelay check.
    /// </summary>
    private float                startWaveTime;
    private bool                 wavesStarted;
    private Quests.QuestManager questManager;
    /// <summary>
    /// Fired when the help dialogue ends, and drives the delayed first wave.
    /// </summary>
    private Subject<Unit> onWaveStart = new();
    private DialogueController dialogueController;
    private IObservable<bool> onTime;

    public string[] LocalizatonKeyHelp;
    public string[] LocalizatonGratitudeKey;

    public DefendPolkanQuest(Quests.QuestManager questManager, Settings settings, Data questData, DialogueController dialogueController) : base(settings, questData)
    {
        this.dialogueController = dialogueController;
        this.questManager = questManager;
        this.onTime = Observable.Timer(TimeSpan.FromSeconds(3)).SelectTo(true);
    }

    protected override void GetDialoguesKeys()
    {
        LocalizatonKeyHelp        = GetKeys("DefendPolkanQuest/Dialogue/Help");
        LocalizatonGratitudeKey   = GetKeys("DefendPolkanQuest/Dialogue/Gratitude");
        base.GetDialoguesKeys();
    }

    public override void Apply(PlayersManager playersManager)
    {
        // The base call must come first, because the fields below rely on state it sets up.
        base.Apply(playersManager);

        player       = playersManager.Player;
        // Reset on each Apply, so a fresh interaction with Polkan replays the help dialogue until
        // a wave has actually spawned.
        wavesStarted = false;
        ResettableQuestData.MapGraphInputId = "";
        
        if (!ResettableQuestData.PolkanWasShowed)
        {
            ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
            ResettableQuestData.PolkanWasShowed = true;
        }

        // Ignores Polkan interactions once the quest is completed. The help dialogue only starts
        // while no wave has spawned.
        player.OnObjectAction.Where(x => x is QuestablePolkan).Select(x => x as QuestablePolkan)
              .Where(_ => !questManager.QuestIsCompleted(GetType())).Subscribe(polkan =>
              {
                  this.polkan = polkan;

                  if (!wavesStarted)
                  {
                      dialogueController.StartDialogue(CreateDialogue(LocalizatonKeyHelp.GetRandomElement()), polkan.DiapogueTextPosition, player, () =>
                      {
                          enemyFactory    = polkan.EnemyFactory;
                          groundTiles     = Physics2D.OverlapCircleAll(polkan.transform.position, QuestSettings.Radius, LayerMask.GetMask("Environment")).Where(x => x.gameObject.CompareTag("Respawn")).Select(x => x.transform.position)
                                                      .Where(x => Vector3.Distance(x, polkan.transform.position) > QuestSettings.SafeRadius).ToArray();
                          onWaveStart.OnNext(Unit.Default);
                          polkan.StartRescue();
                      });
                      // Disabled as soon as the dialogue starts, not when it ends, so Polkan can't
                      // be triggered again during it.
                      polkan.EnableInteract(false);
                  }

              }).AddTo(disposable);
        
        // The one-second delay means wavesStarted stays false until the first enemies exist, so
        // neither the timer nor the empty-collection check acts early.
        onWaveStart.Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            SpawnWave();
            wavesStarted = true;
            
        }).AddTo(disposable);
        
        Observable.EveryUpdate()
                  .Where(x => ResettableQuestData.Progress < QuestSettings.Requested && wavesStarted)
                  .Subscribe(_ =>
        {
            // For example, with WaveDelay 20 and a wave started at 100 s, this fires at 120 s or
            // later. SpawnWave then resets startWaveTime, so it fires only once per wave.
            if (Time.time >= startWaveTime + QuestSettings.WaveDelay)
            {
                UpdateQuest(false);

                if (ResettableQuestData.Progress < QuestSettings.Requested)
                {
                    SpawnWave();
                }
            }
        }).AddTo(disposable);

        // Runs only when the last enemy is removed, then waits a second and advances the quest
        // before deciding between finishing and another wave.
        spawnedEnemies.ObserveRemove().Where(_ => spawnedEnemies.Count == 0).Delay(TimeSpan.FromSeconds(1)).Do(_ =>
        {
            UpdateQuest(false);
        }).Subscribe(_ =>
        {
            if (ResettableQuestData.Progress >= QuestSettings.Requested)
            {
                this.polkan.RescuePolkan(true);
                dialogueController.StartDialogue(CreateDialogue(LocalizatonGratitudeKey.GetRandomElement()), this.polkan.DiapogueTextPosition, player, () =>
                {
                    CompleteQuest();
                    // Throws the amber toward the player: with Polkan at (0,0) and the player at
                    // (3,4), the direction is (3,4).
                    DropAmber(this.polkan.transform, (Vector2)player.transform.position - (Vector2)this.polkan.transform.position);
                });
            }
            else
            {
                SpawnWave();   
            }
        }).AddTo(disposable);
    }
    
    private Queue<Phrase> CreateDialogue(string phrase)
    {
        Queue<Phrase> phrases = new();
        // Emits true after six seconds and is passed as the phrase's second argument.
        IObservable<bool> beforeSkip = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        // The text is looked up when the phrase asks for it, not when the dialogue is built.
        Phrase sentence = new(() => Architecture.LocalizationManager.GetText(phrase), beforeSkip, null);
        phrases.Enqueue(sentence);
        return phrases;
    }

    private void SpawnWave()
    {
        startWaveTime = Time.time;

        for (int i = 0; i < QuestSettings.EnemiesInWaveCount; i++)
        {
            // Random.Range with ints excludes its upper bound, so the index covers every prefab
            // and every ground tile.
            GameObject enemyToSpawn         = QuestSettings.EnemyPrefabs[Random.Range(0, QuestSettings.EnemyPrefabs.Length)].gameObject;
            Vector3    groundVectorToSpawn  = groundTiles[Random.Range(0, groundTiles.Length)];
            // z is forced to 0 so enemies sit on the 2D plane whatever height the tile has.
            EnemyStateBehaviour enemy       = enemyFactory.Create(enemyToSpawn, polkan.transform, new Vector3(groundVectorToSpawn.x, groundVectorToSpawn.y, 0), stateBehaviour => stateBehaviour.ComingStateDefault);
            
            spawnedEnemies.Add(enemy);
            // Removing an enemy on death feeds the ObserveRemove pipeline in Apply.
            enemy.OnDied.Subscribe(x => { spawnedEnemies.Remove(enemy); }).AddTo(disposable);
        }
    }
}
