/*
 * Sets up a prefab's first child for FunkyCode day lighting. It adds a mask-only
 * DayLightCollider2D to the child and a hidden "Shadow" child that casts a sprite-offset shadow,
 * each only if missing. All of this is skipped when IsInited is true, but the object is always
 * toggled off and on.
 */
using UnityEngine;
using FunkyCode;
using System.Linq;

public class PrefabShadowAdder : MonoBehaviour
{
	#region SerializeFields

	[SerializeField] private ScrObj.ShadowContainer shadowContainer = null;
	[SerializeField] public bool IsInited;

	#endregion

	#region MonoBehaviour Events

	private void Start()
	{
		if (!IsInited)
		{
			// This requires the object to have at least one child.
			var gfx = transform.GetChild(0);
			var gfxSpriteRenderer = gfx.GetComponent<SpriteRenderer>();

			if (!gfx.gameObject.GetComponent<DayLightCollider2D>())
			{
				var maskReceiver = gfx.gameObject.AddComponent<DayLightCollider2D>();
				maskReceiver.shadowType = DayLightCollider2D.ShadowType.None;
				maskReceiver.maskType = DayLightCollider2D.MaskType.Sprite;
				maskReceiver.ForceUpdate();
			}

			if (!gfx.Find("Shadow"))
			{
				var shadow = new GameObject("Shadow")
				{
					transform =
					{
						parent = gfx,
						localPosition = Vector3.zero
					}
				};

				var shadowSpriteRenderer = shadow.AddComponent<SpriteRenderer>();
				// The shadow sprite is matched by sprite name. A null container or no match leaves
				// it null.
				shadowSpriteRenderer.sprite =
					shadowContainer?.Sprites?.FirstOrDefault(x => x.name == gfxSpriteRenderer.sprite.name);
				shadowSpriteRenderer.enabled = false;
				var maskCaster = shadow.gameObject.AddComponent<DayLightCollider2D>();
				maskCaster.shadowType = DayLightCollider2D.ShadowType.SpriteOffset;
				maskCaster.ForceUpdate();
			}
		}

		gameObject.SetActive(false);
		// Toggling the object fires OnDisable and OnEnable on its components, including any just
		// added.
		gameObject.SetActive(true);
	}

	#endregion
}
