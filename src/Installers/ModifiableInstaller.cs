/*
 * Zenject installer for runes and the modifier choice screen. It binds a RuneView factory from the
 * given prefab and registers ChooseModifierWindow under the parent transform. It also binds
 * ChooseModifierPresenter as a singleton under its interfaces and itself.
 */
using Modifiers;
using Modifiers.Runes;
using UnityEngine;
using Utils;
using Zenject;

namespace Installers
{
    public class ModifiableInstaller : Installer<RuneView, Transform, ChooseModifierWindow, ModifiableInstaller>
    {
        private RuneView rune;
        private Transform parent;
        private ChooseModifierWindow chooseModifierWindow;

        private ModifiableInstaller(RuneView rune, Transform parent, ChooseModifierWindow chooseModifierWindow)
        {
            this.rune = rune;
            this.parent = parent;
            this.chooseModifierWindow = chooseModifierWindow;
        }
        
        public override void InstallBindings()
        {
            Binding.BindFactory<RuneView, RuneView.Factory>(Container, rune);
            Binding.BindWindow<ChooseModifierWindow>(Container, chooseModifierWindow, parent);
            // No NonLazy here, so the presenter is built only when first requested or needed by an
            // interface binding.
            Container.BindInterfacesAndSelfTo<ChooseModifierPresenter>().AsSingle();
        }
    }
}
