/*
 * Fills a rune widget's icon, localized name and level text.
 */
using Architecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RuneUIView : MonoBehaviour
{
    [SerializeField] private Image runeIcon;
    [SerializeField] private TMP_Text runeName;
    [SerializeField] private TMP_Text runeLevel;

    public void SetRune(Sprite icon, string name, int level = 0)
    {
        runeIcon.sprite = icon;
        // The name argument is looked up as a localization key, not shown as is.
        runeName.text = LocalizationManager.GetText(name);
        // Level 0 clears the text; level 3 shows x3.
        runeLevel.text = level == 0 ? "" : $"x{level}";
    }
}
