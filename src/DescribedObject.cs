/*
 * Activates a UI object while a player is registered by the attached TriggeredObject and
 * deactivates it on exit, including the exit that TriggeredObject sends when destroyed.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

[RequireComponent(typeof(TriggeredObject))]
public class DescribedObject : MonoBehaviour
{
    [SerializeField] private GameObject ui;

    private TriggeredObject triggeredObject;

    private void Awake()
    {
        triggeredObject = GetComponent<TriggeredObject>();

        triggeredObject.OnTriggered.Subscribe(_ => Show()).AddTo(this);
        triggeredObject.OnTriggerExit.Subscribe(_ => Hide()).AddTo(this);
    }

    public void Show()
    {
        ui.gameObject.SetActive(true);
    }

    public void Hide()
    {
        ui.gameObject.SetActive(false);
    }
}
