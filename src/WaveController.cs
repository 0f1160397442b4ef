using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Loops a fade-out then fade-in on each wave sprite with DOTween, giving each sprite its own
/// random durations and pauses. Play starts only while isPlayed is false, and Pause or Stop clear
/// that flag. Start plays automatically when playOnStart is set, and OnDestroy kills the tweens.
/// </summary>
public class WaveController : MonoBehaviour
{
	#region SerializeFields

    [SerializeField] private float minDuration = 0.5f;
    [SerializeField] private float maxDuration = 1.5f;
    [SerializeField] private float minDelay;
    [SerializeField] private float maxDelay;
    [SerializeField] private bool playOnStart = true;
    [SerializeField] private SpriteRenderer[] waveViews;


	#endregion

	#region Fields

	private bool isPlayed = false;
    private List<Tween> viewsTween = new List<Tween>();

    #endregion

    #region MonoBehaviour Events

    private void Start()
    {
	    if (!playOnStart)
	    {
		    return;
	    }
	    
	    Play();
    }

    #endregion

    #region PublicMethods

    public void Play()
    {
	    if (isPlayed)
	    {
		    return;
	    }

	    isPlayed = true;

        foreach (var view in waveViews)
        {
            // SetLoops(-1) repeats forever. The random values drawn in BuildFade are fixed for
            // that tween, so every loop of a view repeats the same timing.
            viewsTween.Add(BuildFade(view).Play().SetLoops(-1));
        }
    }

    public void Pause()
    {
        isPlayed = false;
        viewsTween.ForEach(x => x.Pause());
    }

    public void Stop()
    {
        isPlayed = false;
        viewsTween.ForEach(x => x.Kill());
    }

    #endregion

    #region PrivateMethods

    private Tween BuildFade(SpriteRenderer waveView)
    {
        var sequence = DOTween.Sequence();

        // From(1, true, false) sets alpha to 1 immediately, so each loop starts fully visible
        // whatever the current alpha is.
        sequence.Append(waveView.DOFade(0, UnityEngine.Random.Range(minDuration, maxDuration)).From(1, true, false));
        // A minDelay and maxDelay of 0 leave no pause between fades.
        sequence.AppendInterval(UnityEngine.Random.Range(minDelay, maxDelay));
        sequence.Append(waveView.DOFade(1, UnityEngine.Random.Range(minDuration, maxDuration)).From(0, true, false));
        sequence.AppendInterval(UnityEngine.Random.Range(minDelay, maxDelay));

        return sequence;
    }

    private void OnDestroy()
    {
        // Stop kills the tweens so they do not outlive the sprites they fade.
        Stop();
    }

    #endregion
}
