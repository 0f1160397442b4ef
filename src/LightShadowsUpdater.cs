/*
 * Sizes and refreshes a day-light collider's shadow from its sprite height 0.1 s after Start and
 * on every inspector change. After the delayed refresh, it marks the parent and the parent's
 * children static.
 */
using System.Collections;
using FunkyCode;
using UniRx;
using UnityEngine;

public class LightShadowsUpdater : MonoBehaviour
{
	[SerializeField] private bool update;
	[SerializeField] private bool autoUpdate = true;
	private const float standardHeight = 51;
	private const float divider = 1.5f;

	private void Start()
	{
		StartCoroutine(UpdateShadowWithDelay());
	}

	private IEnumerator UpdateShadowWithDelay()
	{
		yield return new WaitForSeconds(0.1f);
		UpdateShadows();

		// Marking the objects static happens only after the delayed shadow update has run.
		transform.parent.gameObject.isStatic = true;

		transform.parent.GetChildren().ForEach(x => { x.gameObject.isStatic = true; });
	}

	private void OnValidate()
	{
		UpdateShadows();
		update = false;
	}

	private void UpdateShadows()
	{
		var light2d = GetComponent<DayLightCollider2D>();
		var lightCollider = GetComponent<LightCollider2D>();

		if (light2d)
		{
			// A 153-pixel-tall texture rect gives 153 / 51 / 1.5 = 2 as the shadow distance.
			if (autoUpdate) light2d.shadowDistance = GetComponent<SpriteRenderer>().sprite.textureRect.height / standardHeight / divider;
			light2d.ForceUpdate();
		}
			
		if(lightCollider)
			lightCollider.Initialize();
	}
}
