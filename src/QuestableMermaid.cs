/*
 * A mermaid NPC that adds seen, use and quest-complete sounds to QuestableObject. It destroys
 * itself on the first disable after the current quest ends.
 */
using System;
using Models;
using Quests;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class QuestableMermaid : QuestableObject
{
    bool isNeedDestroy;

    [field: SerializeField, Inherits(typeof(IQuest<ResettableData>))]
    public TypeReference QuestType { get; private set; }
    protected override bool isNeedSeenSound => true;
    protected override string seeSound => "Actors/NPC/SwampGeneration/Mermaid/Seen";

    protected override void Start()
    {
        base.Start();
        // The flag is set by the quest subscription below and read only when the object is
        // disabled.
        gameObject.OnDisableAsObservable()
            .Where(_ => isNeedDestroy)
            .Subscribe(_ =>
            {
                Destroy(gameObject);
            }).AddTo(this);

        questManager.CurrentQuest
            .Where(quest => quest != null)
            .SelectManyLatest(quest => quest.OnCompleted.Merge(quest.OnFailed))
            .Subscribe(_ =>
            {
                isNeedDestroy = true;
            }).AddTo(this);

        // Only a quest that is already current at Start gets the completion sound. First() plays
        // it once.
        if (questManager.CurrentQuest.Value is MermaidHolyWaterQuest mermaidHolyWater)
        {
            mermaidHolyWater.OnCompleted.First().Subscribe(_ =>
            {
                audioManager.Play(new FmodAudioData("Actors/NPC/SwampGeneration/Mermaid/QuestComplete", transform));
            }).AddTo(this);
        }
    }
    public override void Use(PlayerStateBehaviour player)
    {
        base.Use(player);
        audioManager.Play(new FmodAudioData("Actors/NPC/SwampGeneration/Mermaid/Act", transform));
    }
}
