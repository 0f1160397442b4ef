/*
 * A row of talent views in a talent UI that tracks the talent chosen in it and the row's level and
 * cost. SetView adopts each view: it parents the view into the container and mirrors the view's
 * select and deselect events onto the row's highlight and header. While lockButton is
 * interactable, clicking unlockButton selects it, and its select and deselect report true or false
 * through the callback given to SetLineInfo. TryUnlock only publishes the line on OnUnlock; Unlock
 * then shows the talents, disables the lock button and reports deselection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class TalentLine : MonoBehaviour
{
    public int LineCount => talentViews.Count;
    public Transform TalentContainer => talentContainer;
    public TalentView SelectedTalent { get; private set; }
    public int Cost { get; private set; }
    public int Level { get; private set; }

    [SerializeField] 
    private List<TalentView> talentViews = new();

    [SerializeField] 
    private Transform talentContainer;
    
    [SerializeField]
    private Button lockButton;
    
    [SerializeField]
    private Button unlockButton;
    
    [SerializeField]
    private Image logo;

    [SerializeField] 
    private Image selectImage;

    public List<Talents.TalentSettings> TalentsSettings = new();

    [SerializeField] 
    private TalentLineOrnament ornament;

    [SerializeField] 
    private TalentLineHeader header;

    public Subject<TalentLine> OnUnlock = new();

    /// <summary>
    /// Must be set through SetLineInfo before the lock button is selected or Unlock runs, because
    /// both invoke it directly.
    /// </summary>
    private Action<bool> onLineSelect;
    
    private void Awake()
    {
        unlockButton.OnClickAsObservable()
            .Where(_ => lockButton.interactable)
            .Subscribe(_ => lockButton.Select())
            .AddTo(this);
        
        lockButton.OnSelectAsObservable()
            .Where(_ => lockButton.interactable)
            .Subscribe(_ => onLineSelect.Invoke(true))
            .AddTo(this);
        
        lockButton.OnDeselectAsObservable()
            .Where(_ => lockButton.interactable)
            .Subscribe(_ => onLineSelect.Invoke(false))
            .AddTo(this);
    }

    public void SetLineInfo(int level, int price, Action<bool> onSelect)
    {
        Cost = price;
        
        header.SetLineInfo(level.ToString(), price.ToString());

        Level = level;

        onLineSelect = onSelect;
    }

    public void SetView(TalentView view)
    {
        // TalentsSettings grows in step with talentViews, so index i in both lists refers to the
        // same view.
        talentViews.Add(view);
        TalentsSettings.Add(view.Settings);
        
        view.transform.SetParent(talentContainer, false);

        view.Line = this;
        
        // Subscriptions are tied to the line's lifetime, not to the view's.
        view.OnSelectView.Subscribe(_ =>
        {
            selectImage.enabled = true;
            header.SetSelect(true);
        }).AddTo(this);
        
        view.OnDeselectView.Subscribe(_ =>
        {
            selectImage.enabled = false;
            header.SetSelect(false);
        }).AddTo(this);
    }

    public void Choose(TalentView talent)
    {
        // Keeps at most one chosen talent per line by clearing the previous choice before marking
        // the new one.
        if (SelectedTalent != null)
        {
            SelectedTalent.SetChoice(false);
        }
        
        SelectedTalent = talent;
        SelectedTalent.SetChoice(true);
    }

    public bool TryGetTalent(Talents.ITalent talent, out TalentView talentView)
    {
        // Matches by name: it returns the first view whose TalentName equals the talent's name, or
        // false with a null view when none matches.
        talentView = talentViews.FirstOrDefault(x => x.TalentName == talent.GetTalentName());
        return talentView != null;
    }

    public void SetLockButton()
    {
        lockButton.interactable = true;
    }

    public void TryUnlock()
    {
        // Only raises OnUnlock; nothing changes until something calls Unlock.
        OnUnlock.OnNext(this);
    }

    public void Unlock()
    {
        talentContainer.gameObject.SetActive(true);
        lockButton.interactable = false;
        logo.gameObject.SetActive(false);
        
        header.Unlock();

        // Deselection is reported here by hand because the lock button is now not interactable, so
        // its own deselect filter would drop the event.
        onLineSelect.Invoke(false);
    }

    public void SetOrnament(TalentLineOrnament.Side side)
    {
        ornament.SetSide(side);
        header.SetSide(side);
    }
}
