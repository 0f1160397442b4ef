/*
 * Lets a player start training with the Dealer by using this object. Awake fetches the usable and
 * highlight components from the same GameObject, which Start's subscriptions need. Entering range
 * while the trainer is not training shows the highlight and button hint; leaving range or
 * disabling hides them. Using the object outside training calls StartTraining with the actor's
 * PlayerStateBehaviour.
 */
using System;
using Actors;
using Architecture;
using Sirenix.OdinInspector;
using UI.General;
using UniRx;
using UnityEngine;

public class TrainingDummyDialogue : MonoBehaviour
{
    [SerializeField] private Dealer Trainer;
    [SerializeField] private ButtonHint buttonHint;

    public bool InShieldTraining => Trainer.InShieldTraining;
    private UniRx.ReactiveProperty<PlayerStateBehaviour> player = new UniRx.ReactiveProperty<PlayerStateBehaviour>();

    protected UsableObject usableObject;
    protected Highlight highlight;

    private IDisposable serialDisposable;

    private void Awake()
    {
        usableObject = GetComponent<UsableObject>();
        highlight = GetComponent<Highlight>();

        serialDisposable = new UniRx.SerialDisposable();
    }

    private void Start()
    {
        // Entering is ignored during training, so no hint appears mid-training; exit below always
        // hides it.
        usableObject.OnTriggered.Where(_ => !Trainer.inTraining).Subscribe(player =>
        {
            this.player.Value = player;

            highlight.ShowHighlight();
            SetVisibleHints(true);
        }).AddTo(this);

        usableObject.OnTriggerExit.Subscribe(player =>
        {
            this.player.Value = null;
            highlight.HideHighlight();
            SetVisibleHints(false);
        }).AddTo(this);


        // Use is ignored while the trainer is already training.
        usableObject.OnUse.Where(_ => !Trainer.inTraining).Subscribe(x => Act(x.gameObject)).AddTo(this);
    }

    void SetVisibleHints(bool status)
    {
        buttonHint.SetVisible(status);
    }

    private void OnDisable()
    {
        highlight.HideHighlight();
        SetVisibleHints(false);
    }

    public void SetPlayer(PlayerStateBehaviour player)
    {
        this.player.Value = player;
    }

    public void Act(GameObject actor)
    {
        // GetComponent returns null when the actor has no PlayerStateBehaviour, and that null is
        // passed to StartTraining.
        var player = actor.GetComponent<PlayerStateBehaviour>();

        Trainer.StartTraining(player);
    }
}
