/*
 * Declares quest contracts. One gives the scenes where a main quest is available and its
 * completion scene. The other defines a mission with resettable data, a reactive title, status and
 * message streams, and map-room placement, along with apply, update, complete, fail and cancel
 * operations.
 */
using System;
using Custom;
using InsaneScatterbrain;
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using Managers;
using ScrObj;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Void = InsaneScatterbrain.ScriptGraph.Void;

namespace Quests
{
	public interface IMainQuest
	{
		string[] AvaliableScenes { get; }
		string CompleteScene { get; }
	}

	public interface IMission : IQuest<ResettableData>
	{
		ResettableData ResettableData { get; }
		ReactiveProperty<string> QuestTitle { get; }
		Subject<QuestStatus> OnUI { get; }
		Subject<string> OnOpen { get; }
		Subject<string> OnUpdated { get; }
		Subject<string> OnCompleted { get; }
		Subject<string> OnFailed { get; }
		QuestPlace Place { get; }

		void Apply(PlayersManager playersManager);
		void Cancel();
		void SetQuestToMap(MapRoom[] rooms);
		/// <summary>
		/// When autocomplete is omitted it defaults to true.
		/// </summary>
		void UpdateQuest(bool autocomplete = true);
		void CompleteQuest();
		void FailQuest();
	}

}
