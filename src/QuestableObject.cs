/*
 * Shows this object's highlight and "Talk" hint while a player stands in its UsableObject trigger,
 * and forwards use presses to Use, which reports the object on the player's OnObjectAction stream.
 * The player in range is kept in the player property and cleared on exit. Subclasses that ask for
 * it also get a one-time "seen" sound the first time the player comes within six units.
 */
using Effects.Concrete;
using Managers;
using Models;
using Quests;
using UniRx;
using UnityEngine;
using Zenject;

public abstract class QuestableObject : MonoBehaviour, IActionable
{
    [SerializeField] private Vector3 diapogueTextPositionOffset;

    /// <summary>
    /// World position for dialogue text; for example, an object at (3,1,0) with an offset of
    /// (0,2,0) gives (3,3,0).
    /// </summary>
    public Vector3 DiapogueTextPosition => transform.position + diapogueTextPositionOffset;

    protected UsableObject usableObject;

    protected ReactiveProperty<PlayerStateBehaviour> player = new();
    protected Highlight highlight;
    protected PlayersManager playersManager;
    protected AudioManagerFmod audioManager;
    protected QuestManager questManager;

    /// <summary>
    /// When false, Start returns before setting up the proximity check, so seeSound is never
    /// played.
    /// </summary>
    protected abstract bool isNeedSeenSound { get; }
    protected virtual string seeSound => null;

    private const float seeInterval = 1;
    /// <summary>
    /// Set once the seen sound has played; it is never reset, so the sound plays at most once per
    /// instance.
    /// </summary>
    private bool isSeened = false;
    private const float seeDistance = 6;

    private bool canInteract = true;
    protected DialogueController dialogueController;

    [Inject]
    private void Init(AudioManagerFmod audioManager, PlayersManager playersManager, DialogueController dialogueController, QuestManager questManager)
    {
        this.audioManager = audioManager;
        this.playersManager = playersManager;
        this.dialogueController = dialogueController;
        this.questManager = questManager;
    }

    protected virtual void Awake()
    {
        usableObject = GetComponent<UsableObject>();
        highlight = GetComponent<Highlight>();
    }

    protected virtual void Start()
    {
        if (usableObject != null)
        {
            // The highlight is shown on entry only if no dialogue is running and EnableInteract
            // has not turned interaction off. Both are read only at this moment, so a later change
            // takes effect on the next trigger event.
            usableObject.OnTriggered
                .Subscribe(player =>
                {
                    this.player.Value = player;
                    EnableInterface(!dialogueController.InDialogue && canInteract, "Talk");
                })
                .AddTo(this);
            usableObject.OnTriggerExit
                .Subscribe(player =>
                {
                    this.player.Value = null;
                    EnableInterface(false, "Talk");
                })
                .AddTo(this);
            usableObject.OnUse
                .Subscribe(Use)
                .AddTo(this);
        }

        if (isNeedSeenSound == false) return;

        // Once a second, checks whether the seen sound is still due, the object is active, and the
        // player is within seeDistance. For example, at 5.5 units it plays seeSound and sets
        // isSeened.
        Observable.Interval(System.TimeSpan.FromSeconds(seeInterval))
            .Where(_ => isSeened == false)
            .Where(_ => gameObject.activeInHierarchy && Vector3.Distance(playersManager.Player.transform.position, transform.position) <= seeDistance)
            .Subscribe(_ =>
            {
                audioManager.Play(new FmodAudioData(seeSound, this.transform));
                isSeened = true;
            }).AddTo(this);
    }

    public void EnableInteract(bool status)
    {
        canInteract = status;
    }

    /// <summary>
    /// Objects without a Highlight component get no visual feedback. Otherwise the outline and the
    /// hint UI are toggled together, with the hint text set first.
    /// </summary>
    protected void EnableInterface(bool status, string hintInfo = "Talk")
    {
        if (highlight == null)
        {
            return;
        }

        if (status)
            highlight.ShowHighlight();
        else
            highlight.HideHighlight();

        highlight.UI.SetHintInfo(hintInfo);
        highlight.UI.SetVisible(status);
    }

    /// <summary>
    /// Act runs before this object is published on the player's OnObjectAction stream.
    /// </summary>
    public virtual void Use(PlayerStateBehaviour playerStateBehaviour)
    {
        Act(playerStateBehaviour.gameObject);
        playerStateBehaviour.OnObjectAction.OnNext(this);
    }

    public void Act(GameObject actor)
    {
    }
}
