/*
 * Shows a modifier's description in the first child Text; the text is cleared on Awake and
 * whenever Configure receives null. Awake must run first because it caches the Text.
 */
using Modifiers;
using UnityEngine;
using UnityEngine.UI;

public class DescriptionModifierButton : MonoBehaviour
{
    private Text text;

    private void Awake()
    {
        text = transform.GetComponentInChildren<Text>();
        text.text = "";
    }

    public void Configure(Modifiers.Modifiers.Modifier modifier)
    {
        if (modifier == null)
        {
            text.text = "";
            return;
        }
        
        text.text = modifier.GetDescription();
    }
}
