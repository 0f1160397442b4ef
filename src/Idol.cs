/*
 * Swaps an idol's sprite between a used sprite and the sprite it had at Awake.
 */
using UnityEngine;

public class Idol : MonoBehaviour
{
	[SerializeField] private bool isCorrupted;
	[SerializeField] private Sprite usedSprite;
	private Sprite tempSprite;
	public bool IsCorrupted => isCorrupted;

	public SpriteRenderer SpriteRenderer { get; private set; }
	
	private void Awake()
	{
		SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
		// Kept so that SetUsed(false) can restore the original sprite.
		tempSprite = SpriteRenderer.sprite;
	}

	public void SetUsed(bool isUsed)
	{
		SpriteRenderer.sprite = isUsed ? usedSprite : tempSprite;
	}
}
