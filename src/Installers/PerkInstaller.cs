/*
 * Binds a single PerkFactory, constructed directly and created when the container starts.
 */
using Factories;
using Zenject;

namespace Installers
{
    public class PerkInstaller : Installer<PerkInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<PerkFactory>().FromNew().AsSingle().NonLazy();
        }
    }
}
