/*
 * A scene object that acts as a modifiable item with an icon and a slot. When acted on, it adds
 * itself to the player's modifiables list and hides its GameObject. Start builds a query over
 * nearby colliders on each player dash.
 */
using Effects;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

namespace Modifiers
{
    public class TestModifiableArtifact : MonoBehaviour, IModifiable, IActionable
    {
        [field: SerializeField] public Sprite Icon { get; set; }
        [field: SerializeField] public ModifierSlot Slot { get; set; }
        public Subject<Unit> OnSlotChanged { get; set; } = new();

        public LayerMask LayerMask;
        public float Radius = 20;

        private PlayerStateBehaviour playerStateBehaviour;
        private ScrObj.ModifiersSlotsSettings settings;

        [Inject]
        private void Init(PlayerStateBehaviour playerStateBehaviour, ScrObj.ModifiersSlotsSettings settings)
        {
            this.playerStateBehaviour = playerStateBehaviour;
            this.settings = settings;
        }

        private void Start()
        {
            // On each dash, this collects the colliders within Radius of the player on LayerMask.
            // It keeps only the non-null ones with an EffectManager on themselves or a parent.
            playerStateBehaviour.TriggersCollection.OnDash.SelectMany(_ =>
            {
                var t = Physics2D.OverlapCircleAll(playerStateBehaviour.transform.position, Radius, LayerMask);

                return t.ToObservable();
            }).Where(x => x != null && x.GetComponentInParent<EffectManager>() != null);
        }

        public void Act(GameObject actor)
        {
            // Nothing prevents repeated adds, and a ModifiableManager Reset would clear this
            // entry.
            playerStateBehaviour.ModifiableManager.Modifiables.Add(this);

            gameObject.SetActive(false);
        }
    }
}
