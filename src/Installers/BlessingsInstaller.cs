/*
 * Zenject installer for the blessing choice screen. It binds ChooseBlessingPresenter as an eagerly
 * created singleton under its interfaces and its own type. It also registers the given
 * ChooseBlessingWindow under the parent transform through the shared Binding.BindWindow helper.
 */
using UI.Windows;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class BlessingsInstaller : Installer<Transform, ChooseBlessingWindow, BlessingsInstaller>
    {
        private Transform parent;
        private ChooseBlessingWindow chooseBlessingsWindow;
        
        /// <summary>
        /// Zenject's Installer generic passes the transform and window to this constructor when the
        /// installer is installed.
        /// </summary>
        private BlessingsInstaller(Transform parent, ChooseBlessingWindow chooseBlessingsWindow)
        {
            this.parent = parent;
            this.chooseBlessingsWindow = chooseBlessingsWindow;
        }

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ChooseBlessingPresenter>().AsSingle().NonLazy();
            Utils.Binding.BindWindow<ChooseBlessingWindow>(Container, chooseBlessingsWindow, parent);
        }
    }
}
