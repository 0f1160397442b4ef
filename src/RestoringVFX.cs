using UnityEngine;
using Zenject;

public class RestoringVFX : MonoBehaviour, IPoolable<Transform>
{
    public void OnDespawned()
    {
      
    }
    public void Show(bool status)
    {
        gameObject.SetActive(status);
    }
    // Метод для VFX в атаке рестор
    public void OnSpawned(Transform parent)
    {
        // Spawns hidden until Show(true), placed at the parent and then following it.
        gameObject.SetActive(false);
        transform.position = parent.position;
        transform.parent = parent;
    }

    // Класс, для получения области из пула на основе Base библиотеки
    public class Pool : Custom.MyMonoPool<Transform, RestoringVFX>
    {
    }
}
