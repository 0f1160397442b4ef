/*
 * A gate NPC for Sirin's cage, with the same deferred self-destroy after the quest ends as the
 * other questables. Using it opens the gate if the current RescueSirinQuest has all its keys, or
 * if ignoreQuest is set. Otherwise it plays Sirin's act line.
 */
using System;
using DG.Tweening;
using Models;
using Quests;
using Sirenix.OdinInspector;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class SirinGate : QuestableObject
{
    [SerializeField] SpriteRenderer[] gateSprites;
    [SerializeField, Header("Для тестов")]
    bool ignoreQuest;

    bool isNeedDestroy;

    [field: SerializeField, Inherits(typeof(IQuest<ResettableData>))]
    public TypeReference QuestType { get; private set; }
    protected override bool isNeedSeenSound => true;
    protected override string seeSound => "Actors/NPC/ForestGeneration/Sirin/Seen";

    protected override void Start()
    {
        base.Start();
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
    }

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);
        // && binds tighter than ||, so ignoreQuest alone is enough to open the gate, and the key
        // check applies only when ignoreQuest is false.
        if (ignoreQuest || questManager.CurrentQuest.Value is RescueSirinQuest rescueSirinQuest && rescueSirinQuest.AllKeysFound)
        {
            foreach (var sprite in gateSprites)
            {
                // Each sprite fades to alpha 0 over one second and is then deactivated. The
                // foreach variable is captured anew on each pass, so each callback gets its own
                // sprite.
                sprite.DOFade(0, 1).OnComplete(() => sprite.gameObject.SetActive(false));
            }
            // Hides the Talk prompt after base.Use has run. Nothing here prevents a second use
            // from repeating the fade.
            EnableInterface(false, "Talk");
            audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Sirin/CageOut", transform));
        }
        else
        {
            audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Sirin/SirinAct", transform));

        }
    }
}
