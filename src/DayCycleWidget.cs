/*
 * Drives the day-cycle HUD. When the map graph reports generation, each day-phase image gets a
 * color and a radial fill share. Every frame, a needle rotates to match the manager's current day
 * time. Awake reads the injected settings at once, so injection must come first.
 */
using System.Collections.Generic;
using Managers;
using ScrObj;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DayCycleWidget : MonoBehaviour
{
    [SerializeField] List<Image> dayPhases;
    [SerializeField] GameObject timeIndicator;

    DayCycleManager dayCycleManager;
    DayCycleSettings dayCycleSettings;
    MapGraphManager mapGraphManager;

    [Inject]
    void Init(DayCycleManager dayCycleManager, DayCycleSettings dayCycleSettings, MapGraphManager mapGraphManager)
    {
        this.dayCycleManager = dayCycleManager;
        this.dayCycleSettings = dayCycleSettings;
        this.mapGraphManager = mapGraphManager;
    } 
    
    void Awake()
    {
        float totalDayDuration = dayCycleSettings.TotalDayDuration;
        mapGraphManager.OnGenerated.Subscribe(_ =>
        {
            float tempDuration = totalDayDuration;
            UIHelper.InitWidgets(dayPhases, dayCycleSettings.Phases.Count, (index, widget) =>
            {
                // Phases are taken in reverse, and each fill is tempDuration over the total before
                // that phase's duration is subtracted. With durations 10, 20, 30 and total 60, the
                // widgets get fills of 1, 0.5 and about 0.17.
                DayPhaseSettings phaseSettings = dayCycleSettings.Phases[dayCycleSettings.Phases.Count - index - 1];
                widget.color = phaseSettings.uiColor;
                widget.fillAmount = tempDuration / totalDayDuration;
                tempDuration -= phaseSettings.duration;
            });
        }).AddTo(this);
        
        Observable.EveryUpdate().Subscribe(_ =>
        {
            // Day time 15 of 60 gives 90 degrees; the negated Z angle turns the needle clockwise.
            float angle = dayCycleManager.CurrentDayTime / totalDayDuration * 360;
            timeIndicator.transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
        }).AddTo(this);
    }
}
