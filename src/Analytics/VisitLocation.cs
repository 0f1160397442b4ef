/*
 * Sends one analytics event when this object starts, reporting the injected location manager's
 * current generation type and the player type from the players manager.
 */
using Managers;
using Zenject;
using UnityEngine;

namespace Analytics
{
    public class VisitLocation : MonoBehaviour
    {
        private PlayersManager playersManager;
        private LocationManager locationManager;

        [Inject]
        private void Init(PlayersManager playersManager, LocationManager locationManager)
        {
            this.playersManager = playersManager;
            this.locationManager = locationManager;
        }

        /// <summary>
        /// Relies on the fields set by Init, so injection has to happen before Start runs.
        /// </summary>
        private void Start()
        {
            TelraRix.EventManager.SendLocationVisited(locationManager.CurrentGenerationType, playersManager.GetPlayerType);
        }
    }
}
