/*
 * Lets the player step through the languages of the first Lean Localization instance with a slider
 * and next/previous buttons. The buttons only move the slider; the slider's subscription does the
 * switch through ChangeLanguage, which updates the label, the active language and the button
 * states.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LanguagePanel : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text languageView;
    [SerializeField] private Slider slider;
    [SerializeField] private Button nextLanguage;
    [SerializeField] private Button prevLanguage;

    private string currentLanguage;
    private List<string> languages = new List<string>();
    
    private void Awake()
    {
        languages = LeanLocalization.Instances.First().Languages.Select(x => x.Name).Distinct().ToList();
        currentLanguage = LeanLocalization.CurrentLanguage;
        
        languageView.text = currentLanguage;

        var index = languages.IndexOf(currentLanguage);
        slider.maxValue = languages.Count - 1;
        slider.value = index;
        nextLanguage.interactable = index < languages.Count - 1;
        prevLanguage.interactable = index > 0;

        // There is no Skip here, so the value emitted on subscribe calls ChangeLanguage with the
        // starting index straight away.
        slider.OnValueChangedAsObservable().Subscribe(x =>
        {
            index = (int)x;
            ChangeLanguage(index);
        }).AddTo(this);
        
        nextLanguage.OnClickAsObservable().Subscribe(_ =>
        {
            index = Mathf.Clamp(++index, 0, languages.Count - 1);
            // Setting slider.value fires the slider subscription above, and that subscription
            // performs the actual language change.
            slider.value = index;
        }).AddTo(this);
        
        prevLanguage.OnClickAsObservable().Subscribe(_ =>
        {
            index = Mathf.Clamp(--index, 0, languages.Count - 1);
            slider.value = index;
        }).AddTo(this);
    }

    private void ChangeLanguage(int index)
    {
        index = Mathf.Clamp(index, 0, languages.Count - 1);
        languageView.text = languages[index];
        // The language is chosen by its position in the instance's list rather than by name.
        LeanLocalization.Instances.First().SetCurrentLanguage(index);

        nextLanguage.interactable = index < languages.Count - 1;
        prevLanguage.interactable = index > 0;
    }
}
