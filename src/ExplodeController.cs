/*
 * Triggers the boss sequence the first time a player enters this trigger. It shakes the camera,
 * waits two seconds, then explodes every bridge in the scene in shuffled order. On each bridge it
 * also calls PauseMusic(false), shows the sound wave UI and boss parts, and enables the boss
 * behavior tree.
 */
using System;
using System.Linq;
using BehaviorDesigner.Runtime;
using InsaneScatterbrain.Extensions;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class ExplodeController : MonoBehaviour
{
	[SerializeField] private BehaviorTree bossTree;

	[SerializeField] private float shakeIntensity;
	[SerializeField] private float shakeTimer;

	[SerializeField] private GameObject soundWaveUi;
	[SerializeField] private GameObject bossHead;
	[SerializeField] private GameObject bossTail;

	private CameraManager cameraManager;
	private AudioManagerFmod audioManager;

	[Inject]
	private void Init(CameraManager cameraManager, AudioManagerFmod audioManager)
	{
		this.cameraManager = cameraManager;
		this.audioManager = audioManager;
	}

	private void Start()
	{
		bossHead.SetActive(false);
		bossTail.SetActive(false);
		soundWaveUi.SetActive(false);
		
		this.OnTriggerEnter2DAsObservable().Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
			.First()
			.Do(_ => cameraManager.Shake(shakeIntensity, shakeTimer))
			.Delay(TimeSpan.FromSeconds(2))
			.SelectManyLatest(a =>
			{
				// Shuffling gives the bridges a different collapse order each time.
				var bridges = FindObjectsOfType<ExplodingBridge>().ToList();
				bridges.Shuffle(new System.Random());
				// Each bridge is delayed by its Item2 value times 30 ms, so ten bridges with Item2
				// values 0 to 9 finish within 270 ms.
				return Observable.Merge(bridges.Enumerated().Select(x => Observable
					.Timer(TimeSpan.FromMilliseconds(x.Item2 * 30)).Select(_ => x.Item1).First()));
			})
			.Subscribe(x =>
			{
				// Runs once per bridge; repeating these activations leaves the state unchanged.
				audioManager.PauseMusic(false);
				soundWaveUi.SetActive(true);
				bossHead.SetActive(true);
				bossTail.SetActive(true);
				bossTree.enabled = true;
				x.Explode();
			})
			.AddTo(this);
	}
}
