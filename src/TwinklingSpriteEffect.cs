using UnityEngine;

/// <summary>Makes the sprites of an object twinkle: their color goes back and forth between their own color and the
/// twinkle color, a period per second times the speed. Disabling the effect gives the sprites their own color back.</summary>
public class TwinklingSpriteEffect : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] spriteRenderers;
    [SerializeField] private Color twinkleColor = new Color(1f, 1f, 1f, 0.3f);
    [SerializeField] private float speed = 1f;
    [SerializeField] private float speedUpMultiplier = 2f;

    private Color[] originalColors;
    private float phase;

    private void Awake()
    {
        // An empty list falls back to every child sprite, inactive ones included.
        if (spriteRenderers == null || spriteRenderers.Length == 0)
        {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        }

        originalColors = new Color[spriteRenderers.Length];
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            // A null entry is stored as white but is never written back, since Update and
            // OnDisable skip it.
            originalColors[i] = spriteRenderers[i] != null ? spriteRenderers[i].color : Color.white;
        }
    }

    private void OnEnable()
    {
        // Each enable starts from the sprites' own color.
        phase = 0f;
    }

    private void Update()
    {
        phase += Time.deltaTime * speed;
        // One full period per second at speed 1. Half a second reaches the twinkle color, the next
        // half returns.
        float t = Mathf.PingPong(phase * 2f, 1f);
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] != null)
            {
                spriteRenderers[i].color = Color.Lerp(originalColors[i], twinkleColor, t);
            }
        }
    }

    private void OnDisable()
    {
        // Guard for when Awake has not yet stored the colors.
        if (originalColors == null) return;
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] != null)
            {
                spriteRenderers[i].color = originalColors[i];
            }
        }
    }

    /// <summary>Twinkles faster: the warning before a trap goes off.</summary>
    public void SpeedUp()
    {
        // Calls compound and are not undone on enable: 1, then 2, then 4.
        speed *= speedUpMultiplier;
    }
}
