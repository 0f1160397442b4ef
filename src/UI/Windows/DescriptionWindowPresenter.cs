/*
 * Toggles the description window with the inventory input: each press after the stream's first
 * emission closes the window if it is active, otherwise opens it for the current player. On the
 * beach location the press counts only when the current player exists and is active; elsewhere the
 * player captured at construction must be active.
 */
using Managers;
using Models;
using UniRx;
using Zenject;

namespace UI.Windows
{
    public class DescriptionWindowPresenter : DataWindowPresenter<DescriptionWindow, PlayerStateBehaviour>
    {
        public DescriptionWindowPresenter(Modifiers.WindowInputManager windowInput, DescriptionWindow window,
            WindowsManager windowsManager, PlayersManager playersManager, LocationManager locationManager) :
            base(windowInput, window, windowsManager)
        {
            
            // Read once when the presenter is built and used by the non-beach check.
            PlayerStateBehaviour player = playersManager.Player;
            windowInput.Inventory.Skip(1).Where(_ => locationManager.IsBeach && playersManager.Player != null &&
                      playersManager.Player.gameObject.activeInHierarchy || !locationManager.IsBeach && player.gameObject.activeInHierarchy)
                .Subscribe(_ =>
           {
               if (window.gameObject.activeInHierarchy) Close();
               else Open(playersManager.Player);
           }).AddTo(disposable);
        }
    }
}
