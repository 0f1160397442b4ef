/*
 * Labels a button with one resolution, e.g. "1920 X 1080 60 Hz", and exposes OnSelect, which emits
 * that resolution on each click; OnSelect stays null until Init runs.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    [RequireComponent(typeof(Button))]
    public class UIResolutionElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;

        public IObservable<Resolution> OnSelect;
        public void Init(Resolution resolution)
        {
            OnSelect = GetComponent<Button>().OnClickAsObservable().Select(_ => resolution);
            text.text = $"{resolution.width} X {resolution.height} {resolution.refreshRate} Hz";
        }
    }
}
