/*
 * Tracks the active main quest and the active side quest, and records which quest IDs are done,
 * reacting to game events through UniRx subscriptions made in Init. Load restores saved progress
 * and emits onLoad, which pairs with OnUILoaded to start the main quest. Load then settles
 * StartStage: a saved quest from a different stage is failed, while a matching stage and
 * generation offers a random unfinished quest. Location loads cancel and re-apply active quests,
 * player death and failure clear the current quest, and completions are recorded and trigger
 * SaveAsync. SavePermanent and SaveResetable export this state for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Custom;
using DG.Tweening;
using Managers;
using Models;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;

namespace Quests
{
    public class QuestManager : IDisposable
    {
        QuestFactory questFactory;

        public GameStage CurrentStage;
        private LocationManager _locationManager;
        private PlayersManager _playersManager;
        private QuestSettingAsset questSettingAsset;
        public QuestSettingAsset QuestSettingAsset => questSettingAsset;
        private TransitionsFade transitionsFade;
        private GameManager _gameManager;

        /// <summary>
        /// IDs counted as done in the current cycle; CheckAllQuestComplete removes them one at a
        /// time to reopen quests, and ClearCompleted empties the list.
        /// </summary>
        private List<string> completedQuests = new List<string>();
        /// <summary>
        /// Only ever grows and holds each ID once; AllQuestsCompleted() compares it against
        /// allQuests.
        /// </summary>
        private List<string> completedQuestsPermanent = new List<string>();
        /// <summary>
        /// Filled once by GetAllQuests in the constructor.
        /// </summary>
        private List<string> allQuests = new List<string>();
        /// <summary>
        /// Keyed by CompleteScene; holds the IDs already reopened in that scene's current rotation
        /// cycle.
        /// </summary>
        public Dictionary<string, List<string>> deletedQuests = new Dictionary<string, List<string>>();

        public readonly ReactiveProperty<IMission> CurrentQuest = new ReactiveProperty<IMission>();
        public readonly ReactiveProperty<IMission> MainQuest = new ReactiveProperty<IMission>();
        /// <summary>
        /// Compared as a string against CurrentStage.ToString() in Load.
        /// </summary>
        public string StartStage = "";
        CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// Last resettable save passed to Load; GetRandomStage reads its GameStage.
        /// </summary>
        private ResettableData resettableData = new ResettableData();
        private Subject<ResettableData> failOldQuest = new Subject<ResettableData>();
        Subject<ResettableData> onLoad = new Subject<ResettableData>();
        

        public Subject<Unit> OnUILoaded = new Subject<Unit>();
        
        public QuestManager(QuestFactory questFactory, LocationManager locationManager, PlayersManager playersManager, GameManager gameManager)
        {
            this.questFactory = questFactory;
            this._locationManager = locationManager;
            this._playersManager = playersManager;
            _gameManager = gameManager;
            
            Init();
            GetAllQuests();
        }

        private void Init()
        {
            IObservable<Unit> onLocalizationChanged =
                Observable.FromEvent(
                    x => Lean.Localization.LeanLocalization.OnLocalizationChanged += x,
                    x => Lean.Localization.LeanLocalization.OnLocalizationChanged -= x);

            // Zip pairs the nth load with the nth OnUILoaded, so the main quest starts only after
            // both have fired; whichever arrives first waits in Zip's queue.
            onLoad
                .Zip(OnUILoaded,
                    (data, _)=>  data)
                .Subscribe(data =>
                {
                    StartMainQuest(data);
                    CheckAllQuestComplete(_locationManager.CurrentGenerationType);
                }).AddTo(disposable);
            
            // A new load re-applies the main quest at once, while a visited load waits for the
            // next localization change; SelectManyLatest drops a pending wait when another visited
            // load arrives.
            _locationManager.OnNewLoad
                 .Where(_ => MainQuest.Value != null)
                 .Select(_ => Unit.Default)
                 .Merge(
                 _locationManager.OnVisitedLoad
                     .Where(_ => MainQuest.Value != null)
                     .SelectManyLatest(_ => onLocalizationChanged.Take(1))
                     .Select(_ => Unit.Default))
                 .Subscribe(_ =>
                 {
                     MainQuest.Value.Cancel();
                     MainQuest.Value.Apply(_playersManager);
                 })
                 .AddTo(disposable);
            
            // SelectManyLatest listens only to the quest currently held, so completion of a
            // replaced main quest is ignored.
            MainQuest
                .Where(x=> x != null)
                .SelectManyLatest(x=>x.OnCompleted)
                .Subscribe(_ =>
                {
                    MainQuest.Value = null;
                    _gameManager.SaveAsync(false);
                })
                .AddTo(disposable);
            
            // The ID goes into completedQuests without a duplicate check, while the permanent list
            // stays deduplicated; CurrentQuest itself is not cleared here.
            CurrentQuest
                .Where(x=> x != null)
                .SelectManyLatest(x=>x.OnCompleted)
                .Subscribe(id =>
                {
                    completedQuests.Add(id);
                    if (!completedQuestsPermanent.Contains(id))
                    {
                        completedQuestsPermanent.Add(id);
                    }
                    _gameManager.SaveAsync(false);
                })
                .AddTo(disposable);
            
            // After two seconds this clears whatever quest is current at that moment.
            CurrentQuest
                .Where(x=> x != null)
                .SelectManyLatest(x=>x.OnFailed)
                .Delay(TimeSpan.FromSeconds(2f))
                .Subscribe(_ => CurrentQuest.Value = null)
                .AddTo(disposable);

            // Same re-apply logic as for the main quest, but only for a side quest that has
            // already started.
            _locationManager.OnNewLoad
                .Where(_ => CurrentQuest.Value != null && CurrentQuest.Value.ResettableData.IsStarted)
                .Select(_=>Unit.Default)
                .Merge(
                _locationManager.OnVisitedLoad
                    .Where(_ => CurrentQuest.Value != null && CurrentQuest.Value.ResettableData.IsStarted)
                   .SelectManyLatest(_ => onLocalizationChanged.Take(1))
                   .Select(_ => Unit.Default))
                .Subscribe(_ =>
                {
                    CurrentQuest.Value.Cancel();
                    CurrentQuest.Value.Apply(_playersManager);
                })
                .AddTo(disposable);
            
            // A saved side quest that is not already completed is rebuilt from its data, failed,
            // cancelled and dropped. It still waits for UI through its own Zip queue, separate
            // from the onLoad pairing.
            failOldQuest
                .Where(resettable=> resettable.CurrentQuests.Length > 0 && !completedQuests.Contains(resettable.CurrentQuests.First().ID))
                .Zip(OnUILoaded,
                    (data, _)=>  data)
                .Subscribe(resettable =>
                {
                    CurrentQuest.Value = questFactory.Create(resettable.CurrentQuests.First());
                    CurrentQuest.Value.FailQuest();
                    CurrentQuest.Value.Cancel();
                    CurrentQuest.Value = null;
                }).AddTo(disposable);
            
            // Follows each new non-null player's OnDied; only a started, not yet completed side
            // quest is cancelled and cleared.
            _playersManager.OnPlayerChanged
                .Where(player=> player != null)
                .SelectManyLatest(player=> player.OnDied)
                .Where(_=> CurrentQuest.Value !=null && !QuestIsCompleted(CurrentQuest.Value.GetType()) && CurrentQuest.Value.ResettableData.IsStarted)
                .Subscribe(_ =>
                {
                    CurrentQuest.Value.Cancel();
                    CurrentQuest.Value = null;
                }).AddTo(disposable);
        }

        /// <summary>
        /// Collects one ID per quest type across every setting asset, plus the YagaHealthQuest ID
        /// added separately.
        /// </summary>
        private void GetAllQuests()
        {
            questFactory.Storage.QuestSettingAssets.SelectMany(x => x.Quests)
                .ForEach(x =>
                {
                    QuestSettings settings = questFactory.Storage.GetSettings(x.Type);
                    allQuests.Add(settings.ID);
                });
            
            QuestSettings yagaHealthQuestSettings = questFactory.Storage.GetSettings(typeof(YagaHealthQuest));
            allQuests.Add(yagaHealthQuestSettings.ID);
        }

        public bool QuestIsCompleted(string id)
        {
            return completedQuests.Contains(id);
        }

        public bool AllQuestsCompleted()
        {
            // True once every ID in allQuests appears in the permanent list, even if rotation has
            // since removed some from completedQuests.
            return allQuests.Except(completedQuestsPermanent).ToArray().Length == 0;
        }
        
        public bool QuestIsCompleted(Type type)
        {
            string id = questFactory.Storage.GetSettings(type).ID;
            return completedQuests.Contains(id);
        }

        public bool AllQuestsCompleted(string[] ids)
        {
            // Intersect yields distinct IDs, so for ids ["a","a"] with "a" completed the counts
            // are 1 and 2 and the result is false.
            return completedQuests.Intersect(ids).ToList().Count == ids.Length;
        }

        public PermanentQuestData SavePermanent()
        {
            PermanentQuestData questManagerData = new PermanentQuestData();
            // The returned object references the live lists and dictionary rather than copies.
            questManagerData.CompletedQuests = completedQuests;
            questManagerData.CompletedQuestsPermanent = completedQuestsPermanent;
            questManagerData.DeletedQuests = deletedQuests;
            return questManagerData;
        }
        
        public ResettableData SaveResetable()
        {
            ResettableData questManagerData = new ResettableData();
            List<ResettableQuestData> resettableDatas = new List<ResettableQuestData>();
            // CurrentQuests holds zero or one entry; MainQuests stays null when no main quest is
            // active.
            if(CurrentQuest.Value != null)
                resettableDatas.Add(CurrentQuest.Value.ResettableData);
            questManagerData.CurrentQuests = resettableDatas.ToArray();

            if(MainQuest.Value != null)
                questManagerData.MainQuests = MainQuest.Value.ResettableData;

            questManagerData.GameStage = StartStage;
            
            return questManagerData;
        }

        /// <summary>
        /// Clears subscriptions so Init can subscribe again; completedQuestsPermanent is left
        /// intact.
        /// </summary>
        void Reset()
        {
            completedQuests.Clear();
            deletedQuests.Clear();
            disposable?.Clear();
        }

        /// <summary>
        /// Does nothing when a quest is already active; otherwise picks randomly among quests whose
        /// ID is not in completedQuests.
        /// </summary>
        public void SetRandomQuest(List<IMission> quests)
        {
            if (!quests.Any())
                return;
            if (CurrentQuest.Value == null)
            {
                IEnumerable<IMission> availableQuests =   
                    quests.Where(x=>!completedQuests.Contains(x.ResettableData.ID));

                if (!quests.Any() || availableQuests.IsEmpty())
                {
                    return;
                }
                
                CurrentQuest.Value = availableQuests.GetRandomElement();
            } 
        }

        public void SetCurrentStage(GameStage stage)
        {
            // Acts only when no asset is set or the current asset lacks the stage. A stage inside
            // the current asset therefore leaves CurrentStage unchanged. The current quest is
            // cancelled but not cleared, and the new asset may be null.
            if(questSettingAsset == null || questSettingAsset != null &&
               !questSettingAsset.AvaliableStages.Contains(stage))
            {
                CurrentQuest.Value?.Cancel();
                CurrentStage = stage;
   
                questSettingAsset = questFactory.Storage.QuestSettingAssets.FirstOrDefault(x =>
                    x.AvaliableStages.Contains(stage));
            }
        }

        [Serializable]
        public class PermanentQuestData
        {
            public List<string> CompletedQuests = new List<string>(); 
            public List<string> CompletedQuestsPermanent = new List<string>(); 
            public Dictionary<string, List<string>> DeletedQuests =  new Dictionary<string, List<string>>();
        }

        [Serializable]
        public class ResettableData
        {
            public ResettableQuestData[] CurrentQuests; 
            public ResettableQuestData MainQuests;
            public string GameStage;
        }
        
        /// <summary>
        /// With no permanent data the manager resets and re-subscribes, ignoring resettable.
        /// Otherwise the saved lists are copied before onLoad fires.
        /// </summary>
        public void Load(PermanentQuestData permanent, ResettableData resettable)
        {
            if (permanent == null)
            {
                Reset();
                Init();
                return;
            }
            
            resettableData = resettable;
            
            if (permanent.CompletedQuests != null)
            {
                completedQuests = new List<string>(permanent.CompletedQuests);
            }

            if (permanent.DeletedQuests != null)
            {
                deletedQuests = new Dictionary<string, List<string>>(permanent.DeletedQuests);
            }
            
            if (permanent.CompletedQuestsPermanent != null)
            {
                completedQuestsPermanent = new List<string>(permanent.CompletedQuestsPermanent);
            }

            // onLoad fires before the stage is chosen; the main quest still waits for OnUILoaded.
            onLoad.OnNext(resettable);

            // resettableData was assigned above, so a saved GameStage takes priority here.
            GetRandomStage();
            
            // A saved side quest from a stage other than the current one is sent to be failed.
            if (resettable != null && !StartStage.Equals(CurrentStage.ToString()) &&  resettable.CurrentQuests.Length > 0)
            {
                failOldQuest.OnNext(resettable);
            }

            // A new random quest is offered only when the start stage is current and the asset's
            // generation matches the location's.
            if (StartStage.Equals(CurrentStage.ToString()) &&  questSettingAsset.AvaliableGeneration.Equals(_locationManager.CurrentGenerationType))
            {
                SetRandomQuest(CreateQuestList());
            }
        }

        /// <summary>
        /// Returns an empty list when quests are unavailable or disabled; otherwise builds a fresh
        /// mission from default data for each configured type.
        /// </summary>
        private List<IMission> CreateQuestList()
        {
            if (questSettingAsset == null || questSettingAsset.Quests == null || !questSettingAsset.QuestsEnabled)
            {
                return new List<IMission>();
            }
            List<IMission> quests = new List<IMission>();
            questSettingAsset.Quests.ForEach(settingType =>
            {
                ResettableQuestData resettableData = questFactory.GetResettableQuestData(settingType.Type);
                IMission mission = questFactory.Create(resettableData);
                quests.Add(mission);
            });

            return quests;
        }

        private void StartMainQuest(ResettableData data)
        {
            List<TypeReference> settingsType = questFactory.Storage.MainQuestSettingAsset.Quests;
            if (data != null && data.MainQuests != null)
            {
                IMission mission = questFactory.Create(data.MainQuests);
                // SetValueAndForceNotify notifies even when the same instance is set, so the
                // completion subscription re-attaches.
                MainQuest.SetValueAndForceNotify(mission);
                MainQuest.Value.Apply(_playersManager);
            }
            else
            {
                // Each main quest valid for the current generation is set and applied in turn, so
                // with several matches the last one stays in MainQuest.
                foreach (var type in settingsType)
                {
                    ResettableQuestData questData = questFactory.GetResettableQuestData(type.Type);
        
                    IMission mission = questFactory.Create(questData);
                    IMainQuest mainQuest = mission as IMainQuest;
        
                    if (mainQuest != null &&
                        mainQuest.AvaliableScenes.Contains(_locationManager.CurrentGenerationType))
                    {
                        MainQuest.SetValueAndForceNotify(mission);
                        MainQuest.Value.Apply(_playersManager);
                    }
                }
            }
            
        }

        public void GetRandomStageForce()
        {
            GetRandomStage();
        }
        
        /// <summary>
        /// A saved non-empty GameStage overrides StartStage; without an asset the value is kept
        /// unchecked.
        /// </summary>
        private void GetRandomStage()
        {
            if (resettableData != null && !string.IsNullOrEmpty(resettableData.GameStage))
            {
                StartStage = resettableData.GameStage;
            }

            if (questSettingAsset == null)
            {
                return;
            }
            // True when StartStage is non-empty but matches none of the asset's stages. For stages
            // {A, B}: "C" gives true and is replaced by a random stage, "A" gives false and is
            // kept, and "" is always replaced.
            bool isAvaliable = !StartStage.IsEmpty() && questSettingAsset.AvaliableStages.All(x => !x.ToString().Equals(StartStage));
            
            StartStage = StartStage.IsEmpty() || isAvaliable
                ? questSettingAsset.AvaliableStages.GetRandomElement().ToString()
                : StartStage;
            
            Debug.Log($"{isAvaliable} {!StartStage.IsEmpty()} {questSettingAsset.AvaliableStages.All(x=>!x.ToString().Equals(StartStage))}");
        }

        /// <summary>
        /// Looks up the asset whose CompleteScene matches and builds its quest IDs by creating each
        /// quest.
        /// </summary>
        private void CheckAllQuestComplete(string scene)
        {
            QuestSettingAsset questSettingAsset = questFactory.Storage.QuestSettingAssets.FirstOrDefault(x=>x.CompleteScene.Equals(scene));
            if (questSettingAsset == null)
            {
                return;
            }
            List<string> questIds = new List<string>();

            foreach (TypeReference referense in questSettingAsset.Quests)
            {
                questIds.Add(questFactory.Create(referense.Type).ResettableData.ID);
            }

            List<string> completedQuestsIds = completedQuests.Intersect(questIds).ToList();

            // When every quest is done, one is reopened: for a, b and c, the first call removes
            // say b and records it. b must then be finished again before a or c can be picked, and
            // after all three the record clears.
            if (completedQuestsIds.Count == questIds.Count)
            {
                if(!deletedQuests.ContainsKey(scene))
                    deletedQuests.Add(scene, new List<string>());
                
                if (deletedQuests[scene].Count > 0)
                {
                    completedQuestsIds = completedQuestsIds.Except(deletedQuests[scene]).ToList();
                }

                // Already reopened IDs were excluded above, so the pick comes from quests not yet
                // reopened in this cycle.
                string removeID = completedQuestsIds.GetRandomElement();
                deletedQuests[scene].Add(removeID);
                completedQuests.Remove(removeID);

                if (deletedQuests[scene].Count == questIds.Count)
                {
                    deletedQuests[scene].Clear();
                }
            }
        }

        /// <summary>
        /// Ignores IDs already in completedQuests; otherwise records the ID in both lists like a
        /// normal completion, but without saving.
        /// </summary>
        public void AddQuestToCompleted(string ID)
        {
            if(completedQuests.Contains(ID))
                return;
            
            completedQuests.Add(ID);
            if (!completedQuestsPermanent.Contains(ID))
            {
                completedQuestsPermanent.Add(ID);
            }
        }

        /// <summary>
        /// Only the cycle list is cleared; permanent progress and rotation records stay.
        /// </summary>
        public void ClearCompleted()
        {
            completedQuests.Clear();
        }

        /// <summary>
        /// Ends every subscription made in Init.
        /// </summary>
        public void Dispose()
        {
            disposable.Dispose();
        }
    }
}
