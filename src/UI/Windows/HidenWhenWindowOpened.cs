/*
 * Polls every frame and hides its own game object while any window is open. The exception is when
 * the description window is active in the hierarchy; then the object stays visible.
 */
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Windows
{
    public class HidenWhenWindowOpened : MonoBehaviour
    {
        [Inject] private DescriptionWindow window;
        [Inject] private WindowsManager windowsManager;

        private void Awake()
        {
            Observable.EveryUpdate()
                .Subscribe(_ =>
                {
                    if (windowsManager.IsAnyWindowOpened && !window.gameObject.activeInHierarchy)
                        gameObject.SetActive(false);
                    else
                        gameObject.SetActive(true);
                }).AddTo(this);
        }
    }
} 
