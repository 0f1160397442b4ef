/*
 * Feeds the player's hit and kill streams into two combo counters, each built with 6. Both
 * counters are saved and loaded together as one data object. The stream subscriptions live until
 * Dispose.
 */
using Custom.Values;
using Models.Memento;
using System;
using UniRx;

public class ComboManager : IDisposable
{
    private PlayerStateBehaviour playerState;

    private CompositeDisposable disposable = new CompositeDisposable();

    public ComboValue HitCombo = new ComboValue(6);
    public ComboValue KillCombo = new ComboValue(6);

    public ComboManager(PlayerStateBehaviour state)
    {
        playerState = state;

        playerState
            .OnHit
            .Subscribe(HitCombo.AddStream)
            .AddTo(disposable);
        playerState
            .OnKill
            .Subscribe(KillCombo.AddStream)
            .AddTo(disposable);
    }
    public void Dispose()
    {
        disposable.Dispose();
    }
    public void Load(ComboManagerData data)
    {
        HitCombo.Load(data.HitComboData);
        KillCombo.Load(data.KillComboData);
    }
    public ComboManagerData Save()
    {
        // Hit data goes first and kill data second, and Load reads them back from the matching
        // fields.
        return new ComboManagerData(HitCombo.Save(), KillCombo.Save());
    }
}
