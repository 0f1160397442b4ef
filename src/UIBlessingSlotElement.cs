/*
 * A blessing slot tile that shows its cost, starts locked, and reports selection through
 * OnSelected and OnDeSelected while toggling an outline. ApplySlot must run before Unlock, which
 * hides the locker, opens the slot and enables the button. PlayUnlockAnimation shakes the tile,
 * waits, grows it, calls Unlock at the peak and then shrinks it back.
 */
using Blessings;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIBlessingSlotElement : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Image image;
    [SerializeField] private Button button;
    [SerializeField] private Outline outline;

    [SerializeField] private GameObject locker;
    [SerializeField] private TMPro.TextMeshProUGUI progressCount;
    
    [SerializeField] private float animationTime = 0.2f;
    [SerializeField] private float animationDelay = 1f;

    public Subject<UIBlessingSlotElement> OnSelected = new Subject<UIBlessingSlotElement>();
    public Subject<UIBlessingSlotElement> OnDeSelected = new Subject<UIBlessingSlotElement>();

    /// <summary>
    /// SetActive does nothing until Unlock has set this.
    /// </summary>
    private bool isUnlocked;
    public BlessingSlot Slot { get; private set; }

    public bool IsActive { get; private set; }

    public void ApplySlot(BlessingSlot blessingSlot)
    {
        this.Slot = blessingSlot;
        progressCount.text = blessingSlot.Cost.ToString();
    }

    public void Unlock()
    {
        locker.gameObject.SetActive(false);
        IsActive = true;
        isUnlocked = true;
        Slot.Open();
        SetActive(true);
    }

    public void PlayUnlockAnimation()
    {
        var scale = transform.localScale;
        
        // The steps run as a shake for animationDelay, a pause of animationDelay, a grow to 1.4x
        // over animationTime and a shrink over animationTime, which is 2.4 s with the defaults.
        // SetUpdate(true) runs the sequence on unscaled time, so it plays even at time scale 0.
        var sequence = DOTween.Sequence()
            .Append(transform.DOShakeRotation(animationDelay, strength: 0.5f, vibrato: 10, fadeOut: true))
            .AppendInterval(animationDelay)
            .Append(transform.DOScale(scale * 1.4f, animationTime).SetEase(Ease.InSine).OnComplete(Unlock))
            .Append(transform.DOScale(scale, animationTime).SetEase(Ease.OutSine)).SetUpdate(true);
    }


    public void SetActive(bool isActive)
    {
        if(!isUnlocked)
            return;
        
        button.interactable = isActive;
    }

    public void OnSelect(BaseEventData eventData)
    {
        outline.enabled = true;
        OnSelected.OnNext(this);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        outline.enabled = false;
        OnDeSelected.OnNext(this);
    }
}
