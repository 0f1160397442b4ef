/*
 * A quest giver that destroys itself once its quest is over. A completed or failed current quest
 * sets a flag, and the object is destroyed on its next disable rather than at once. Use and
 * PlayCompleteSound play Tugarin sounds on top of the base behaviour.
 */
using Managers;
using Quests;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class QuestableTugarin : QuestableObject
{
    private bool isNeedDestroy;

    [field: SerializeField]
    [field: TypeReferences.Inherits(typeof(IQuest<ResettableData>))]
    public TypeReferences.TypeReference QuestType { get; private set; }

    protected override void Start()
    {
        base.Start();
        gameObject.OnDisableAsObservable().Where(_ => isNeedDestroy).Subscribe(_ =>
        {
            Destroy(gameObject);
        }).AddTo(this);
        
        // SelectManyLatest drops the events of a previous quest when a new non-null quest becomes
        // current.
        questManager.CurrentQuest.Where(quest => quest != null).SelectManyLatest(quest => Observable.Merge(quest.OnCompleted, quest.OnFailed)).Subscribe(_ =>
        {
            isNeedDestroy = true;
        }).AddTo(this);
    }

    protected override bool isNeedSeenSound => false;

    protected override string seeSound => "Actors/NPC/WastelandGeneration/Tugarin/Seen";

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);
        audioManager.Play(new Models.FmodAudioData("Actors/NPC/WastelandGeneration/Tugarin/Act", transform));
    }

    public void PlayCompleteSound()
    {
        audioManager.Play(new Models.FmodAudioData("Actors/NPC/WastelandGeneration/Tugarin/QuestComplete", transform));
    }
}
