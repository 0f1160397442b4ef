/*
 * Shop entry for an Effect with a souls price. Configure sets both, OnClick emits the effect and
 * price current at click time, and Start keeps the price text showing SoulsAmount. Awake needs a
 * child named "Souls Amount Text".
 */
using System;
using Effects.Base;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{
    public IObservable<(Effect effect, int soulsAmount)> OnClick;
    public Text SoulsAmountText;
    public ReactiveProperty<int> SoulsAmount = new ReactiveProperty<int>();

    public Effect effect;
    private Button button;

    public void Configure(Effect effect, int souls)
    {
        this.effect = effect;
        SoulsAmount.Value = souls;
    }

    private void Awake()
    {
        SoulsAmountText = transform.Find("Souls Amount Text").GetComponent<Text>();
        button = transform.GetComponent<Button>();

        OnClick = button.OnClickAsObservable().Select(_ => (effect, SoulsAmount.Value)).ShareReplay();
    }

    private void Start()
    {
        SoulsAmount.Subscribe(x =>
        {
            SoulsAmountText.text = $"{x} $ouls";
        }).AddTo(this);
    }
}
