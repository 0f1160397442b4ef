/*
 * A pooled stats popup. The pool spawns it with placement settings and preformatted stat strings.
 * OnSpawned positions it, sets the header and values, places the pointer arrow and shows it. Close
 * hides it and returns it to the pool.
 */
using Custom;
using DG.Tweening;
using TMPro;
using UI.PopUp;
using UnityEngine;
using Zenject;

public class PopUpPlayerStats : MonoBehaviour, IPoolable<PopUpSettings, PlayerStatsInfo>
{
    [SerializeField] TextMeshProUGUI headerText;
    [SerializeField] RectTransform arrowTop;
    [SerializeField] RectTransform arrowBottom;
    
    [SerializeField] TextMeshProUGUI damageText;
    [SerializeField] TextMeshProUGUI defenceText;
    [SerializeField] TextMeshProUGUI speedText;
    [SerializeField] TextMeshProUGUI attackSpeedText;
    [SerializeField] TextMeshProUGUI dodgeChanceText;
    [SerializeField] TextMeshProUGUI critDamageText;
    [SerializeField] TextMeshProUGUI critChanceText;
    
    RectTransform rectTransform;
    Sequence openSequence;
    Sequence closeSequence;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Starts hidden so a new instance stays invisible until spawned.
        gameObject.SetActive(false);
    }
    
    public void Close(Pool pool)
    {
        gameObject.SetActive(false);
        pool.Despawn(this);
    }

    public void OnSpawned(PopUpSettings settings, PlayerStatsInfo statsInfo)
    {
        // Passing false keeps local values, so the anchored position below is relative to the new
        // parent.
        rectTransform.SetParent(settings.parent, false);
        rectTransform.pivot = settings.pivotPosition;
        rectTransform.anchoredPosition = settings.position;
        // A set header text wins; otherwise the header comes from the localization key.
        headerText.text = MyString.IsNullOrEmpty(settings.SettedHeaderText)
            ? Architecture.LocalizationManager.GetText(settings.HeaderLocalizationKey)
            : settings.SettedHeaderText;
        
        // Rebuilds the layout now so the popup's rect reflects the new header before the arrows
        // are placed.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        ShowArrow(settings);
        
        damageText.text = statsInfo.Damage;
        defenceText.text= statsInfo.Defence;
        speedText.text= statsInfo.Speed;
        attackSpeedText.text= statsInfo.AttackSpeed;
        dodgeChanceText.text= statsInfo.DodgeChance;
        critDamageText.text= statsInfo.CritDamage;
        critChanceText.text= statsInfo.CritChance;
        
        gameObject.SetActive(true);
    }

    void ShowArrow(PopUpSettings settings)
    {
        // Both arrows are anchored on the top or bottom edge at the pivot's horizontal fraction:
        // pivot x 0.2 puts them a fifth of the way across.
        arrowTop.anchorMax = new Vector2(settings.pivotPosition.x, 1f);
        arrowTop.anchorMin = new Vector2(settings.pivotPosition.x, 1f);
        
        arrowBottom.anchorMax = new Vector2(settings.pivotPosition.x, 0f);
        arrowBottom.anchorMin = new Vector2(settings.pivotPosition.x, 0f);
        
        arrowTop.pivot = new Vector2(settings.pivotPosition.x, arrowTop.pivot.y);
        arrowBottom.pivot = new Vector2(settings.pivotPosition.x, arrowBottom.pivot.y);

        arrowTop.anchoredPosition = new Vector2(settings.position.x, arrowTop.anchoredPosition.y);
        arrowBottom.anchoredPosition = new Vector2(settings.position.x, arrowBottom.anchoredPosition.y);
        
        // Only the arrow matching ArrowDirection is shown; any other value hides both.
        arrowTop.gameObject.SetActive(settings.ArrowDirection == PopupArrowDirection.Top);
        arrowBottom.gameObject.SetActive(settings.ArrowDirection == PopupArrowDirection.Bottom);
    }

    public void OnDespawned()
    {
        // Kills any running open or close tweens; the null-conditionals tolerate sequences that
        // were never created.
        closeSequence?.Kill();
        openSequence?.Kill();
    }
    
    /// <summary>
    /// Concrete pool type the opener receives by injection to spawn and despawn popups.
    /// </summary>
    public class Pool : MyMonoPool<PopUpSettings, PlayerStatsInfo, PopUpPlayerStats> {}
}
