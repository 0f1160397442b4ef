/*
 * Header for one talent line. It shows lock and select art that depends on the line's position, a
 * price and a localized level label, and it switches from the locked to the selected look on
 * unlock.
 */
using Architecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TalentLineHeader : MonoBehaviour
{
    [SerializeField]
    private Image lockImage;
    [SerializeField]
    private Sprite[] lockSprites;
    [SerializeField]
    private Image selectImage;
    [SerializeField]
    private Sprite[] selectSprites;
    [SerializeField]
    private TMP_Text priceText;
    [SerializeField]
    private TMP_Text levelText;

    [Lean.Localization.LeanTranslationName]
    public string LocalizatonKeyLevel;

    /// <summary>
    /// Side is cast to an array index (First 0, Midle 1, Last 2), so both sprite arrays need at
    /// least three entries.
    /// </summary>
    public void SetSide(TalentLineOrnament.Side side)
    {
        lockImage.sprite = lockSprites[(int)side];
        selectImage.sprite = selectSprites[(int)side];
    }

    /// <summary>
    /// Example: level "3" and price "5" give "x5" and "3 " followed by the localized level word.
    /// </summary>
    public void SetLineInfo(string level, string price)
    {
        priceText.text = $"x{price}";
        levelText.text = $"{level} {LocalizationManager.GetText(LocalizatonKeyLevel)}";
    }

    public void Unlock()
    {
        lockImage.gameObject.SetActive(false);
        selectImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggles only the Image component. Unlock controls whether its GameObject is active, so both
    /// must be on for the highlight to show.
    /// </summary>
    public void SetSelect(bool status) => selectImage.enabled = status;
}
