/*
 * Pooled floating label: the nested Pool spawns it with a position, text and color and has a
 * two-second LifeTime. OnSpawned places the label and uses DOTween to make it rise by flyDistance
 * while fading out over animationTime.
 */
using Custom;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

public class FlyingNotificationText : MonoBehaviour, IPoolable<Vector3, string, Color>
{
    [SerializeField] 
    private float animationTime = 1f;
    [SerializeField]
    private float flyDistance = 1f;

    [SerializeField] 
    private TextMeshProUGUI infoText;

    private RectTransform rectTransform;

    private const float YKnightUpperPosition = 0.5f;
    
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnDespawned()
    {
    }

    public class Pool : MyMonoPool<Vector3, string, Color, FlyingNotificationText>
    {
        public override float LifeTime { get; } = 2.0f;
    }
    
    public void OnSpawned(Vector3 position, string info, Color textColor)
    {
        // z is forced to -5 and y raised by YKnightUpperPosition, so a spawn at (2, 1, 0) is
        // placed at (2, 1.5, -5).
        position.z = -5;
        transform.position = position;
        transform.position += Vector3.up * YKnightUpperPosition;

        gameObject.SetActive(true);

        infoText.color = textColor;
        infoText.text = info;

        // The tween starts From the unraised position and ends at the raised y plus flyDistance,
        // so with flyDistance 1 the label travels from y 1 to 2.5.
        rectTransform.DOMoveY(rectTransform.position.y + flyDistance, animationTime)
            .From(position);
        infoText.DOFade(0f, animationTime).From(1f).SetEase(Ease.OutSine);
    }
}
