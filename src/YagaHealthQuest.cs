/*
 * Quest in which interacting with Yaga offers to trade health. If the player's health is above
 * HealthCount, an ask window opens; otherwise a "few blood" dialogue plays. Confirming in the
 * window plays a blood dialogue, takes HealthCount from health and completes the quest. Apply
 * stores the player and subscribes both to OnObjectAction and to the window's OnYes, so it has to
 * run before any interaction.
 */
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using Managers;
using Quests;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class YagaHealthQuest : Quest<YagaHealthQuest.Settings, YagaHealthQuest.Data>
{
    [Serializable]
    public class Settings : Quests.Settings
    {
        [Lean.Localization.LeanTranslationName] public string LocalizatonKeyTitle;
        [Lean.Localization.LeanTranslationName] public string LocalizatonKeyAsk;
        [Lean.Localization.LeanTranslationName] public string LocalizatonKeyBlood;
        public int HealthCount;
    }
    [Serializable]
    public class Data : ResettableData
    {
        public bool IsFirstTalk;
    }

    private PlayerStateBehaviour player;
    private AskWindowPresenter askWindowPresenter;
    private DialogueController dialogueController;

    /// <summary>
    /// Set on every Yaga interaction and read later by the OnYes handler for its dialogue position.
    /// </summary>
    private QuestableYaga yaga;

    private string[] LocalizatonKeyBlood;
    private string[] LocalizatonKeyFewHealth;

    public YagaHealthQuest(Settings settings, Data questData, AskWindowPresenter askWindowPresenter, DialogueController dialogueController) : base(settings, questData)
    {
        this.askWindowPresenter = askWindowPresenter;
        this.dialogueController = dialogueController;
    }

    private string GetAsk()
    {
        // Fills the {0} placeholder of the localized ask text with HealthCount, e.g. 20.
        return string.Format(Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyAsk), QuestSettings.HealthCount);
    }
    private string GetTitle()
    {
        return Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyTitle);
    }
    public override void UpdateTitle()
    {
        var title = Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) ?? "";
        // When IsFirstTalk is set, the blood text replaces the quest name.
        if (ResettableQuestData.IsFirstTalk)
        {
            title = Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyBlood) ?? "";
        }
        onUI.OnNext(QuestStatus.ShowWithoutAnimation);
        questTitle.Value = title;

    }

    protected override void GetDialoguesKeys()
    {
        LocalizatonKeyBlood = GetKeys("YagaHealthQuest/Dialogue/NeedBlood");
        LocalizatonKeyFewHealth = GetKeys("YagaHealthQuest/Dialogue/FewBlood");
        base.GetDialoguesKeys();
    }
    public override void Apply(PlayersManager playersManager)
    {
        base.Apply(playersManager);
        player = playersManager.Player;
        player.OnObjectAction
            .Where(x => x is QuestableYaga)
            .Select(x => x as QuestableYaga)
            .Subscribe(x =>
            {
                yaga = x;
                // The check is strictly greater, so health equal to HealthCount counts as too
                // little; with HealthCount 20 and health 20 the few-blood dialogue plays.
                if (player.StatsManagerPlayer.Health.Value > QuestSettings.HealthCount)
                {
                    askWindowPresenter.SetAsk(GetAsk());
                    askWindowPresenter.SetTitle(GetTitle());
                    askWindowPresenter.Open();
                    // The title is refreshed when the ask opens, before the player answers.
                    UpdateTitle();
                }
                else
                {
                    dialogueController.StartDialogue(CreateDialogue(LocalizatonKeyFewHealth.GetRandomElement()), x.DiapogueTextPosition, player, () => { });
                }
            })
            .AddTo(disposable);

        askWindowPresenter.OnYes
            .Subscribe(_ =>
            {                
                dialogueController.StartDialogue(CreateDialogue(LocalizatonKeyBlood.GetRandomElement()), yaga.DiapogueTextPosition, player, () => { });
                // Negates the amount so health drops by HealthCount, e.g. from 50 to 30 with
                // HealthCount 20.
                player.StatsManagerPlayer.Health.ChangeAt(-QuestSettings.HealthCount, true);
                CompleteQuest();
            })
            .AddTo(disposable);
    }

    private Queue<Phrase> CreateDialogue(string phrase)
    {
        var dialogues = new Queue<Phrase>();
        // The phrase's button trigger is a single true value emitted six seconds after
        // subscription.
        var showButtonsCallback = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);
        var dialogue = new Phrase(() => Architecture.LocalizationManager.GetText(phrase), showButtonsCallback);
        dialogues.Enqueue(dialogue);
        return dialogues;
    }
}
