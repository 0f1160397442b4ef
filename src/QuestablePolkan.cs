/*
 * An NPC that shows a trapped or a free version of Polkan, depending on whether its quest type has
 * been completed. It also plays seen, use and completion sounds. When it is disabled after the
 * current quest ends, it destroys the polkan object rather than its own gameObject. StartRescue
 * only plays the animator's "Action" state.
 */
using System;
using Models;
using Quests;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class QuestablePolkan : QuestableObject
{
    [Inject] public EnemyFactory EnemyFactory { get; private set; }
    [SerializeField] Animator animator;
    [SerializeField] GameObject polkanInSwamp;
    [SerializeField] GameObject polkanFree;
    [SerializeField] GameObject polkan;
    bool isNeedDestroy;

    [field: SerializeField, Inherits(typeof(IQuest<ResettableData>))]
    public TypeReference QuestType { get; private set; }
    protected override bool isNeedSeenSound => true;
    protected override string seeSound => "Actors/NPC/SwampGeneration/Polkan/Seen";
    protected override void Start()
    {
        base.Start();
        gameObject.OnDisableAsObservable()
            .Where(_ => isNeedDestroy)
            .Subscribe(_ =>
            {
                // Only the polkan child object is destroyed, so this component and its
                // subscriptions stay alive.
                Destroy(polkan);
            }).AddTo(this);

        questManager.CurrentQuest
            .Where(quest => quest != null)
            .SelectManyLatest(quest => quest.OnCompleted.Merge(quest.OnFailed))
            .Subscribe(_ =>
            {
                isNeedDestroy = true;
            }).AddTo(this);

        // Sets the visuals once at Start. For example, a completed QuestType hides polkanInSwamp
        // and shows polkanFree.
        RescuePolkan(questManager.QuestIsCompleted(QuestType));
        if (questManager.CurrentQuest.Value is DefendPolkanQuest polkanQuest)
        {
            polkanQuest.OnCompleted.First().Subscribe(_ =>
            {
                audioManager.Play(new FmodAudioData("Actors/NPC/SwampGeneration/Polkan/QuestComplete", transform));
            }).AddTo(this);
        }
    }

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);

        audioManager.Play(new FmodAudioData("Actors/NPC/SwampGeneration/Polkan/Act", transform));
    }

    /// <summary>
    /// Passing true means rescued. The two objects are always toggled in opposite states.
    /// </summary>
    public void RescuePolkan(bool status)
    {
        polkanInSwamp.SetActive(!status);
        polkanFree.SetActive(status);
    }
    /// <summary>
    /// Requires the animator to have a state named "Action".
    /// </summary>
    public void StartRescue()
    {
        animator.Play("Action");
    }
}
