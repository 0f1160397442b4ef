/*
 * Presenter for windows that need no data; Open asks the windows manager to open the window unless
 * it is already open.
 */
using Modifiers;

namespace UI.Windows
{
    public class WindowPresenter<T> : BaseWindowPresenter<T> where T : Window
    {
        public WindowPresenter(WindowInputManager windowInput, T window, WindowsManager windowsManager) : 
            base(windowInput, window, windowsManager)
        {
        }
        public virtual void Open()
        {
            if (window.IsOpened)
                return;
            windowsManager.Open(window);
        }
    }
}
