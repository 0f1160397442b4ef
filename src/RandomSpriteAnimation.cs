using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class RandomSpriteAnimation : MonoBehaviour
{
	#region Transient

	public ReactiveProperty<Sprite> CurrentSprite { get; set; }
	public Sprite[] Sprites { get; set; }
	public int SpriteCount { get; set; }

	[HideInInspector] public bool CanAnimate = true;
	private bool animationEnabled = true;

	#endregion

	#region SerializeFields

	[SerializeField] private Assets.Scripts.Containers.SpritesContainer[] spritesContainers;
	[SerializeField] private int minValue, maxValue;
	[SerializeField] private bool isOuterInit;
	[SerializeField] private SpriteRenderer spriteRenderer;

	#endregion

	#region Fields

	private float nextChangeTime;

	#endregion

	#region MonoBehaviour Events

	/// <summary>
	/// Without a renderer CurrentSprite is never created and no sprite is picked.
	/// </summary>
	private void Awake()
	{
		if(spriteRenderer == null)
        {
			return;
        }

		CurrentSprite = new ReactiveProperty<Sprite>(spriteRenderer.sprite);
		// With outer init, Sprites and SpriteCount come from elsewhere, and this instance is never
		// registered with the manager.
		if (isOuterInit)
		{
			return;
		}

		// Picks a random container, then a random starting sprite from it.
		Sprites = spritesContainers[UnityEngine.Random.Range(0, spritesContainers.Length)].Sprites;
		SpriteCount = Sprites.Length;
		spriteRenderer.sprite = Sprites[UnityEngine.Random.Range(0, SpriteCount)];
		CurrentSprite.Value = spriteRenderer.sprite;
	}

	private void OnEnable()
	{
		if (!isOuterInit)
		{
			// Keyed by itself; Dictionary.Add throws if the key is already present.
			RandomSpriteAnimationManager.Instance.AnimatedSprites.Add(this, this);
		}

		animationEnabled = true;
	}
	private void OnDisable()
	{
		if (!isOuterInit)
		{
			RandomSpriteAnimationManager.Instance.AnimatedSprites.Remove(this);
		}

		animationEnabled = true;
	}

	#endregion

	#region PublicMethods

	/// <summary>
	/// The manager calls this every frame; the checks below let it change the sprite only when the
	/// next change time is due.
	/// </summary>
	public void Tick()
	{
		if (!animationEnabled)
		{
			return;
		}

		// Stop if does not need to animate right now
		if (!CanAnimate)
		{
			return;
		}

		// Do not animate if no data was set
		if (minValue == 0 || maxValue == 0)
		{
			return;
		}
		// Need animation?
		if (Time.time < nextChangeTime)
		{
			return;
		}
		// Do not animate if there are no sprites
		if (SpriteCount <= 0)
		{
			return;
		}
		// Do not animate if no SpriteRenderer
		if (spriteRenderer == null)
		{
			return;
		}
		// Current animation sequence
		var newIndex = UnityEngine.Random.Range(0, SpriteCount);
		// A repeat of the current sprite advances to the next index, wrapping to 0; with one
		// sprite the image stays the same.
		var sprite = Sprites[newIndex];
		// Prevent idle animation
		if (spriteRenderer.sprite == sprite)
		{
			// Set next index
			var index = newIndex == SpriteCount - 1 ? 0 : newIndex + 1;
			// Set result
			spriteRenderer.sprite = Sprites[index];
		}
		else 
		{
			spriteRenderer.sprite = sprite;
		}

		// The next delay uses the int Range with an exclusive max, so minValue 2 and maxValue 5
		// give 2, 3 or 4 seconds.
		CurrentSprite.Value = spriteRenderer.sprite;
		// And set next randomized change time
		nextChangeTime = Time.time + UnityEngine.Random.Range(minValue, maxValue);
	}

	#endregion
}
