/*
 * Sets a sprite material's _Intensity float, either at once or by stepping it 20 units per second
 * toward a target, and never below 0. The intensity field caches the current value, read from the
 * material at Awake. Starting either kind of change stops any running smooth change, and disabling
 * the component snaps the value back to 1.
 */
using System.Collections;
using UnityEngine;

public class IntensitySpriteEffect : MonoBehaviour
{
    private const float MinIntensity = 0f;
    private const float DefaultIntensity = 1f;
    private const float ChangeSpeed = 20f;

    private static readonly int IntensityProperty = Shader.PropertyToID("_Intensity");
            
    private SpriteRenderer spriteRenderer;
    private float intensity;
    private Coroutine changeCoroutine;
            
    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            // Without a renderer the component disables itself and reads no intensity.
            enabled = false;

            return;
        }

        intensity = spriteRenderer.material.GetFloat(IntensityProperty);
    }

    private void OnDisable()
    {
        ResetToDefault();
    }

    public void ChangeSmoothly(float newValue)
    {
        newValue = Mathf.Max(MinIntensity, newValue);
                
        if (changeCoroutine != null) StopCoroutine(changeCoroutine);

        // Coroutines cannot start on an inactive object, so the request is dropped and the last
        // value stays.
        if (!gameObject.activeInHierarchy) return;
                
        changeCoroutine = StartCoroutine(ChangeRoutine(newValue));
    }

    public void Change(float newValue)
    {
        intensity = Mathf.Max(MinIntensity, newValue);
                
        if (changeCoroutine != null) StopCoroutine(changeCoroutine);

        spriteRenderer?.material.SetFloat(IntensityProperty, intensity);
    }

    public void ResetToDefaultSmoothy()
    {
        ChangeSmoothly(DefaultIntensity);
    }

    public void ResetToDefault()
    {
        Change(DefaultIntensity);
    }
			
    private IEnumerator ChangeRoutine(float newValue)
    {
        // The sign picks the direction. For example, going from 1 to 3 gives +20 per second, so
        // the target is reached after about 0.1 s.
        float signedChangeSpeed = Mathf.Sign(newValue - intensity) * ChangeSpeed;

        // Multiplying both sides by the signed speed lets one test cover both rising and falling
        // values. When the values are equal, the loop is skipped.
        while (signedChangeSpeed * intensity < signedChangeSpeed * newValue)
        {
            intensity += signedChangeSpeed * Time.deltaTime;
            float clampValue = MyMath.SignedClamp(intensity, signedChangeSpeed, newValue);
            spriteRenderer?.material.SetFloat(IntensityProperty, clampValue);
            yield return new WaitForEndOfFrame();
        }

        // Ends exactly on the target, since the last step can pass it.
        intensity = newValue;
        spriteRenderer?.material.SetFloat(IntensityProperty, intensity);
    }
}
