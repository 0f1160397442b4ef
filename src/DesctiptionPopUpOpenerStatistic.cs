/*
 * Shows a pooled player-stats popup while this element is hovered or selected. It hides the popup
 * on exit, on deselect, or when the description window closes. Open reads the player's stats and
 * showing weapons and formats them as strings. It then announces the opening through OnOpenClose
 * and replaces any popup already shown. OnOpenClose exists only after injection runs Init.
 */
using System;
using Managers;
using UI.PopUp;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class DesctiptionPopUpOpenerStatistic : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] protected PopUpSettings popUpSettings;

    PopUpPlayerStats.Pool popUpPool;
    PopUpPlayerStats popUp;
    
    const float AttackSpeedAppropriateValue = 10f;
    const float AttackSpeedMultiplier = 10f;
    protected PlayersManager playersManager;

    public bool Enabled { get; set; }

    Subject<bool> onOpenClose = new ();
    public IObservable<bool> OnOpenClose { get; set; }

    [Inject]
    void Init(PlayersManager playersManager, PopUpPlayerStats.Pool popUpPool, DescriptionWindowPresenter descriptionWindowPresenter)
    {
        this.playersManager = playersManager;
        this.popUpPool = popUpPool;

        OnOpenClose = onOpenClose.AsObservable();

        // Reacts only while a popup is live, so closing the window with none open emits nothing.
        descriptionWindowPresenter.OnClose.Where(_ => popUp != null)
            .Subscribe(_ => Close()).AddTo(this);
    }

    public void Open()
    {
        var playerView = playersManager.Player;
        
        // если без этой фигни - атака с меча криво отображается в описании
        float attackSpeed = 0; 
        // Equipment is scanned in order, and a later showing match overwrites attackSpeed; with no
        // match it stays 0.
        foreach (var equipment in playerView.Inventory.ActiveEquipmentViews)
        {
            if (equipment is DamagingEquipmentView<Bow> bow && bow.IsShowing)
            {
                // A bow's value scales with its charge time: a 0.5 s charge with multiplier 1.2,
                // times 10, gives 6.
                attackSpeed = bow.MinChargeSeconds * playerView.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.Value;
                attackSpeed *= AttackSpeedMultiplier;
            }
            
            if (equipment is DamagingEquipmentView<Weapon> weapon && weapon.IsShowing)
                attackSpeed = 1 / (playerView.StatsManagerPlayer.FirstSkillMinCharge.Value + playerView.StatsManagerPlayer.AttackStats.AttackDuration.Value);
        }

        // Math.Round without a mode rounds midpoints to even, so damage 12.5 shows as 12; crit
        // multiplier 1.5 shows as 150%.
        var info = new PlayerStatsInfo
        {
            Damage = $"{Math.Round(playerView.StatsManagerPlayer.Damage.Value)}",
            Defence = $"{Math.Round(playerView.StatsManagerPlayer.Defence.Value, 1)}",
            Speed = $"{Math.Round(playerView.StatsManagerPlayer.Speed.Value, 1)}",
            AttackSpeed = $"{Math.Round(attackSpeed, 1)}",
            DodgeChance = $"{Math.Round(playerView.StatsManagerPlayer.DodgePercent.Value, 1)}%",
            CritDamage = $"{Math.Round((playerView.StatsManagerPlayer.CritMultiplier.Value * 100), 1)}%",
            CritChance = $"{Math.Round(playerView.StatsManagerPlayer.CritChance.Value, 1)}%",
        };
        
        onOpenClose.OnNext(true);
        
        // Any existing popup returns to the pool first, so this opener holds at most one at a
        // time.
        popUp?.Close(popUpPool);
        popUp = popUpPool.Spawn(popUpSettings, info);
    }

    public void Close()
    {
        // Emits false even when no popup is open, because exit and deselect both call this.
        onOpenClose.OnNext(false);
        popUp?.Close(popUpPool);
        popUp = null;
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (enabled)
            Open();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Close();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enabled)
            Open();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Close();
    }
}
