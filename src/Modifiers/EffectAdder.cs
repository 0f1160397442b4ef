/*
 * Puts one configured effect type and level into the slot of the sibling IModifiable component,
 * exactly once. The add happens on the first frame update after Start, and then the filter shuts
 * off.
 */
using Effects.Base;
using System;
using System.Linq;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Modifiers
{
    [RequireComponent(typeof(IModifiable))]
    public class EffectAdder : MonoBehaviour
    {
        [SerializeField, Inherits(typeof(Effect))] private TypeReference effectId;

        [SerializeField] private int effectLevel;

        /// <summary>
        /// Cleared after the first add, so the Where filter blocks every later frame.
        /// </summary>
        private bool isAdd = true;

        private IModifiable modifiable;

        private void Start()
        {
            modifiable = GetComponent<IModifiable>();
            gameObject.UpdateAsObservable().Where(_ => isAdd).Subscribe(_ =>
            {
                modifiable.Slot.AddEffect(effectId, effectLevel);
                isAdd = false;
            }).AddTo(this);
        }

        private void OnValidate()
        {
            modifiable = GetComponent<IModifiable>();
        }
    }
}
