/*
 * Shows a highlight image behind a UI element while it is selected or hovered, pulses the image's
 * size in a looping tween, and hides it on deselect, pointer exit or disable. The baseline size is
 * taken on enable, either from selectableObject's rect (also copied onto the image) or from the
 * image itself, optionally a frame late. Select first deselects every active UISelectionImage in
 * the scene, so a new selection clears the others.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UISelectionImage : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image image;
    [SerializeField] private RectTransform selectableObject;
    [SerializeField] private bool ignorePointerEnter = false;  
    [SerializeField] private bool ignorePointerExit = false;
    [SerializeField] private bool ignoreEnabled = false;
    [SerializeField] private bool lateEnable = false;
    [SerializeField] private float amplitude = 6f;
    [SerializeField] private float duration = 0.3f;
    [SerializeField] private bool overrideSize = true;
    private Tween tween;
    private Vector2 size;
    [SerializeField] private UnityEvent OnImageSelect;
    [SerializeField] private UnityEvent OnImageDeselect;
    public Image Image => image;

    private void OnEnable()
    {
        if (lateEnable)
        {
            // With lateEnable the size is read at end of frame, after layout has sized the rect.
            StartCoroutine(SetSize());
            return;
        }
        
        SetImageSize();
    }

    private void OnDisable()
    {
        Deselect();
    }

    private System.Collections.IEnumerator SetSize()
    {
        yield return new WaitForEndOfFrame();
        SetImageSize();
    }

    private void SetImageSize()
    {
        if (overrideSize)
        {
            size = selectableObject.rect.size;
            image.rectTransform.sizeDelta = selectableObject.rect.size;
            return;
        }

        size = image.rectTransform.sizeDelta;
    }

    public void OnSelect(BaseEventData eventData)
    {
        // ignoreEnabled lets selection events show the highlight even while this component is
        // disabled.
        if (enabled || ignoreEnabled)
            Select();
        
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Deselect();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enabled && !ignorePointerEnter)
            Select();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit deselects whether or not the component is enabled.
        if (!ignorePointerExit)
            Deselect();
    }

    public void Select()
    {
        // This list includes this instance, so its own running tween is killed before a new one
        // starts and loops never stack.
        Object.FindObjectsOfType<UISelectionImage>().ForEach(x => { x.Deselect();});
        image.enabled = true;
        OnImageSelect.Invoke();

        // A duration of 0.01 or less shows a static highlight with no pulse.
        if (duration > 0.01f)
        {
            tween = BuildOrnamentAnimation().SetLoops(-1);;
        }
    }

    public void Deselect()
    {
        image.enabled = false;
        OnImageDeselect.Invoke();
        
        // Kill(false) stops without completing, and the next Select restarts from the baseline
        // because of From(size).
        tween?.Kill(false);
    }

    private Tween BuildOrnamentAnimation()
    {
        var seq = DOTween.Sequence();
        seq.SetUpdate(true);
        // Each pulse grows by amplitude on both axes and back, so a 100x40 image with amplitude 6
        // goes to 106x46 over 0.3 s and returns over 0.3 s. It runs on unscaled time.
        seq.Append(image.rectTransform.DOSizeDelta(size + Vector2.one * amplitude, duration).From(size));
        seq.Append(image.rectTransform.DOSizeDelta(size, duration));

        return seq;
    }
}
