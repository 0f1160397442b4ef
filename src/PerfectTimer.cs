using UnityEngine;

/// <summary>
/// Times a window relative to the Time.time captured by Start. IsPerfect holds while the time past
/// startTime + finishTime lies between 0 and perfectTime.
/// </summary>
public class PerfectTimer
{
    #region Properties

    public float PerfectTime => perfectTime;
    /// <summary>
    /// This ignores startTime. A finishTime of 0 makes the float division infinite or NaN.
    /// </summary>
    public float Progress => (Time.time - currentTime) / finishTime;
    public float TimeAfterFinish => Time.time - currentTime - startTime - finishTime;
    /// <summary>
    /// For example, Start(1, 2, 0.5) at Time.time 10 gives true from Time.time 13 through 13.5.
    /// </summary>
    public bool IsPerfect => TimeAfterFinish >= 0 && TimeAfterFinish <= perfectTime;

    #endregion

    #region Fields

    private float startTime;
    private float finishTime;
    private float currentTime;
    private float perfectTime;

	#endregion

	#region PublicMethods

	public void Start(float startTime, float finishTime, float perfectTime)
	{
		this.startTime = startTime;
		this.finishTime = finishTime;
		this.perfectTime = perfectTime;

		currentTime = Time.time;
	}

	#endregion
}
