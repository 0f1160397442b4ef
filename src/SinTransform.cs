/*
 * Bobs an object around its local position along the chosen axes. Each frame it adds a sine-based
 * step to the current position. Disabling the object puts it back at the position recorded in
 * Start and resets the phase.
 */
using System;
using UniRx;
using UnityEngine;

public class SinTransform : MonoBehaviour
{
    [SerializeField]
    private float offset;
    [SerializeField]
    private bool xAxis;
    [SerializeField]
    private bool yAxis;
    [SerializeField]
    private bool zAxis;
    [SerializeField]
    private float speed = 1;
    [SerializeField]
    private float limit = 1;
    [SerializeField]
    private float amplitude = 1;
    [SerializeField]
    private bool reduceCurrentTime;

    private Vector3 startedPosition;
    private float currentTime;

    /// <summary>
    /// In the editor, limit is kept at 1 or above, so the division below never divides by zero or
    /// by a tiny value.
    /// </summary>
    private void OnValidate()
    {
        if (limit < 1)
            limit = 1;
    }

    private void OnDisable()
    {
        // With reduceCurrentTime on, the phase restarts from the moment of disabling. Otherwise it
        // follows global Time.time.
        currentTime = reduceCurrentTime ? Time.time : 0;
        transform.localPosition = startedPosition;
    }

    void Start()
    {

        startedPosition = transform.localPosition;
        currentTime = reduceCurrentTime ? Time.time : 0;

        // Per-frame step = (sin(2π·speed·(t−currentTime))·deltaTime + offset) / limit · amplitude.
        // Example: speed 1, elapsed 0.25 s gives sin = 1, and with deltaTime 0.02, offset 0, limit
        // 1, amplitude 1 the step is 0.02. offset is not scaled by deltaTime, so a non-zero offset
        // adds a constant drift every frame.
        Observable.EveryUpdate().Where(_ => gameObject.activeInHierarchy).Select(_ => (Mathf.Sin((Time.time - currentTime) * speed * 2 * Mathf.PI)
        * Time.deltaTime + offset) / limit * amplitude).Subscribe(x =>
        {
            var xPos = transform.localPosition.x;
            var yPos = transform.localPosition.y;
            var zPos = transform.localPosition.z;

            // The same step goes to every enabled axis, so enabling two axes moves the object
            // diagonally.
            if (xAxis)
                xPos += x;
            if (yAxis)
                yPos += x;
            if (zAxis)
                zPos += x;

            transform.localPosition = new Vector3(xPos, yPos, zPos);
        }
        ).AddTo(this);
    }



}
