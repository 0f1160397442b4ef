/*
 * Holds a disabled color, a text label and an injected players manager; its Start does nothing.
 */
using Managers;
using TMPro;
using UnityEngine;
using Zenject;

namespace UI.Quests
{
    public class QuestUIBear : MonoBehaviour
    {
        [SerializeField] private Color disabledColor;
        [SerializeField] private TextMeshProUGUI text;

        [Inject] private PlayersManager playersManager;

        private void Start()
        {
        }
    }
}
