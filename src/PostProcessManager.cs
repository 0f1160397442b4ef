/*
 * Drives the screen post-processing: public Preset and Amount fields are polled every frame, and
 * each change rewrites the settings object and rebuilds the effect. SetPreset switches to a preset
 * for a given number of seconds and then falls back to the preset that was active before the
 * switch. SetFirePreset and SetFearPreset bypass that stream and rebuild the effect at once with
 * their own vignette values.
 */
using System;
using System.Linq;
using Architecture;
using UniRx;
using UnityEngine;

public class PostProcessManager : MonoBehaviour
{
    [SerializeField] private PostProcessUrp postProcessUrp;

    public PostProcessPreset Preset = PostProcessPreset.Default;
    /// <summary>
    /// The range only limits the inspector slider; SetPreset can assign any float, and the fury
    /// preset clamps or thresholds it where needed.
    /// </summary>
    [Range(0, 1)] public float Amount = 0;

    /// <summary>
    /// Carries the hold duration in seconds from SetPreset to the timer that restores the previous
    /// preset.
    /// </summary>
    private readonly Subject<float> setPreviousPresetWithDelay = new Subject<float>();

    private IDisposable disposableTimer;

    /// <summary>
    /// The preset to return to when the timer fires, written only when SetPreset changes to a
    /// different preset.
    /// </summary>
    private PostProcessPreset previousPreset;
    
    public enum PostProcessPreset
    {
        Default,
        Fury,
        Damage,
    }
    
    private void Start()
    {
        Reset();
        
        // Polling plus DistinctUntilChanged turns plain field writes into change events, so the
        // inspector or any caller can set these fields directly.
        var presetDistinct  = Observable.EveryUpdate().Select(_ => Preset).DistinctUntilChanged();
        var amountDistinct = Observable.EveryUpdate().Select(_ => Amount).DistinctUntilChanged();
 
        // CombineLatest needs a value from both streams; both emit on the first frame, so the
        // current preset is applied once at start and again whenever either field changes.
        presetDistinct.CombineLatest(amountDistinct, (preset, amount) => (preset, amount))
            .Subscribe(tuple =>
            {
                switch (tuple.preset)
                {
                    case PostProcessPreset.Default:
                        SetDefaultPreset();
                        break;
                    case PostProcessPreset.Fury:
                        SetFuryPreset(tuple.amount);
                        break;
                    case PostProcessPreset.Damage:
                        SetDamagePreset();
                        break;
                }

                // Rebuilds the effect after every settings change; without it the new values would
                // not be shown.
                postProcessUrp.Create();


            }).AddTo(this);
        
        // Each duration becomes a one-shot timer; when it fires, Preset returns to previousPreset
        // and Amount to zero, which the polling stream applies on the next frame.
        setPreviousPresetWithDelay
            .SelectManyLatest(x => Observable.Timer(TimeSpan.FromSeconds(x)))
            .Subscribe(_ =>
            {
                Preset = previousPreset;
                Amount = 0;
            })
            .AddTo(this);
    }
    
    private void OnDestroy()
    {
        Reset();
    }

    public void SetPreset(PostProcessPreset key, float duration, float amount = 1)
    {
        // A repeated call with the same preset keeps the earlier previousPreset, e.g. Default,
        // then Fury, then Fury again still returns to Default.
        if (Preset != key)
        {
            previousPreset = Preset;
        }
        // Clears bloom, vignette and distortion amounts left by the old preset, since the damage
        // preset only sets vignette values.
        SetDefaultPreset();
        Preset = key;
        Amount = amount;
        // Must follow the field writes so the timer starts for the preset just set.
        this.setPreviousPresetWithDelay.OnNext(duration);
    }

    private void Reset()
    {
        // The default preset zeroes amounts but does not toggle the vignette, bloom, aberration or
        // distortion switches, so those are set here.
        SetDefaultPreset();
        postProcessUrp.settings.Vignette = false;
        postProcessUrp.settings.Bloom = true;
        postProcessUrp.settings.ChromaticAberration = true;
        postProcessUrp.settings.Distortion = true;
        Amount = 0;
    }

    private void SetFuryPreset(float amount)
    {
        postProcessUrp.settings.Bloom = true;
        postProcessUrp.settings.BloomColor = Color.red;
        postProcessUrp.settings.BloomAmount = amount * 5;
        postProcessUrp.settings.BloomDiffuse = 1;
        postProcessUrp.settings.BloomThreshold = 0.65f;
        postProcessUrp.settings.BloomSoftness = 1;
        
        postProcessUrp.settings.Vignette = true;
        // Clamps softness into the range 0.001 to 0.6, e.g. amount 0.3 gives 0.3, amount 1 gives
        // 0.6 and amount 0 gives 0.001.
        postProcessUrp.settings.VignetteSoftness = amount <= 0 ? 0.001f : amount >= 0.6f ? 0.6f : amount;
        postProcessUrp.settings.VignetteAmount = 0;
        postProcessUrp.settings.VignetteColor = ColorStorage.UI.VignetteFury;
        // Aberration and glitch appear only at full strength: amount 1 enables both, while 0.99
        // gives neither; bloom scales as amount times five, so 1 gives 5.
        postProcessUrp.settings.ChromaticAberration = amount >= 1;
        postProcessUrp.settings.Offset = amount;
        postProcessUrp.settings.GlitchAmount = amount >= 1 ? 1 : 0;
        postProcessUrp.settings.Distortion = true;
        postProcessUrp.settings.LensDistortion = amount / 10;
        postProcessUrp.settings.LUT = false;
        postProcessUrp.settings.ImageFiltering = true;
        postProcessUrp.settings.Blur = false;
    }

    private void SetDefaultPreset()
    {
        // Resets amounts only; colours such as BloomColor and VignetteColor keep their last
        // values.
        postProcessUrp.settings.BloomAmount = 0;
        postProcessUrp.settings.BloomDiffuse = 0;
        postProcessUrp.settings.BloomThreshold = 0;
        postProcessUrp.settings.BloomSoftness = 0;
        
        postProcessUrp.settings.VignetteSoftness = 0.001f;
        postProcessUrp.settings.VignetteAmount = 0;
        
        postProcessUrp.settings.LensDistortion = 0;
        postProcessUrp.settings.FishEyeDistortion = 0;
        postProcessUrp.settings.Offset = 0;
        postProcessUrp.settings.GlitchAmount = 0;
        
        postProcessUrp.settings.ImageFiltering = true;
        postProcessUrp.settings.Saturation = 0.2f;
        postProcessUrp.settings.Contrast = 0.02f;
        postProcessUrp.settings.Exposure = 0.01f;
    }
    
    private void SetDamagePreset()
    {
        // Writes only vignette values, relying on SetDefaultPreset having run first for everything
        // else.
        postProcessUrp.settings.Vignette = true;
        postProcessUrp.settings.VignetteSoftness = 0.3f;
        postProcessUrp.settings.VignetteAmount = 0.2f;
    }

    /// <summary>
    /// Changes a separate softness field and rebuilds at once, outside the Preset and Amount
    /// stream.
    /// </summary>
    public void SetFirePreset(float value = 0.001f) {
        postProcessUrp.settings.Vignette = true;
        postProcessUrp.settings.VignetteSoftness2 = value;
        postProcessUrp.Create();
    }

    /// <summary>
    /// Same as the fire preset but on the third softness field, so the two can be shown together.
    /// </summary>
    public void SetFearPreset(float value = 0.001f) {
        postProcessUrp.settings.Vignette = true;
        postProcessUrp.settings.VignetteSoftness3 = value;
        postProcessUrp.Create();
    }

}
