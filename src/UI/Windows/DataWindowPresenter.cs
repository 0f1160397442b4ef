/*
 * Base for presenters whose window needs a data object: Open stores the data, asks the windows
 * manager to open the window and marks itself opened, ignoring null data or an already-open
 * window.
 */
using System;
using Modifiers;
using Object = UnityEngine.Object;

namespace UI.Windows
{
    public abstract class DataWindowPresenter<T,T2> : BaseWindowPresenter<T> where T : Window
    {
        /// <summary>
        /// Assigned only by Open; subclasses read it after opening.
        /// </summary>
        protected T2 data;
        public DataWindowPresenter(WindowInputManager windowInput, T window, WindowsManager windowsManager) :
            base(windowInput, window, windowsManager)
        {
        }

        public virtual void Open(T2 data)
        {
            if (data is null || window.IsOpened) 
                return;
            this.data = data;
            windowsManager.Open(window);
            IsOpened = true;
        }
    }
}
