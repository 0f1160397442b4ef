/*
 * Adds a localized title to ButtonHint, taken from Key, which falls back to the serialized
 * titleKey when empty. Start sets the title only when overrideName is on. SetVisible reapplies it
 * after the base call whenever overrideName is on or Key is non-empty.
 */
using Architecture;
using Lean.Localization;
using Sirenix.OdinInspector;
using TMPro;
using UI.General;
using UnityEngine;

public class ButtonHintWithName : ButtonHint
{
    public string Key { get; set; }

    [SerializeField]
    private bool overrideName;

    [SerializeField]
    private TMP_Text Title;

    [LeanTranslationName]
    [SerializeField]
    private string titleKey;

    public override void Start()
    {
        if (MyString.IsNullOrEmpty(Key))
        {
            Key = titleKey;
        }

        if (overrideName)
        { 
            Title.text = LocalizationManager.GetText(Key);
        }

        base.Start();
    }

    public override void SetVisible(bool value)
    {
        base.SetVisible(value);

        if (overrideName || !MyString.IsNullOrEmpty(Key))
        {
            Title.text = LocalizationManager.GetText(Key);
        }
    }
}
