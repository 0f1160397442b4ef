/*
 * Binds CameraManager and BoundingShapeContainer to components found in the context's scene
 * hierarchy, each as a singleton created at install time.
 */
using Utils;
using Zenject;

namespace Installers
{
    public class CameraInstaller : Installer<CameraInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<CameraManager>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<BoundingShapeContainer>().FromComponentInHierarchy().AsSingle().NonLazy();
        }
    }
}
