/*
 * Every frame, moves this point along local x to half of the view's current x scale.
 */
using UnityEngine;
using UniRx;

public class BearShockwavePoint : MonoBehaviour
{
    [SerializeField] private Transform view;

    private void Start()
    {
        Observable
            .EveryUpdate()
            .Subscribe(_ =>
            {
                transform.localPosition = new Vector3(view.localScale.x/2, 0, 0);

            }).AddTo(this);
    }
}
