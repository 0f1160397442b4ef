/*
 * Controls the Silvan quest object's open or closed look and its use sounds. Start marks the
 * object for destruction whenever the current quest completes or fails, and destroys it once it is
 * next disabled. If the current quest is a FindSilvanQuest, the look follows whether that quest's
 * ID is completed, refreshed on completion. Use plays ActComplete when the player lacks the
 * artifact's first buff, and ActNonComplete otherwise.
 */
using System.Linq;
using Architecture;
using FMODUnity;
using InsaneScatterbrain;
using Managers;
using Models;
using Quests;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class QuestableSilvan : QuestableObject
{
    [SerializeField] private GameObject open;
    [SerializeField] private GameObject closed;
    [Header("Для тестов")]
    [SerializeField] private bool ignoreQuest;
    /// <summary>
    /// Only types implementing IQuest of ResettableData can be picked in the inspector.
    /// </summary>
    [field: SerializeField, Inherits(typeof(IQuest<ResettableData>))]
    public TypeReference QuestType { get; private set; }
    
    private bool isNeedDestroy;

    protected override bool isNeedSeenSound => true;
    protected override string seeSound => "Actors/NPC/ForestGeneration/Silvan/Seen";

    protected override void Start()
    {
        base.Start();

        this.OnDisableAsObservable()
            .Where(_ => isNeedDestroy)
            .Subscribe(_ => Destroy(gameObject))
            .AddTo(this);

        questManager.CurrentQuest.Where(quest => quest != null)
            .SelectManyLatest(quest => Observable.Merge(quest.OnCompleted, quest.OnFailed))
            .Subscribe(_ => isNeedDestroy = true)
            .AddTo(this);

        if (questManager.CurrentQuest.Value is FindSilvanQuest quest)
        {
            SetState(quest.QuestSettings.ID);
            // The completion value is passed to SetState as the quest ID to check.
            quest.OnCompleted.Subscribe(SetState).AddTo(this);
        }
    }

    public override void Use(PlayerStateBehaviour player)
    {
        base.Use(player);

        if (questManager.CurrentQuest.Value is FindSilvanQuest silvanQuest)
        {
            var artifactSettings = silvanQuest.QuestSettings.ArtifactSettings;
            if (!player.BuffManager.Buffs.ContainsKey(artifactSettings.Buffs.First()))
                audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Silvan/ActComplete", transform));
            else
                audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Silvan/ActNonComplete", transform));
        }
    }

    private void SetState(string id)
    {
        var questIsEnded = questManager.QuestIsCompleted(id);
        
        // Exactly one of the two visuals is active at a time.
        open.SetActive(questIsEnded);
        closed.SetActive(!questIsEnded);
    }
}
