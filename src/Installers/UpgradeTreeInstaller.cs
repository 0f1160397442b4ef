/*
 * Zenject installer for the upgrade tree screen. It binds UpgradeTreePresenter as an eagerly
 * created singleton under its interfaces and its own type. It also registers the given
 * UpgradeTreeWindow under the parent transform through Binding.BindWindow.
 */
using UI.Upgrades;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class UpgradeTreeInstaller : Installer<Transform, UpgradeTreeWindow, UpgradeTreeInstaller>
    {
        private Transform parent;
        private UpgradeTreeWindow upgradeTreeWindow;
        
        /// <summary>
        /// Zenject passes the parent transform and window prefab here when the installer is
        /// installed.
        /// </summary>
        private UpgradeTreeInstaller(Transform parent, UpgradeTreeWindow upgradeTreeWindow)
        {
            this.parent = parent;
            this.upgradeTreeWindow = upgradeTreeWindow;
        }
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UpgradeTreePresenter>().AsSingle().NonLazy();
            Utils.Binding.BindWindow<UpgradeTreeWindow>(Container, upgradeTreeWindow, parent);

        }
    }
}
