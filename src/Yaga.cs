/*
 * Makes a blessing character whose Act opens the runes remover with two entries, one for each of
 * the acting player's weapon views, primary first. When the presenter reports an apply and game
 * progress is above zero, it plays the apply sound and starts a dialogue with a random phrase. It
 * then sets used, hides the interface and records its type on the stored player. The quest check
 * is left empty.
 */
using Architecture;
using Lean.Localization;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class Yaga : BlessingCharacter
{
    [Inject]
    private RunesRemoverPresenter runesRemoverPresenter;
    [Inject]
    private GameManager gameManager;

    [SerializeField] 
    private Sprite firstBlessingSprite;
    [SerializeField, LeanTranslationName]
    private string firstBlessingLocalizatonKeyName;
    [SerializeField]
    private Sprite secondBlessingSprite;
    [SerializeField, LeanTranslationName]
    private string secondBlessingLocalizatonKeyName;

    protected override string PhrasesKey => LocalizationKeys.YagaDialogue;

    protected override string GetActSound()
    {
        return SoundPath.Characters.YagaAct;
    }

    protected override string GetApplySound()
    {
        return SoundPath.Bushes.YagaApplyed;
    }

    protected override void Start()
    {
        base.Start();
        // An apply at progress zero is ignored entirely, including the sound and the used flag.
        runesRemoverPresenter.OnApplyed
            .Where(_ => gameManager.Progress.Value > 0)
            .Subscribe(_ =>
        {
            audioManager.Play(new Models.FmodAudioData(GetApplySound(), transform));
            // The dialogue and the usage record go to player.Value as it stands when the apply
            // arrives, with an empty completion callback.
            dialogueController.StartDialogue(CreateDialogue(Phrases.GetRandomElement()), transform.position + dialoguePositionOffset, player.Value, () => { });
            used = true;
            EnableInterface(false, LocalizationKeys.Talk);
            player.Value.SetUsedBlessingCharacter(GetType());
        }).AddTo(this);
    }

    public override void Act(PlayerStateBehaviour actor)
    {
        List<BlessingData> currentBlessings = new List<BlessingData>();
        audioManager.Play(new Models.FmodAudioData(GetActSound(), transform));
        currentBlessings.Add(new BlessingData(actor.Inventory.PrimaryWeaponView.Value, firstBlessingSprite, firstBlessingLocalizatonKeyName));
        currentBlessings.Add(new BlessingData(actor.Inventory.SecondaryWeaponView.Value, secondBlessingSprite, secondBlessingLocalizatonKeyName));
        runesRemoverPresenter.Open(currentBlessings.ToArray());
    }

    protected override void CheckQuest(bool isQuesstComplete) { }

    /// <summary>
    /// Pairs an equipment view with the icon and translation key shown for it.
    /// </summary>
    public class BlessingData
    {
        public PlayerEquipmentView EquipmentView;
        public Sprite Icon;
        public string Name;

        public BlessingData(PlayerEquipmentView equipmentView, Sprite icon, string name)
        {
            EquipmentView = equipmentView;
            Icon = icon;
            Name = name;
        }
    }
}
