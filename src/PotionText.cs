using System.Globalization;
using Custom;
using UnityEngine;
using Zenject;

// The text that rises over the player who drank a potion: what changed and by how much.
public class PotionText : MonoBehaviour, IPoolable<Vector3, string, float, bool>
{
    [SerializeField] private TextMesh textMesh;
    [SerializeField] private float riseSpeed = 1f;
    [SerializeField] private Color positiveColor = new Color(0.24f, 0.8f, 0.27f);
    [SerializeField] private Color negativeColor = new Color(0.67f, 0.17f, 0.17f);

    private void Update()
    {
        transform.position += Vector3.up * (riseSpeed * Time.deltaTime);
    }

    // value is a multiplier (1.15 = +15%) when isMultiplier, else the change itself.
    public void OnSpawned(Vector3 position, string text, float value, bool isMultiplier)
    {
        transform.position = position;

        // As a multiplier, 1.15 gives a change of 15 and shows "+15%". As a plain value, -3 shows
        // "-3" in the negative colour.
        float change = isMultiplier ? Mathf.Round((value - 1f) * 100f) : value;
        // Zero counts as positive and shows "+0" in the positive colour.
        string sign = change >= 0 ? "+" : "";
        // The invariant culture keeps the decimal separator a dot whatever the device locale is.
        string amount = change.ToString(CultureInfo.InvariantCulture) + (isMultiplier ? "%" : "");

        textMesh.text = $"{text}{sign}{amount}";
        textMesh.color = change >= 0 ? positiveColor : negativeColor;
    }

    public void OnDespawned()
    {
        textMesh.text = string.Empty;
    }

    public class Pool : MyMonoPool<Vector3, string, float, bool, PotionText>
    {
        /// <summary>
        /// With this lifetime and the default riseSpeed of 1, a text climbs about 1.5 units.
        /// </summary>
        public override float LifeTime => 1.5f;
    }
}
