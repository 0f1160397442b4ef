/*
 * Drives the rune removal window. Open fills the window with blessing entries and listens for the
 * apply input. Each accepted removal spends one point of GameManager.Progress, lays out the slot's
 * runes through RunesPlace and resets the slot. The input path keeps the window open, while Apply
 * also closes it.
 */
using Architecture;
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;
using static Yaga;

public class RunesRemoverPresenter : DataWindowPresenter<RunesRemoverWindow, BlessingData[]>
{
    private RunesPlace runesPlace;
    private GameManager gameManager;

    public RunesRemoverPresenter(WindowInputManager windowInput, RunesRemoverWindow window, WindowsManager windowsManager, RunesPlace runesPlace, GameManager gameManager) : base(windowInput, window, windowsManager)
    {
        this.runesPlace = runesPlace;
        this.gameManager = gameManager;
    }

    public override void Open(BlessingData[] datas)
    {
        base.Open(datas);
        window.SetViews(datas);
        windowInput.Apply.Where(x => window.gameObject.activeInHierarchy).Where(_ => gameManager.Progress.Value > 0).Subscribe(_ =>
        {
            if (window.ActiveView == null) return;
            gameManager.Progress.Value--;
            RemoveRunes();
        }).AddTo(disposable);
    }

    public override void Apply()
    {
        base.Apply();

        if (window.ActiveView == null || gameManager.Progress.Value <= 0) return;
        
        gameManager.Progress.Value--;
        RemoveRunes();
        Close();
    }

    private void RemoveRunes()
    {
        // Collects the slot's extensions plus the effect key once per effect level: extensions [A]
        // with level 2 give [A, key, key].
        var runes = window.ActiveView.Slot.Extensions;

        for (int i = 0; i < window.ActiveView.Slot.EffectLevel; i++)
        {
            runes.Add(window.ActiveView.Slot.EffectKey);
        }
        
        runesPlace.PlaceRunes(runes.ToArray());
        window.ActiveView.Slot.Reset();
    }
}
