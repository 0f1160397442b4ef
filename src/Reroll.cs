/*
 * A shop interaction that rerolls every ShopSlot under the rug, once per instance, for players who
 * have the reroll blessing. Entering the trigger highlights the object and shows a hint, leaving
 * hides them, and using it plays the act sound before rerolling. Awake has to cache the components
 * before Start subscribes to them.
 */
using Assets.Scripts.Shop;
using Models;
using UI.General;
using UniRx;
using UnityEngine;
using Zenject;

public class Reroll : MonoBehaviour
{
    protected UsableObject usableObject;
    protected Highlight highlight;
    [SerializeField] protected ButtonHint buttonHint;
    protected Managers.AudioManagerFmod audioManager;
    [SerializeField] Transform rug;
    ShopSlot[] slots;
    bool rerolled;
    protected readonly ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();

    [Inject]
    void Init(IFactory<ButtonHint> hintFactory, Managers.AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }

    protected virtual void Awake()
    {
        usableObject = GetComponent<UsableObject>();
        highlight = GetComponent<Highlight>();
        // The slots are collected once. GetComponentsInChildren skips inactive children by
        // default, and slots added later are not included.
        slots = rug.gameObject.GetComponentsInChildren<ShopSlot>();
    }

    protected virtual void Start()
    {
        usableObject.OnTriggered
            .Where(x => x.BlessingsManager.HasReroll && !rerolled)
            .Subscribe(player =>
            {
                this.player.Value = player;
                EnableInterface(true, "Reroll");
            }).AddTo(this);

        usableObject.OnTriggerExit
            .Where(x => x.BlessingsManager.HasReroll)
            .Subscribe(player =>
            {
                this.player.Value = null;
                EnableInterface(false, "Reroll");
            }).AddTo(this);

        usableObject.OnUse
            .Where(x => x.BlessingsManager.HasReroll && !rerolled)
            .Do(_ => audioManager.Play(new FmodAudioData(GetActSound(), transform)))
            .Subscribe(Act)
            .AddTo(this);
    }

    /// <summary>
    /// The highlight and the hint are toggled together, and the hint text is updated even when it
    /// is being hidden.
    /// </summary>
    protected void EnableInterface(bool status, string hintInfo = "Reroll")
    {
        if (status)
            highlight.ShowHighlight();
        else
            highlight.HideHighlight();

        buttonHint.SetHintInfo(hintInfo);
        buttonHint.SetVisible(status);
    }
    public virtual string GetActSound()
    {
        return "Actors/NPC/Voice/DealerActionIn";
    }
    /// <summary>
    /// Setting rerolled makes the enter and use filters reject later attempts. An override that
    /// skips base.Act loses that one-time limit.
    /// </summary>
    public virtual void Act(PlayerStateBehaviour actor)
    {
        EnableInterface(false, "Reroll");
        slots.ForEach(x => x.Reroll());
        rerolled = true;
    }
}
