/*
 * Base class for quests that pairs a settings object with a per-run data object and reports
 * lifecycle changes through UniRx subjects. The constructor copies the ID, map-graph input id and
 * localization key from the settings into the data, so later code reads them from the data. Apply
 * marks the quest started and announces Start or Update. UpdateQuest raises progress and calls
 * CompleteQuest once Requested is reached. FailQuest announces Fail or FailUpdate. Each of these
 * refreshes the localized title first, and Cancel and Dispose clear the shared disposable.
 */
using System;
using Architecture;
using InsaneScatterbrain.MapGraph;
using Cinemachine;
using DG.Tweening;
using Lean.Localization;
using UniRx;
using UnityEngine;
using Zenject;

namespace Quests
{
    public abstract class Quest<QSettings, RQData> : IMission, IQuest<ResettableData> where QSettings : Settings where RQData : ResettableData
    {
        protected Managers.PlayersManager playersManager;
        public Subject<string> OnOpen { get; }
        public Subject<string> OnUpdated { get; }
        public Subject<string> OnCompleted { get; }
        public Subject<string> OnFailed { get; }
        public QSettings QuestSettings { get; protected set; }
        public RQData ResettableQuestData { get; protected set; }
        public QuestPlace Place => QuestSettings.Place;
        public ResettableData ResettableData => ResettableQuestData;

        public ReactiveProperty<string> QuestTitle => questTitle;

        public Subject<QuestStatus> OnUI => onUI;

        [Inject] private AmberObject.Factory amberFactory;

        protected CompositeDisposable disposable = new CompositeDisposable();
        protected ReactiveProperty<string> questTitle = new ReactiveProperty<string>("");
        protected Subject<QuestStatus> onUI = new Subject<QuestStatus>();

        /// <summary>
        /// questData must not be null, since its ID is assigned right away. After this constructor
        /// the data object carries the same ID, map input id and key as the settings.
        /// </summary>
        public Quest(QSettings settings, RQData questData)
        {
            this.ResettableQuestData = questData;
            this.QuestSettings = settings;
            this.ResettableQuestData.ID = settings.ID;
            OnOpen = new Subject<string>();
            OnUpdated = new Subject<string>();
            OnCompleted = new Subject<string>();
            OnFailed = new Subject<string>();
            ResettableQuestData.MapGraphInputId = settings.MapGraphInputId;
            ResettableQuestData.LocalizatonKeyName.Value = settings.LocalizatonKeyName;
        }

        /// <summary>
        /// Apply calls this only while DialoguesWasGet is false, and this version just sets the
        /// flag. An override that does not call base leaves the flag false, so it runs again on
        /// every Apply.
        /// </summary>
        protected virtual void GetDialoguesKeys()
        {
            ResettableQuestData.DialoguesWasGet = true;
        }

        /// <summary>
        /// QuestManager calls Cancel and then Apply again on each level load. status is read before
        /// IsStarted is set, so the first call reports Start and every later call reports Update.
        /// </summary>
        public virtual void Apply(Managers.PlayersManager playersManager)
        {
            if (!ResettableQuestData.DialoguesWasGet)
            {
                GetDialoguesKeys();
            }

            QuestStatus status = ResettableQuestData.IsStarted
                ? QuestStatus.Update
                : QuestStatus.Start;
            UpdateTitle();
            
            this.playersManager = playersManager;
            ResettableQuestData.IsStarted = true;
            OnOpen.OnNext(QuestSettings.ID);
            onUI.OnNext(status);
            Debug.Log($"Start Quest: {GetType()}");
        }

        public virtual void CompleteQuest()
        {
            UpdateTitle();
            onUI.OnNext(QuestStatus.Completed);
            OnCompleted.OnNext(QuestSettings.ID);
            Debug.Log($"Complete Quest: {GetType()}");
        }

        /// <summary>
        /// IsFailed is read before it is set, so the first failure sends Fail and every later one
        /// sends FailUpdate. The UI subject is notified before OnFailed.
        /// </summary>
        public virtual void FailQuest()
        {
            QuestStatus status = ResettableQuestData.IsFailed
                ? QuestStatus.FailUpdate
                : QuestStatus.Fail;
            
            UpdateTitle();
            onUI.OnNext(status);
            ResettableQuestData.IsFailed = true;
            OnFailed.OnNext(QuestSettings.ID);
            Debug.Log($"Fail Quest: {GetType()}");
        }

        /// <summary>
        /// The amber is parented to parent and given a zero local position, which puts it at the
        /// parent's origin. It is then detached, so it keeps that world position but no longer
        /// follows parent. It gets an impulse of magnitude 5 along direction, and a zero direction
        /// normalizes to zero and adds no force.
        /// </summary>
        protected void DropAmber(Transform parent, Vector2 direction)
        {
            Component amber = amberFactory.Create();
            amber.transform.SetParent(parent);
            amber.transform.localPosition = Vector3.zero;
            amber.transform.SetParent(null);
            amber.GetComponent<Rigidbody2D>().AddForce(direction.normalized *5, ForceMode2D.Impulse);
        }

        /// <summary>
        /// Each call adds one to Progress. With Requested 3, the third call reaches 3 &gt;= 3 and
        /// completes the quest when autocomplete is true. The non-short-circuit &amp; gives the
        /// same result as &amp;&amp; here. OnUpdated fires after any completion.
        /// </summary>
        public virtual void UpdateQuest(bool autocomplete = true)
        {
            ResettableQuestData.Progress++;
            UpdateTitle();
            if (ResettableQuestData.Progress >= QuestSettings.Requested & autocomplete)
            {
                CompleteQuest();
            }
            OnUpdated.OnNext(QuestSettings.ID);
        }

        public virtual  void UpdateTitle()
        {
            questTitle.Value = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName);
        }

        /// <summary>
        /// Marks one room, picked by GetRandomElement, as the quest room.
        /// </summary>
        public virtual void SetQuestToMap(MapRoom[] rooms)
        {
            MapRoom randomDialogue = rooms.GetRandomElement();
            
            randomDialogue.IsQuestRoom = true;
        }

        public virtual void Cancel()
        {
            Dispose();
        }

        /// <summary>
        /// Clear disposes the tracked subscriptions but keeps the composite usable, so the quest
        /// can be applied again after Cancel.
        /// </summary>
        public virtual void Dispose()
        {
            disposable?.Clear();
        }

        protected string[] GetKeys(string key)
        {
            return LocalizationManager.GetKeys(key);
        }
    }

    [System.Serializable]
    public class Settings : QuestSettings
    {
        [LeanTranslationName]
        public string LocalizatonKeyName;
        public string MapGraphInputId;
        /// <summary>
        /// Progress count at which UpdateQuest completes the quest.
        /// </summary>
        public int Requested;
    }

    [System.Serializable]
    public class ResettableData : ResettableQuestData
    {
        public bool IsStarted;
        public bool IsFailed;
        public int Progress;
        public string MapGraphInputId;
        public int RoomsCount;
        public bool DialoguesWasGet;
        /// <summary>
        /// Filled from the settings key in the Quest constructor.
        /// </summary>
        public ReactiveProperty<string> LocalizatonKeyName = new ReactiveProperty<string>();
    }
}
