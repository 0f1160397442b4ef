/*
 * Binds HubBirdItem and HubItemManager as singletons created when the container starts.
 */
using Hub;
using Zenject;

namespace Installers
{
    public class HubItemsInstaller : Installer<HubItemsInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<HubBirdItem>().AsSingle().NonLazy();
            Container.Bind<HubItemManager>().AsSingle().NonLazy();
        }
    }
}
