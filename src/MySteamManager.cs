/*
 * Links the game to Steam once the Steam client is initialised. It writes each achievement the
 * achievement manager reports as completed to Steam. While the Steam overlay is open, it pauses
 * the audio buses, player input and time. Dispose releases the overlay callback and the
 * achievement subscription.
 */
using Achievements;
using FMODUnity;
using Helpers;
using Managers;
using Steamworks;
using System;
using UniRx;
using Zenject;

public class MySteamManager : IDisposable, IInitializable
{
    private readonly PlayersManager playersManager;
    private readonly AchievementManager achievementManager;
    /// <summary>
    /// This reference keeps the overlay callback registered until Dispose.
    /// </summary>
    protected Callback<GameOverlayActivated_t> overlayIsOn;
    private readonly CompositeDisposable compositeDisposable = new();

    public MySteamManager(PlayersManager playersManager, AchievementManager achievementManager)
    {
        this.playersManager = playersManager;
        this.achievementManager = achievementManager;
    }

    public void Initialize()
    {
        if (!SteamManager.Initialized)
        {
            // Nothing is registered when Steam is not running, so overlayIsOn stays null. Dispose
            // allows for that.
            return;
        }

        overlayIsOn = Callback<GameOverlayActivated_t>.Create(PauseGameIfSteamOverlayOn);

        achievementManager.OnAchievementCompleted
            .Subscribe(x =>
            {
                try
                {
                    SteamUserStats.GetAchievement(x.Id, out var achieved);

                    if (achieved)
                    {
                        // An achievement Steam already marks as achieved is not set or stored
                        // again.
                        return;
                    }

                    SteamUserStats.SetAchievement(x.Id);
                    SteamUserStats.StoreStats();
                }
                catch (Exception e)
                {
                    // Steam call failures are logged as warnings and do not leave the subscriber.
                    UnityEngine.Debug.LogWarning("Steam Exception: " + e);
                }
            })
            .AddTo(compositeDisposable);
    }

    private void PauseGameIfSteamOverlayOn(GameOverlayActivated_t callback)
    {
        // Zero means the overlay has closed, so sound, input and time resume.
        if (callback.m_bActive == 0)
        {
            RuntimeManager.GetBus("bus:/SFX").setPaused(false);
            RuntimeManager.GetBus("bus:/MUSIC").setPaused(false);
            RuntimeManager.GetBus("bus:/UI").setPaused(false);

            playersManager.Players.ForEach(player =>
            {
                player.PlayerInputManager.SetActive(true);
            });
            TimeScaleHelper.Reset();

            return;
        }

        // The overlay has opened.
        RuntimeManager.GetBus("bus:/SFX").setPaused(true);
        RuntimeManager.GetBus("bus:/MUSIC").setPaused(true);
        RuntimeManager.GetBus("bus:/UI").setPaused(true);

        playersManager.Players.ForEach(player =>
        {
            player.PlayerInputManager.SetActive(false);
        });
        TimeScaleHelper.Pause();
    }

    public void Dispose()
    {
        overlayIsOn?.Dispose();
        compositeDisposable?.Dispose();
    }
}
