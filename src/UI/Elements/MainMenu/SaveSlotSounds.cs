/*
 * Plays a dedicated FMOD save-slot event at this transform in place of the inherited ButtonSounds
 * click; all other sound behaviour comes from ButtonSounds.
 */
using Architecture;
using Custom;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Models;

namespace UI.Elements.MainMenu
{
    public class SaveSlotSounds : ButtonSounds
    {
        public override void PlayClick()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/SaveSlotApply", transform, null, 0f, true, true));
        }
    }
}
