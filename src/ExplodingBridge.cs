/*
 * A breakable bridge tile. Explode runs at most once. It removes the tile's ground position from
 * the map graph, plays a sound and scatters a random number of splinters. It then stops the sprite
 * animation, clears the sprite and collider, and destroys the object one second later. In the
 * swamp boss scene, Awake removes the tile's NavMeshModifier.
 */
using System;
using System.Linq;
using Actors.Other;
using InsaneScatterbrain.Extensions;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Zenject;

public class ExplodingBridge : MonoBehaviour
{
	[SerializeField] private Sprite[] splinters;
	[SerializeField] private Splinter splinterPrefab;
	[SerializeField] private float splintersSpeed;
	[SerializeField] private float splintersFadeTime;
	[SerializeField] private float splintersFadeDelay;
	[SerializeField] private float splinterCountMin;
	[SerializeField] private float splinterCountMax;

	private ResourcesManager resourcesManager;
	private AudioManagerFmod audioManager;
	private AudioSource audioSource;
	private SpriteRenderer spriteRenderer;
	private RandomSpriteAnimation randomSpriteAnimation;
	private Collider2D collider2D;

	private const float audioThrottleTime = 0.1f;
	private bool isExploded;

	[Inject]
	private void Init(ResourcesManager resourcesManager, AudioManagerFmod audioManager)
	{
		this.resourcesManager = resourcesManager;
		this.audioManager = audioManager;

		// Each bridge shuffles its own sprite array, so splinters differ between bridges.
		splinters.Shuffle(new System.Random());
	}

	private void Awake()
	{
		randomSpriteAnimation = GetComponent<RandomSpriteAnimation>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		collider2D = GetComponent<Collider2D>();

		if (SceneManager.GetActiveScene().name == "SwampBossLocation")
			Destroy(GetComponent<NavMeshModifier>());
	}

	public void Explode()
	{
		if (isExploded)
			return;
		
		isExploded = true;
		audioSource = gameObject.AddComponent<AudioSource>();
		// Casting truncates toward zero, so (3.7, -1.2) becomes (3, -1) to match the map's integer
		// cells.
		var currentPosition = new Vector2((int)transform.position.x, (int)transform.position.y);
		var map = FindObjectOfType<MapGraphManager>();
		map.RemoveGroundPosition(currentPosition);

		PlayAudio();

		// Float Range gives a fractional count, and the loop rounds up. For example, 3.4 yields
		// four splinters, so splinters must hold at least as many sprites as splinterCountMax
		// rounded up.
		var splintersCount = Random.Range(splinterCountMin, splinterCountMax);
		
		for (var i = 0; i < splintersCount; i++)
		{
			var speed = Random.insideUnitCircle * splintersSpeed;
			// Scatters spawn points within a circle of radius audioThrottleTime (0.1) around the
			// bridge.
			var position = transform.position.ToVector2() + Random.insideUnitCircle * audioThrottleTime;
			var angle = Random.Range(0f, 360f);
			var splinter = Instantiate(splinterPrefab, position, Quaternion.Euler(0, 0, angle));
			splinter.Init(splinters[i], speed, splintersFadeDelay, splintersFadeTime);
		}

		randomSpriteAnimation.CanAnimate = false;
		spriteRenderer.sprite = null;
		Destroy(collider2D);
		
		Destroy(gameObject, 1);
	}

	private void PlayAudio()
	{
		// Gives the added AudioSource a pitch between 0.7 and 1.3, then plays the wood-destroy
		// event through the FMOD manager.
		audioSource.pitch = Random.Range(0.7f, 1.3f);
		audioManager.Play(new FmodAudioData("SFX/WoodDestroy", transform));
	}
}
