/*
 * Binds the Outliner singleton and the camera and raw image used for the player's shield effect.
 */
using Custom;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Installers
{
    public class PlayerEffectsInstaller: Installer<Camera, RawImage, PlayerEffectsInstaller>
    {
        private Camera playerOutlineCamera;
        private RawImage playerOutlineRawImage;
        public PlayerEffectsInstaller(Camera playerOutlineCamera, RawImage playerOutlineRawImage)
        {
            this.playerOutlineCamera = playerOutlineCamera;
            this.playerOutlineRawImage = playerOutlineRawImage;
        }

        public override void InstallBindings()
        {
            Container.Bind<Outliner>().AsSingle();
            // The "ShieldEffect" id separates these from other Camera and RawImage bindings, so
            // consumers must inject with the same id to get these instances.
            Container.Bind<Camera>().WithId("ShieldEffect").FromInstance(playerOutlineCamera).AsSingle().NonLazy();
            Container.Bind<RawImage>().WithId("ShieldEffect").FromInstance(playerOutlineRawImage).AsSingle().NonLazy();

        }
    }
}
