/*
 * The entry point for Yaga's health quest. If that quest is already completed, Start enables the
 * Yaga component and disables this one. Otherwise it creates the quest from factory data, makes it
 * current, applies it to the players, and adds its talk trigger and use handlers to a local
 * CompositeDisposable. When a YagaHealthQuest completes, it plays a sound, hands control to Yaga,
 * disables this component and clears those handlers. Base Start is not called.
 */
using Models;
using Quests;
using Sirenix.Serialization;
using UniRx;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

public class QuestableYaga : QuestableObject
{
    [SerializeField] Yaga yaga;

    QuestManager questManager;
    QuestFactory questFactory;
    QuestUIPanel questUIPanel;
    CompositeDisposable disposable = new CompositeDisposable();
    protected override bool isNeedSeenSound => true;
    bool inDialogue;

    [Inject]
    private void Init(QuestManager questManager, QuestFactory questFactory, QuestUIPanel questUIPanel)
    {
        this.questManager = questManager;
        this.questFactory = questFactory;
        this.questUIPanel = questUIPanel;
    }

    protected override void Start()
    {
        // Completion is looked up by the quest's type, taken from the Yaga component.
        if (questManager.QuestIsCompleted(yaga.QuestType.Type))
        {
            yaga.enabled = true;
            enabled = false;
        }
        else
        {
            var questData = questFactory.GetResettableQuestData(yaga.QuestType);
            var quest = questFactory.Create(questData);
            // The quest is made current first, and Apply then runs on that same current value.
            questManager.CurrentQuest.Value = quest;
            questManager.CurrentQuest.Value.Apply(playersManager);
            // Disposal is tied to this object's destruction. Clear on completion removes the
            // handlers earlier but leaves the container usable.
            disposable.AddTo(this);

            if (questManager.CurrentQuest.Value is YagaHealthQuest yagaQuest)
            {
                yagaQuest.OnCompleted.Subscribe(_ =>
                {
                    audioManager.Play(new FmodAudioData("SFX/Swamp_Hub/YagaApplyed", transform));
                    yaga.enabled = true;
                    enabled = false;
                    // Clearing the container also removes this subscription and the trigger and
                    // use handlers, so talking stops once the quest is done.
                    disposable.Clear();
                }).AddTo(disposable);
            }

            usableObject.OnTriggered.Subscribe(player =>
            {
                this.player.Value = player;
                // The Talk hint appears only while inDialogue is false.
                EnableInterface(!inDialogue, "Talk");
            }).AddTo(disposable);

            usableObject.OnTriggerExit.Subscribe(player =>
            {
                this.player.Value = null;
                EnableInterface(false, "Talk");
            }).AddTo(disposable);

            usableObject.OnUse.Subscribe(Use).AddTo(disposable);
        }
    }
    bool firstUse = true;
    public override void Use(PlayerStateBehaviour player)
    {
        base.Use(player);
        audioManager.Play(new FmodAudioData("Actors/NPC/SwampBase/BabaYaga/Act", transform));
    }
}
