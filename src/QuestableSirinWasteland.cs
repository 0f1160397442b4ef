/*
 * A quest giver that fires catchable grain projectiles and removes the sirin object after its
 * quest ends. Start watches the current quest; once it completes or fails, the sirin is marked for
 * removal on the next disable of this object. Shoot spawns a grain at a random shoot point and
 * sends it outward. Use and PlayCompleteSound only add sounds.
 */
using System;
using Architecture;
using Cysharp.Threading.Tasks;
using Managers;
using Quests;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class QuestableSirinWasteland : QuestableObject
{
    [SerializeField] private GameObject sirin;
    [SerializeField] private Transform[] grainShootPoints;
    [SerializeField] [Range(0, 10)] private float[] radiuses;
    [SerializeField] private float projectileLifeTime = 2f;
    private QuestableGrain.Factory projectileFactory;
    public AudioManagerFmod audioManager;
    private bool isNeedDestroy;

    protected override bool isNeedSeenSound => false;

    protected override string seeSound => "Actors/NPC/WastelandGeneration/Firebird/Seen";

    [field: SerializeField]
    [field: TypeReferences.Inherits(typeof(IQuest<ResettableData>))]
    public TypeReferences.TypeReference QuestType { get; private set; }

    protected override void Start()
    {
        base.Start();
        gameObject.OnDisableAsObservable().Where(_ => isNeedDestroy).Subscribe(_ =>
        {
            Destroy(sirin);
        }).AddTo(this);
        // SelectManyLatest follows only the newest non-null quest, so the outcomes of an earlier
        // quest stop counting once a new one becomes current.
        questManager.CurrentQuest.Where(quest => quest != null).SelectManyLatest(quest => Observable.Merge(quest.OnCompleted, quest.OnFailed)).Subscribe(_ =>
        {
            isNeedDestroy = true;
        }).AddTo(this);
    }

    [Inject]
    private void Init(QuestableGrain.Factory projectileFactory, AudioManagerFmod audioManager)
    {
        this.projectileFactory = projectileFactory;
        this.audioManager = audioManager;
    }

    public void Shoot(Action<bool> catched)
    {
        var grainPosition = grainShootPoints.GetRandomElement().position;
        var radius = radiuses.GetRandomElement();

        // The direction runs from this object to the chosen shoot point, and scaling it by the
        // random radius sets how far beyond that point the target lies. For example, an object at
        // (0,0), a point at (3,4) and radius 5 give direction (3,4) and target (6,8).
        var playerDirection = ((Vector2)grainPosition - (Vector2)transform.position).normalized;

        playerDirection *= radius;

        var target = (Vector2)grainPosition + playerDirection;

        var grain = projectileFactory.Create(grainPosition).GetComponent<QuestableGrain>();
        audioManager.Play(new Models.FmodAudioData("SFX/FireBird/GrainShoot", transform));
        grain.TargetPosition = target;
        grain.Catched = catched;
        grain.SetDirection(playerDirection, projectileLifeTime, gameObject);
    }

    public override void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        base.Use(playerStateBehaviour);
        audioManager.Play(new Models.FmodAudioData("Actors/NPC/WastelandGeneration/Firebird/Act", transform));
    }

    public void PlayCompleteSound()
    {
        audioManager.Play(new Models.FmodAudioData("Actors/NPC/WastelandGeneration/Firebird/QuestComplete", transform));
    }
}
