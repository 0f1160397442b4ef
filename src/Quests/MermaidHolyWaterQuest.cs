/*
 * Runs a quest in which the player gives a mermaid holy water that is carried as an artifact. The
 * first Apply requests the mermaid spawn. Touching her either opens a yes/no window, when the
 * player holds the artifact's first buff type, or plays a one-time plea dialogue. Answering yes
 * uses up one artifact charge, and a gratitude dialogue then advances the quest, drops amber and
 * disables the mermaid. The last mermaid touched is kept in a field so the window callback can
 * reach her.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Lean.Localization;
using Managers;
using Models;
using UniRx;

namespace Quests
{
    public class MermaidHolyWaterQuest : Quest<MermaidHolyWaterQuest.Settings, MermaidHolyWaterQuest.ResettableData>
    {
        private PlayerStateBehaviour player;
        private AskWindowPresenter askWindowPresenter;
        private DialogueController dialogueController;
        private QuestableMermaid mermaid;
        private QuestManager questManager;

        private string[] LocalizatonKeyNeedWater;
        private string[] LocalizatonGratitudeKey;

        public MermaidHolyWaterQuest(Settings settings, ResettableData questData, AskWindowPresenter askWindowPresenter, DialogueController dialogueController, QuestManager questManager) : base(settings, questData)
        {
            this.askWindowPresenter = askWindowPresenter;
            this.dialogueController = dialogueController;
            this.questManager = questManager;
        }

        private string GetAsk()
        {
            // The localized ask text is used as a format string, and its first placeholder
            // receives the artifact's name.
            return string.Format(LocalizationManager.GetText(QuestSettings.LocalizatonKeyAsk), QuestSettings.ArtifactSettings.Name);
        }

        private string GetTitle()
        {
            return LocalizationManager.GetText(QuestSettings.LocalizatonKeyTitle);
        }

        protected override void GetDialoguesKeys()
        {
            LocalizatonKeyNeedWater = GetKeys($"MermaidHolyWaterQuest/Dialogue/Help");
            LocalizatonGratitudeKey = GetKeys($"MermaidHolyWaterQuest/Dialogue/Gratitude");
            base.GetDialoguesKeys();
        }

        public override void Apply(PlayersManager playersManager)
        {
            base.Apply(playersManager);
            player = playersManager.Player;

            ResettableQuestData.MapGraphInputId = "";

            // The spawn input is set only on the first Apply; later applications leave it empty.
            if (!ResettableQuestData.MermaidWasShowed)
            {
                ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
                ResettableQuestData.MermaidWasShowed = true;
            }

            // Mermaid actions are ignored once the quest manager reports this quest's ID as
            // completed.
            player.OnObjectAction.Where(x => x is QuestableMermaid).Where(_ => !questManager.QuestIsCompleted(ResettableQuestData.ID)).Select(x => x as QuestableMermaid).Subscribe(x =>
            {
                mermaid = x;
                // Having the artifact is judged by whether the buff manager holds the first buff
                // type listed in the artifact settings.
                if (player.BuffManager.Buffs.ContainsKey(QuestSettings.ArtifactSettings.Buffs.First()))
                {
                    askWindowPresenter.SetAsk(GetAsk());
                    askWindowPresenter.SetTitle(GetTitle());
                    askWindowPresenter.Open();
                }
                else
                {
                    // Without the artifact, the plea plays once; IsFirstTalk defaults to true and
                    // is cleared when the dialogue starts.
                    if (ResettableQuestData.IsFirstTalk)
                    {
                        dialogueController.StartDialogue(
                            CreateDialogue(LocalizatonKeyNeedWater.GetRandomElement()), x.DiapogueTextPosition, player, () =>
                            {
                            });
                        ResettableQuestData.IsFirstTalk = false;
                    }
                }
            }).AddTo(disposable);

            askWindowPresenter.OnYes.Subscribe(_ =>
            {
                // Finds the first improvement that carries a buff of that type; First throws if no
                // improvement matches.
                var artifact = player.ArtifactManager.Improvements.First(x =>
                    x.Buffs.Any(c => c.GetType() == QuestSettings.ArtifactSettings.Buffs.First()));

                // A stack with one charge is removed through the artifact manager. A larger stack
                // loses one charge, for example going from 3 to 2, and the entry is taken out of
                // the Improvements list directly.
                if (artifact.Buffs.First().SavableData.Count == 1)
                {
                    player.ArtifactManager.Remove(artifact);
                }
                else
                {
                    artifact.Buffs.First().SavableData.Count--;
                    player.ArtifactManager.Improvements.Remove(artifact);
                }

                // The reward comes only after the gratitude dialogue ends: UpdateQuest runs, amber
                // drops from the mermaid toward the player, and then her interaction is turned
                // off.
                dialogueController.StartDialogue(
                    CreateDialogue(LocalizatonGratitudeKey.GetRandomElement()), mermaid.DiapogueTextPosition, player, () =>
                    {
                        UpdateQuest();
                        DropAmber(mermaid.transform, player.transform.position - mermaid.transform.position);
                        mermaid.EnableInteract(false);
                    });
            }).AddTo(disposable);
        }

        private Queue<Phrase> CreateDialogue(string phrase)
        {
            Queue<Phrase> dialogues = new Queue<Phrase>();
            var tick = Observable.Timer(TimeSpan.FromSeconds(6)).SelectTo(true);

            // The captured key is localized each time the delegate runs.
            var phrase1 = new Phrase(() => LocalizationManager.GetText(phrase), tick);
            dialogues.Enqueue(phrase1);

            return dialogues;
        }

        [Serializable]
        public class Settings : Quests.Settings
        {
            [LeanTranslationName]
            public string LocalizatonKeyTitle;

            [LeanTranslationName]
            public string LocalizatonKeyAsk;

            public ArtifactSettings ArtifactSettings;
        }

        [Serializable]
        public class ResettableData : Quests.ResettableData
        {
            public bool MermaidWasShowed;
            public bool IsFirstTalk = true;
        }
    }
}
