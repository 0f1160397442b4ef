/*
 * Awake caches the Button and the first child Text; Configure keeps the buff and writes its
 * description into that Text, so Awake must run before Configure.
 */
using Buffs;
using UnityEngine;
using UnityEngine.UI;

public class DescriptionBuffButton : MonoBehaviour
{
    public Buff<BuffSettings, BuffData> Buff { get; private set; }
    
    private Button button;
    private Text text;

    private void Awake()
    {
        button = transform.GetComponent<Button>();
        text = transform.GetComponentInChildren<Text>();
    }

    public void Configure(Buff<BuffSettings, BuffData> buff, AudioSource audioSource)
    {
        Buff = buff;

        text.text = buff.Description;
    }
}
