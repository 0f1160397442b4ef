/*
 * Recolors the player sprite with a fresh copy of the shared color-change material for a chosen
 * palette, placed on the player's pallete renderer. Both ChangeToPalette overloads write numbered
 * shader color pairs from the palette's settings. They then drop earlier copies by material name,
 * append the new copy and record the palette's list position in CurrentColorPalleteIndex. The
 * value -1 means no palette has been applied yet, or that the palette passed in is not in the
 * list.
 */
using System;
using System.Linq;
using Architecture;
using Models;
using static Models.ColorData;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Managers
{
    public class PlayerColorManager
    {
        public int CurrentColorPalleteIndex = -1;
        private GameManager gameManager;
        private ScrObj.PlayerStats playerStats;
        private SpriteRenderer palleteRenderer;
        private const string parameterForOriginalColor = "_ReplaceColor";
        private const string parameterForNewColor = "_ReplacedColor";

        [Inject]
        public PlayerColorManager(GameManager gameManager, ScrObj.PlayerStats playerStats, PlayerStateBehaviour player)
        {
            this.gameManager = gameManager;
            this.playerStats = playerStats;
            palleteRenderer = player.PalleteRenderer;
        }
        
        public void ChangeRandomColorPallete()
        {
            // The integer Random.Range excludes its upper bound, so three palettes give index 0, 1
            // or 2.
            ChangeToPalette(Random.Range(0, playerStats.ColorData.ColorPalletes.Count));
        }

        public void ChangeToPalette(int index)
        {
            ColorData.ColorPallete pallete = playerStats.ColorData.ColorPalletes[index];
            CurrentColorPalleteIndex = index;

            Material originalMaterial = playerStats.ColorData.ChangeColorMaterial;
            // Each call gets its own material instance, so setting colors never changes the shared
            // asset other renderers may use.
            Material paletteMaterial = UnityEngine.Object.Instantiate(originalMaterial);

            for (int i = 0; i < pallete.ColorSettingses.Count; i++)
            {
                ReplaceColorSettings settieng = pallete.ColorSettingses[i];

                // Shader properties are numbered from 1, so setting 0 writes _ReplaceColor1 and
                // _ReplacedColor1, and setting 2 writes _ReplaceColor3 and _ReplacedColor3.
                paletteMaterial.SetColor($"{parameterForOriginalColor}{i + 1}", settieng.originalColor.ToColor());
                paletteMaterial.SetColor($"{parameterForNewColor}{i + 1}", settieng.newColor.ToColor());
            }

            // Unity names instantiated materials after the source plus "(Clone)", so this filter
            // removes the original and earlier palette copies, leaving exactly one palette
            // material after the append.
            palleteRenderer.materials = palleteRenderer.materials
                .Where(x => !x.name.Contains(originalMaterial.name)).ToArray();

            palleteRenderer.materials = palleteRenderer.materials.Append(paletteMaterial).ToArray();
        }

        public void ChangeToPalette(ColorData.ColorPallete pallete)
        {
            // IndexOf gives -1 when the palette is not one of the configured ones, yet the palette
            // is still applied.
            CurrentColorPalleteIndex = playerStats.ColorData.ColorPalletes.IndexOf(pallete);

            Material originalMaterial = playerStats.ColorData.ChangeColorMaterial;
            Material paletteMaterial = UnityEngine.Object.Instantiate(originalMaterial);

            for (int i = 0; i < pallete.ColorSettingses.Count; i++)
            {
                ReplaceColorSettings settieng = pallete.ColorSettingses[i];

                paletteMaterial.SetColor($"{parameterForOriginalColor}{i + 1}", settieng.originalColor.ToColor());
                paletteMaterial.SetColor($"{parameterForNewColor}{i + 1}", settieng.newColor.ToColor());
            }

            palleteRenderer.materials = palleteRenderer.materials
                .Where(x => !x.name.Contains(originalMaterial.name)).ToArray();

            palleteRenderer.materials = palleteRenderer.materials.Append(paletteMaterial).ToArray();
        }
    }
}
