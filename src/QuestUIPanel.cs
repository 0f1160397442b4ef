/*
 * Shows the main quest title and the current side quest title. It subscribes to QuestManager
 * streams and spawns a QuestUIElement into the matching container for each emission. Injection
 * calls Init, which sets up both subscriptions; Start then signals OnUILoaded to the quest
 * manager. Each emission destroys the slot's previous element without animation before a new one
 * is created. AddTo ends the subscriptions together with the panel.
 */
using Managers;
using Quests;
using UniRx;
using UnityEngine;
using Zenject;

public class QuestUIPanel : MonoBehaviour
{
    [SerializeField] private QuestUIElement questUIElementPrefab;
    [SerializeField] private Transform mainQuestContainer;
    [SerializeField] private Transform sideQuestContainer;

    private QuestUIElement sideQuestUIElement;
    private QuestUIElement mainQuestUIElement;

    private QuestManager questManager;
    private AudioManagerFmod audioManager;

    [Inject]
    private void Init(QuestManager questManager, AudioManagerFmod audioManager)
    {
        this.questManager = questManager;
        this.audioManager = audioManager;
        InitPanel();
    }

    private void Start()
    {
        questManager.OnUILoaded.OnNext(Unit.Default);
    }
    public void InitPanel()
    {
        questManager
            .MainQuest.Where(x => x != null)
            .SelectManyLatest(quest => quest.QuestTitle.CombineLatest(quest.OnUI, (title, status) => (title, status, quest)))
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(data =>
            {
                // The previous element is removed first, so only one main-quest element is kept.
                if (mainQuestUIElement != null) mainQuestUIElement.SetUI(QuestStatus.HideWithoutAnimation);
                mainQuestUIElement = Instantiate(questUIElementPrefab, mainQuestContainer);
                // The audio manager must be set before SetUI, because SetUI can play a sound
                // immediately.
                mainQuestUIElement.SetAudioManager(audioManager);
                mainQuestUIElement.SetTitle(data.title);
                mainQuestUIElement.SetUI(data.status, true);
            })
            .AddTo(this);

        questManager
            .CurrentQuest.Where(x => x != null)
            .SelectManyLatest(quest => quest.QuestTitle.CombineLatest(quest.OnUI, (title, status) => (title, status, quest)))
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(data =>
            {
                if (sideQuestUIElement != null) 
                    sideQuestUIElement.SetUI(QuestStatus.HideWithoutAnimation);

                var settings = data.Item3.ResettableData;
                // Failed or already-completed side quests leave the slot empty, since the previous
                // element was already removed above.
                if (settings.IsFailed || questManager.QuestIsCompleted(settings.ID)) return;

                sideQuestUIElement = Instantiate(questUIElementPrefab, sideQuestContainer);
                sideQuestUIElement.SetAudioManager(audioManager);
                sideQuestUIElement.SetTitle(data.title);
                sideQuestUIElement.SetUI(data.status);
            })
            .AddTo(this);           
    }
}
