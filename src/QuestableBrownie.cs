/*
 * Runs the catch-the-brownie quest object. Injection stores the managers and, when the current
 * quest is a CatchBrowniesQuest, keeps it and applies its skin. The first player entering the run
 * trigger starts the quest's dialogue, a step sound every half second, and a five-second
 * countdown. While a player stays in the run trigger the brownie flees away from them. The first
 * matching collider in the catch trigger stops the countdown and uses the object; if the countdown
 * reaches zero the brownie is destroyed and the current quest fails.
 */
using System;
using System.Linq;
using Architecture;
using FMODUnity;
using InsaneScatterbrain;
using Managers;
using Models;
using Quests;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

public class QuestableBrownie : QuestableObject
{
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private TMP_Text timerText;
    [SerializeField] private AnimatorSpriteSwapSystem.Reskin reskin;
    [SerializeField] private Animator animator;
    [SerializeField] private Collider2D runTrigger;
    [SerializeField] private Collider2D catchTrigger;
    [SerializeField] private float runAwaySpeed = 3f;
    [SerializeField] private float runAwayDistance = 2f;
    [SerializeField] private TypeReferences.TypeReference[] triggerTypes =
        {new TypeReferences.TypeReference(typeof(PlayerStateBehaviour))};

    private PlayersManager playersManager;
    private bool isStarted;
    private bool isGotchas;
    private bool isNeedRun;
    private Vector3 goPosition;
    private QuestManager questManager;
    /// <summary>
    /// Opts out of the base seen sound; the run trigger plays its own.
    /// </summary>
    protected override bool isNeedSeenSound => false;
    private const float stepInterval = 0.5f;
    private CatchBrowniesQuest browniesQuest;

    [Inject]
    private void Init(PlayersManager playersManager, QuestManager questManager)
    {
        this.playersManager = playersManager;
        this.questManager = questManager;

        if (questManager != null)
        {
            var currentQuest = questManager.CurrentQuest.Value as CatchBrowniesQuest;

            if (currentQuest != null)
            {
                browniesQuest = currentQuest;
                reskin.reskinAsset = currentQuest.GetUniqueSkin();
            }
        }
    }

    protected override void Start()
    {
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        // Speed is set once here, so later inspector changes to runAwaySpeed have no effect.
        agent.speed = runAwaySpeed;

        // Local captured by the update closure below, so it keeps counting across frames.
        var timer = 5f;

        timerText.gameObject.SetActive(false);

        catchTrigger.OnTriggerEnter2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>()).First().Subscribe(player =>
            {
                isGotchas = true;
                timerText.gameObject.SetActive(false);
                audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Brownies/Caught", transform));
                Use(player);
            }).AddTo(this);

        runTrigger.OnTriggerEnter2DAsObservable()
            .Select(x => x.gameObject.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null && !isStarted).Subscribe(player =>
            {
                isStarted = true;

                audioManager.Play(new FmodAudioData("Actors/NPC/ForestGeneration/Brownies/Seen", transform));
                audioManager.Play(new FmodAudioData("Actors/Players/Walking", transform));

                dialogueController.StartDialogue(browniesQuest.CreateDialogue(), transform.position, player, () => { });
                dialogueController.SetParent(transform);

                // Keeps playing steps until this object is destroyed, since AddTo ties it to this
                // component.
                Observable
                    .Interval(TimeSpan.FromSeconds(stepInterval))
                    .Subscribe(_ => audioManager.Play(new FmodAudioData("Actors/Players/Walking", transform)))
                    .AddTo(this);
            }).AddTo(this);


        runTrigger.OnTriggerStay2DAsObservable()
            .Select(x => x.gameObject.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null).Subscribe(x =>
            {
                // Flee point is runAwayDistance away on the side opposite the player.
                goPosition = transform.position + (transform.position - x.transform.position).normalized *
                             runAwayDistance;
                isNeedRun = true;
            }).AddTo(this);

        runTrigger.OnTriggerExit2DAsObservable()
            .Select(x => x.gameObject.GetComponent<PlayerStateBehaviour>())
            .Where(x => x != null).Subscribe(_ => { isNeedRun = false; }).AddTo(this);

        Observable.EveryUpdate().Where(_ => isStarted && !isGotchas).Subscribe(_ =>
        {
            timer -= Time.deltaTime;

            // Example: 4.6 seconds shows "5", 0.4 shows "0".
            timerText.text = Mathf.RoundToInt(timer).ToString();

            if (timer <= 0)
            {
                // Destroy takes effect at frame end, so the quest failure call below still runs.
                Destroy(gameObject);
                questManager.CurrentQuest.Value.FailQuest();
            }
        }).AddTo(this);

        Observable.EveryFixedUpdate().Where(_ => !isGotchas && isNeedRun).Do(_ =>
        {
            // Runs only while fleeing, so the timer text first appears once the brownie is both
            // started and running.
            timerText.gameObject.SetActive(!isGotchas && isStarted);
        }).Subscribe(_ =>
        {
            agent.SetDestination(goPosition);
            // Plays Idle when the agent has no velocity, such as when it is already at the flee
            // point.
            animator.Play(agent.velocity != Vector3.zero ? "Run" : "Idle");
        }).AddTo(this);
    }

    /// <summary>
    /// Matches when this component is enabled and the collider carries any listed component type;
    /// the default list holds only PlayerStateBehaviour.
    /// </summary>
    private bool IsTriggeredBy(Collider2D collider) => enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
}
