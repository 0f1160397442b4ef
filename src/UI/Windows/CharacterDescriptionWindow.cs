/*
 * Builds a description list for one player from pooled elements: the character itself in
 * characterContainer, then its primary weapon, secondary weapon and ultimate in elementsContainer
 * when each is present. Every spawned element is recorded in elements, so SetPlayer and Close can
 * return them to the pool. SetPlayer first despawns the previous set, so calling it again for
 * another player rebuilds the list instead of appending.
 */
using System.Collections.Generic;
using Models;
using UI.General;
using UnityEngine;
using Zenject;

namespace UI.Windows
{
    public class CharacterDescriptionWindow : Window
    {
        [SerializeField] private Transform characterContainer;
        [SerializeField] private Transform elementsContainer;

        /// <summary>
        /// Every element currently spawned by this window; it is emptied on each rebuild and on
        /// Close.
        /// </summary>
        private List<CharacterDescriptionElement> elements = new();
        private CharacterDescriptionElement.Pool elementPool;

        [Inject]
        private void Init(CharacterDescriptionElement.Pool elementPool)
        {
            this.elementPool = elementPool;
        }

        public void SetPlayer(PlayerStateBehaviour playerStateBehaviour)
        {
            // Returns the previous player's elements to the pool before building new ones.
            elements.ForEach(x => elementPool.Despawn(x));
            elements.Clear();
            DescriptionData character = playerStateBehaviour.PlayerStats.DescriptionData;
            var element = elementPool.Spawn(characterContainer, character.Name, character.Description, character.Icon);
            // The character entry has no background and a 24-point description, unlike the
            // equipment entries, which get a background.
            element.SetEnableBackground(false);
            element.SetDescriptionFontSize(24);
            elements.Add(element);
            PlayerEquipmentView primaryWeaponView = playerStateBehaviour.Inventory.PrimaryWeaponView.Value;
            // A weapon slot with no equipment gets no entry; the slot's view value itself is read
            // without a null check.
            if (primaryWeaponView.Equipment != null)
            {
                // Falls back to a fixed text when the weapon has no perk.
                string text = primaryWeaponView.Perk != null ? primaryWeaponView.Perk.GetDescription() : "Нет перка!";
                var primaryWeaponElement = elementPool.Spawn(elementsContainer, primaryWeaponView.Equipment.Name, text,
                    primaryWeaponView.UISprite);
                primaryWeaponElement.SetEnableBackground(true);
                elements.Add(primaryWeaponElement);
            }
            PlayerEquipmentView secondaryWeaponView =playerStateBehaviour.Inventory.SecondaryWeaponView.Value;
            if (secondaryWeaponView.Equipment != null)
            {
                string text = secondaryWeaponView.Perk != null ? secondaryWeaponView.Perk.GetDescription() : "Нет перка!";
                var secondaryWeaponElement = elementPool.Spawn(elementsContainer, secondaryWeaponView.Equipment.Name, text,
                    secondaryWeaponView.UISprite);
                secondaryWeaponElement.SetEnableBackground(true);
                elements.Add(secondaryWeaponElement);
            }

            WeaponUltimate weaponUltimate = playerStateBehaviour.UltimateManager.WeaponUltimate;
            // The ultimate entry appears only when one is equipped.
            if (weaponUltimate != null)
            {
                var ultimateElement = elementPool.Spawn(elementsContainer, weaponUltimate.Name, weaponUltimate.Description,
                    weaponUltimate.Icon);
                ultimateElement.SetEnableBackground(true);
                elements.Add(ultimateElement);
            }
        }

        public override void Close()
        {
            // Despawns before closing so the pool gets every element back.
            elements.ForEach(x => elementPool.Despawn(x));
            elements.Clear();
            
            
            
            base.Close();
        }
    }
}
