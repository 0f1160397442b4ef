/*
 * Charging effect made of a particle system and a light that follow a given transform. OnSpawned
 * hides everything and starts a per-frame subscription that copies the parent's position, with z
 * set to 0, while the object is active. Show and Pause then switch visibility and playback.
 */
using UnityEngine;
using Zenject;
using UniRx;
using Custom;
using Managers;
using System;

public class PowerShootChargingVFX : MonoBehaviour, IPoolable<Transform>
{
    [SerializeField] private ParticleSystem vfx;
    [SerializeField] private GameObject light;

    void Awake()
    {
        // Stopped here so nothing plays until Show(true) or Pause(false).
        vfx.Stop();
    }

    public void OnDespawned()
    {
       
    }

    public void Pause(bool status)
    {
        // Pause(true) hides the light and freezes the particles where they are; Pause(false) shows
        // the light and resumes them.
        light.SetActive(!status);
        if (status)
        {
            vfx.Pause();
        }
        else
        {
            vfx.Play();
        }
    }

    public void Show(bool status)
    {
        gameObject.SetActive(status);
        light.SetActive(status);
        if (status)
        {
            vfx.Play();
        }
        else
        {
            vfx.Stop();
        }
    }
    private bool destroyed;
    private IDisposable updateSubscription;
    private void OnDestroy()
    {
        destroyed = true;
    }
    // Метод для VFX в атаке Пули
    public void OnSpawned(Transform parent)
    {
        vfx.Stop();
        light.SetActive(false);
        gameObject.SetActive(false);
        // Disposing the previous subscription keeps repeated spawns from stacking followers that
        // still track an older parent.
        updateSubscription?.Dispose();
        updateSubscription = Observable
        .EveryUpdate()
        .Where(_ => destroyed == false)
        .Where(_ => gameObject != null && gameObject.activeInHierarchy)
        .Subscribe(_ =>
        {
            transform.position = MyVector.ResetZAxis(parent.position, 0f);
        })
        .AddTo(this);
    }

    // Класс, для получения области из пула на основе Base библиотеки
    public class Pool : MyMonoPool<Transform, PowerShootChargingVFX>
    {
    }
}
