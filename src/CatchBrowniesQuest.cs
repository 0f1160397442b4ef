/*
 * Runs a quest in which the player catches a requested number of brownies placed in marked map
 * rooms. The constructor sets the room count to the requested number, and SetQuestToMap marks that
 * many distinct rooms as quest rooms. Apply in a quest room publishes the map graph input id while
 * fewer brownies than requested have been spawned, and subscribes to the player's object actions.
 * Acting on a brownie plays a short dialogue whose end callback updates the quest, hides the
 * brownie and drops amber once progress reaches the requested count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using InsaneScatterbrain.MapGraph;
using Managers;
using Quests;
using UniRx;
using UnityEngine;

public class CatchBrowniesQuest : Quest<CatchBrowniesQuest.Settings, CatchBrowniesQuest.Data>
{
	#nullable enable
    [Serializable]
	public class Settings : Quests.Settings
	{
		/// <summary>
		/// Reskin pool; the constructor copies it into a list so GetUniqueSkin can remove entries
		/// without touching this array.
		/// </summary>
		public AnimatorSpriteSwapSystem.AnimatorReskin[] Skins = null!;
	}

	[Serializable]
	public class Data : ResettableData
	{
		/// <summary>
		/// Counts Apply calls that set up a brownie; once it reaches Requested, further quest rooms
		/// publish no input id.
		/// </summary>
		public int SpawnedBrownies;
	}

	private PlayerStateBehaviour player = null!;
	private List<AnimatorSpriteSwapSystem.AnimatorReskin> skins = null!;
	private DialogueController dialogueController = null!;
	private QuestableBrownie brownie = null!;

	private string[] LocalizatonStartDialogueKey = null!;
	private string[] LocalizatonCatchedGrainKey = null!;
	
	#pragma warning disable CS8618
    public CatchBrowniesQuest(Settings settings, Data questData, DialogueController dialogueController) : base(settings, questData)
	{
		// One room per requested brownie, e.g. Requested 3 makes SetQuestToMap mark three rooms.
		ResettableQuestData.RoomsCount = QuestSettings.Requested;

		skins = QuestSettings.Skins.ToList();
		this.dialogueController = dialogueController;
	}
	#pragma warning restore CS8618

	public override void UpdateTitle()
	{
		string str = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) ?? "";

		// The count suffix appears only after the first catch, e.g. "Title: 2/5".
		if (ResettableQuestData.Progress > 0)
			str += $": {ResettableQuestData.Progress}/{QuestSettings.Requested}";

		onUI.OnNext(QuestStatus.ShowWithoutAnimation);
		questTitle.Value = str;
	}

	protected override void GetDialoguesKeys()
	{
		LocalizatonStartDialogueKey = GetKeys("CatchBrowniesQuest/Dialogue/StartDialogue");
		LocalizatonCatchedGrainKey = GetKeys("CatchBrowniesQuest/Dialogue/CatchedGrain");
		base.GetDialoguesKeys();
	}

	public override void Apply(PlayersManager playersManager)
	{
		base.Apply(playersManager);
		
		player = playersManager.Player;
		// Cleared first so a room that doesn't qualify carries no id left over from an earlier
		// Apply.
		ResettableQuestData.MapGraphInputId = "";

		if (player.MapData.CurrentRoom.IsQuestRoom && ResettableQuestData.SpawnedBrownies < QuestSettings.Requested)
		{
			ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
			ResettableQuestData.SpawnedBrownies++;

			// Keeps only brownie actions; each one starts the catch dialogue with the brownie as
			// its anchor.
			player.OnObjectAction
				.Where(x => x is QuestableBrownie)
				.Select(x => x as QuestableBrownie)
				.Subscribe(x =>
				{
					brownie = x!;

					dialogueController.StartDialogue(CreateCatchedDialogue(), x!.transform.position, player, () =>
					{
						// Progress is read after UpdateQuest, so the catch that reaches Requested
						// is the one that drops amber.
						UpdateQuest(true);

						if(ResettableQuestData.Progress >= QuestSettings.Requested)
							DropAmber(x.transform, player.transform.position - x.transform.position);

						x.gameObject.SetActive(false);
					});

					// Called after StartDialogue so the running dialogue is attached to the
					// brownie's transform.
					dialogueController.SetParent(x.transform);
				})
				.AddTo(disposable);
		}
	}

	public Queue<Phrase> CreateDialogue()
	{
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonStartDialogueKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

	public Queue<Phrase> CreateCatchedDialogue()
	{
        Queue<Phrase> phrases = new Queue<Phrase>();

        IObservable<bool> timer = Observable.Timer(TimeSpan.FromSeconds(6f))
			.SelectTo(true);

        Phrase phrase = new Phrase(
            () => LocalizationManager.GetText(LocalizatonCatchedGrainKey.GetRandomElement()),
            timer);

        phrases.Enqueue(phrase);
        return phrases;
    }

	public AnimatorSpriteSwapSystem.AnimatorReskin? GetUniqueSkin() 
	{
		// A returned skin is removed from the pool, so one quest instance hands out each skin at
		// most once.
		AnimatorSpriteSwapSystem.AnimatorReskin? skin = skins.GetRandomElement();

		if(skin != null)
			skins.Remove(skin);

		return skin;
	}

    public override void SetQuestToMap(MapRoom[] rooms)
	{
		List<MapRoom> markedRooms = new List<MapRoom>();

		// Each pass excludes rooms already marked, so RoomsCount distinct rooms get IsQuestRoom.
		for (int i = 0; i < ResettableQuestData.RoomsCount; i++)
		{
			MapRoom mapRoom = rooms
				.Where(x => !markedRooms.Contains(x))
				.GetRandomElement();

			markedRooms.Add(mapRoom);
			mapRoom.IsQuestRoom = true;
		}
	}
}
