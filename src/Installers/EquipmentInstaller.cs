/*
 * Zenject installer for equipment and upgrade screens. It binds a ModifierSlotFactory singleton
 * and a factory for LyingEquipmentView built from the given prefab. It also registers the weapon
 * and ultimate upgrade windows under the parent transform.
 */
using Modifiers;
using UI.Windows;
using UnityEngine;
using Utils;
using Zenject;

namespace Installers
{
    public class EquipmentInstaller : Installer<LyingEquipmentView, Transform, UpgradeWeaponWindow, UpgradeUltimateWindow, EquipmentInstaller>
    {
        private Transform parent;
        private LyingEquipmentView lyingEquipment;
        private UpgradeWeaponWindow upgradeWeaponWindow;
        private UpgradeUltimateWindow upgradeUltimateWindow;
        
        private EquipmentInstaller(LyingEquipmentView lyingEquipment, Transform parent, 
            UpgradeWeaponWindow upgradeWeaponWindow, UpgradeUltimateWindow upgradeUltimateWindow)
        {
            this.lyingEquipment = lyingEquipment;
            this.parent = parent;
            this.upgradeWeaponWindow = upgradeWeaponWindow;
            this.upgradeUltimateWindow = upgradeUltimateWindow;
        }
        
        public override void InstallBindings()
        {
            // Without NonLazy, the factory is created the first time something requests it.
            Container.Bind<ModifierSlotFactory>().FromNew().AsSingle();
            // Spawned LyingEquipmentView objects come from the lyingEquipment prefab passed in.
            Binding.BindFactory<LyingEquipmentView, LyingEquipmentView.Factory>(Container, lyingEquipment);
            Binding.BindWindow<UpgradeWeaponWindow>(Container, upgradeWeaponWindow, parent);
            Binding.BindWindow<UpgradeUltimateWindow>(Container, upgradeUltimateWindow, parent);
        }
    }
}
