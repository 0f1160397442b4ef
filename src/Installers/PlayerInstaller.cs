/*
 * Binds PlayerStats and PlayerFactory as eagerly created singletons under their interfaces and own
 * types. It also adds AutoPlayerSpawner when auto-spawn is requested.
 */
using Factories;
using Player;
using ScrObj;
using Zenject;

namespace Installers
{
    public class PlayerInstaller : Installer<bool, PlayerInstaller>
    {
        private bool isAutoSpawn;
        public PlayerInstaller(bool isAutoSpawn)
        {
            this.isAutoSpawn = isAutoSpawn;
        }
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<PlayerStats>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PlayerFactory>().AsSingle().NonLazy();
            // With isAutoSpawn false no spawner is bound, so nothing here creates the player
            // automatically.
            if(isAutoSpawn)
                Container.BindInterfacesAndSelfTo<AutoPlayerSpawner>().AsSingle().NonLazy();
        }
    }
}
