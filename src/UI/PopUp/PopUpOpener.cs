/*
 * Base hover and selection handler that keeps one pooled pop-up per opener. Pointer enter or
 * select opens it, pointer exit or deselect closes it, and each change is reported as true or
 * false through OnOpenClose. Subclasses write text into popUpSettings before calling the base
 * Open.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using UniRx;

namespace UI.PopUp
{
    public class PopUpOpener : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    { 
        [SerializeField] protected PopUpSettings popUpSettings;

        private PopUp.Pool popUpPool;
        private PopUp popUp;

        /// <summary>
        /// Defaults to false, so Open does nothing until other code enables it; Close ignores this
        /// flag.
        /// </summary>
        public bool Enabled { get; set; }

        private Subject<bool> onOpenClose = new();
        public IObservable<bool> OnOpenClose { get; set; }
        
        [Inject]
        private void Init(PopUp.Pool popUpPool)
        {
            this.popUpPool = popUpPool;
            // OnOpenClose stays null until injection runs.
            OnOpenClose = onOpenClose.AsObservable();
        }

        public virtual void Open()
        {
            if (!Enabled)
                return;

            onOpenClose.OnNext(true);

            // Closing the previous instance first keeps at most one pop-up per opener.
            if (popUp != null)
                popUp.Close(popUpPool);
            
            popUp = popUpPool.Spawn(popUpSettings);
            var canvas = popUp.GetComponent<Canvas>();
            if (canvas != null)
            {
                // Forces the pop-up's canvas into the "UI" sorting layer at order 300.
                canvas.overrideSorting = true;
                canvas.sortingLayerName = "UI";
                canvas.sortingOrder = 300;
            }
        }

        public virtual void Close()
        {
            onOpenClose.OnNext(false);
            
            if (popUp != null)
                popUp.Close(popUpPool);
            popUp = null;
        }

        public void OnSelect(BaseEventData eventData)
        {
            Open();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            Close();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Open();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Close();
        }
    }
}
