/*
 * Resets the shared grids of the four light-related types when the scene starts.
 */
using FunkyCode;
using UnityEngine;

public class LightGridResetter : MonoBehaviour
{
	private void Start()
	{
		DayLightCollider2D.Grid.Reset();
        LightCollider2D.Grid.Reset();
        LightSprite2D.Grid.Reset();
        Light2D.Grid.Reset();
    }
}
