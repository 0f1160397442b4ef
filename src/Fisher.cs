/*
 * Adds Dealer training handling to a sociable character. While training runs, entering its trigger
 * shows the stop hint and using it stops training. Act runs the base behaviour first and then
 * opens the found-items window.
 */
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class Fisher : SociableCharacter
{
    [SerializeField] private Dealer Trainer;
    private WindowPresenter<FoundedItemsWindow> foundedItemsPresenter;

    [Inject]
    private void Init(WindowPresenter<FoundedItemsWindow> foundedItemsPresenter)
    {
        this.foundedItemsPresenter = foundedItemsPresenter;
    }

    protected override void Start()
    {
        base.Start();

        // Enter is handled here only while the Dealer is training, and the player is stored before
        // the hint shows.
        usableObject.OnTriggered.Where(_ => Trainer.inTraining).Subscribe(player =>
        {
            this.player.Value = player;
            EnableInterface(true, StopTalkingHint);
        }).AddTo(this);

        usableObject.OnTriggerExit.Subscribe(player =>
        {
            this.player.Value = null;
            EnableInterface(false, TalkHint);
        }).AddTo(this);

        usableObject.OnUse.Where(_ => Trainer.inTraining).Subscribe(_ => { Trainer.StopTraining(); }).AddTo(this);
    }

    protected override string GetActSound()
    {
        return SoundPath.Characters.FisherActionIn;
    }

    public override void Act(GameObject actor)
    {
        base.Act(actor);
        foundedItemsPresenter.Open();
    }
}
