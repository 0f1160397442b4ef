/*
 * An abstract, editor-configured base for player equipment. It holds sprites, a start level, a
 * localization key, perk types restricted to Perk<,> subclasses, allowed modifier slots and
 * handedness, and each subclass decides IsPrimary.
 */
using Architecture;
using KeyStorages;
using Lean.Localization;
using Perks;
using TypeReferences;
using UnityEngine;

public abstract class PlayerEquipment : ScriptableObject
{
	[SerializeField] protected Sprite frontSprite;
	[SerializeField] private int level = 1;
	[SerializeField] protected Sprite uiSprite;
	[SerializeField, Tooltip("From front right player positioning")]
	protected Vector2 localOffset;
	[SerializeField, LeanTranslationName] string key;
	[SerializeField, Inherits(typeof(Perk<,>))] TypeReferences.TypeReference[] possiblePeks;
	[SerializeField] ModifierSlotKeyStorage[] allowedSlots;
	[SerializeField] protected bool isTwoHanded;

	public abstract bool IsPrimary { get; }
	public Sprite FrontSprite => frontSprite;
	public Sprite UISprite => uiSprite;
	public Vector2 LocalOffset => localOffset;
	public int StartLevel => level;
	public TypeReferences.TypeReference[] PossiblePerks => possiblePeks;
	public ModifierSlotKeyStorage[] AllowedSlots => allowedSlots;
	/// <summary>
	/// Resolved through LocalizationManager on every access, while NameKey returns the raw key.
	/// </summary>
	public string Name => LocalizationManager.GetText(key);
	public string NameKey => key;
	public bool IsTwoHanded => isTwoHanded;
	/// <summary>
	/// Returns two hands for two-handed items and one otherwise.
	/// </summary>
	public int NecessaryHandCount => isTwoHanded ? 2 : 1;
}
