/*
 * Quest in which the player meets Sirin, collects a set number of keys and returns to the gate.
 * The constructor sets the number of quest rooms, and SetQuestToMap marks that many random rooms.
 * Apply wires the player interactions: picking up a QuestableKey raises the count and refreshes
 * the title. Interacting with the SirinGate starts a help dialogue, or, once all keys are held, a
 * gratitude dialogue that completes the quest and drops amber. Progress lives in the resettable
 * Data, and UpdateTitle reads it to choose the title text.
 */
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using Managers;
using Models;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class RescueSirinQuest : Quest<RescueSirinQuest.Settings, RescueSirinQuest.Data>
{
    [Serializable]
    public class Settings : Quests.Settings
    {
        public int RequestedKeys;
        public QuestableKey QuestableKey;
        [Lean.Localization.LeanTranslationName] public string LocalizatonFindKeys;
        [Lean.Localization.LeanTranslationName] public string LocalizatonReturnToSirin;
    }
    [Serializable]
    public class Data : ResettableData
    {
        public int FoundKeys;
        public bool SirinWasShowed;
        public bool SirinWasTalk;
    }

    private PlayerStateBehaviour player;
    private MapData mapData;
    private MapGraphManager mapGraphManager;
    private DialogueController dialogueController;
    private QuestManager questManager;

    private string[] LocalizatonKeyHelp;
    private string[] LocalizatonGratitudeKey;

    public RescueSirinQuest(Settings settings, Data questData, DialogueController dialogueController, QuestManager questManager) : base(settings, questData)
    {
        this.dialogueController = dialogueController;
        this.questManager = questManager;
        // The room count is Requested plus RequestedKeys, e.g. 2 + 3 gives 5 rooms for
        // SetQuestToMap to mark.
        ResettableQuestData.RoomsCount = QuestSettings.Requested + QuestSettings.RequestedKeys;
    }

    protected override void GetDialoguesKeys()
    {
        // Fills the phrase pools that CreateDialogue draws a random entry from.
        LocalizatonKeyHelp = GetKeys("RescueSirinQuest/Dialogue/Help");
        LocalizatonGratitudeKey = GetKeys("RescueSirinQuest/Dialogue/Gratitude");
        base.GetDialoguesKeys();
    }

    public override void UpdateTitle()
    {
        var title = Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) ?? "";
        if (ResettableQuestData.SirinWasTalk)
        {
            title = Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonFindKeys) ?? "";
        }
        if (ResettableQuestData.FoundKeys > 0)
        {
            title += $": {ResettableQuestData.FoundKeys}/{QuestSettings.RequestedKeys}";
        }
        // This check uses exact equality, so a count above RequestedKeys keeps the counter suffix,
        // e.g. "4/3", while AllKeysFound uses >=.
        if(ResettableQuestData.FoundKeys == QuestSettings.RequestedKeys)
        {
            title = Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonReturnToSirin) ?? "";
        }
        onUI.OnNext(QuestStatus.ShowWithoutAnimation);
        questTitle.Value = title;
    }
    public override void Apply(PlayersManager playersManager)
    {
        base.Apply(playersManager);
        player = playersManager.Player;
        mapData = player.MapData;
        mapGraphManager = player.MapGraphManager;
        // This branch runs only on a later Apply, because SirinWasShowed is set at the end of
        // Apply.
        if(mapData.CurrentRoom.IsQuestRoom && ResettableQuestData.SirinWasShowed)
        {
            ResettableQuestData.MapGraphInputId = "Questable";
            ResettableQuestData.SirinWasTalk = true;
            UpdateTitle();
            // Every removal of a human enemy checks the remaining count. When the last one goes, a
            // QuestableKey is spawned at that enemy and pushed away from the player.
            mapGraphManager.HumanEnemies.ObserveRemove().Subscribe(x =>
            {
                if(mapGraphManager.HumanEnemies.Count == 0)
                {
                    var questableKey = UnityEngine.Object.Instantiate(QuestSettings.QuestableKey, x.Value.transform);
                    ForceDropping(questableKey.gameObject, x.Value.transform, player.transform);
                }
            }).AddTo(disposable);
        }
        player.OnObjectAction
            .Where(x => x is QuestableKey)
            .Subscribe(x =>
            {
                // Each QuestableKey interaction counts one key, and nothing here caps the count.
                ResettableQuestData.FoundKeys++;
                ResettableQuestData.LocalizatonKeyName.SetValueAndForceNotify(Architecture.LocalizationManager.GetText(QuestSettings.LocalizatonFindKeys));
                UpdateTitle();
            })
            .AddTo(disposable);
        player.OnObjectAction
            .Where(x => x is SirinGate)
            .Select(x => x as SirinGate)
            .Where(_ => !questManager.QuestIsCompleted(GetType()))
            .Subscribe(x =>
            {
                if (AllKeysFound)
                {
                    dialogueController.StartDialogue(CreateDialogue(LocalizatonGratitudeKey.GetRandomElement()), x.DiapogueTextPosition, player, () =>
                    {
                        UpdateQuest(true);
                        // The offset runs from the gate to the player, so amber is dropped toward
                        // the player after the dialogue ends.
                        DropAmber(x.transform, player.transform.position - x.transform.position);
                    });
                }
                else if (!ResettableQuestData.SirinWasTalk)
                {
                    dialogueController.StartDialogue(CreateDialogue(LocalizatonKeyHelp.GetRandomElement()), x.DiapogueTextPosition, player, () => { });
                    ResettableQuestData.SirinWasTalk = true;
                }
            })
            .AddTo(disposable);
        // Set unconditionally after wiring, so the next Apply in a quest room takes the branch
        // above.
        ResettableQuestData.SirinWasShowed = true;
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
    public override void SetQuestToMap(MapRoom[] rooms)
    {
        var markedRooms = new List<MapRoom>();

        for (int i = 0; i < ResettableQuestData.RoomsCount; i++)
        {
            // Each pick excludes rooms already marked, so no room is marked twice.
            var randomRoom = rooms.Where(x => !markedRooms.Contains(x)).GetRandomElement();
            markedRooms.Add(randomRoom);
            randomRoom.IsQuestRoom = true;
        }
    }
    private void ForceDropping(GameObject item, Transform spawnTransform, Transform player)
    {
        item.transform.localPosition = Vector3.zero;
        // Adds an impulse of magnitude 2.5 along the direction from the player to the spawn point,
        // pushing the key away from the player.
        item.GetComponent<Rigidbody2D>().AddForce((spawnTransform.position - player.transform.position).normalized * 2.5f, ForceMode2D.Impulse);
    }
    /// <summary>
    /// Uses &gt;=, so extra keys still count as a full set.
    /// </summary>
    public bool AllKeysFound => ResettableQuestData.FoundKeys >= QuestSettings.RequestedKeys;
}
