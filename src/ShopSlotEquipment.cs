/*
 * A shop slot that, once injected, picks a random one-handed equipment, spawns its lying view
 * under the slot and raises its level with game difficulty. It then relays the view's OnActed
 * events through OnObjectTaken.
 */
using Architecture;
using Assets.Scripts.Shop;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class ShopSlotEquipment : ShopSlot
{
    private GameManager gameManager;
    private int levelUpPerLevel = 3;
    public override Subject<Transform> OnObjectTaken { get; } = new Subject<Transform>();

    [Inject]
    private void Init(GameManager gameManager, LyingEquipmentView.Factory equipmentFactory, Managers.ResourcesManager resourceManager, Managers.PlayersManager playersManager)
    {
        var player = playersManager.Player;
        this.gameManager = gameManager;
        var onlyOneHandEquips = resourceManager.Equipment.Values.Where(x => !x.IsTwoHanded);
        CreateEquip(onlyOneHandEquips.ToArray(), equipmentFactory, player);
    }

    private void CreateEquip(PlayerEquipment[] equips, LyingEquipmentView.Factory equipFactory, PlayerStateBehaviour player)
    {
        var equip = equips.GetRandomElement();
        var view = equipFactory.Create(equip, player);
        // Levels up once for each multiple of levelUpPerLevel up to the difficulty: difficulty 7
        // with the default 3 hits i = 3 and 6, so the view gets two level-ups.
        for (int i = 1; i < gameManager.Difficulty.Value + 1; i++)
        {
            if (i % levelUpPerLevel == 0)
            {
                view.LevelUp();
            }
        }
        // AddTo ties the relay to this component's lifetime.
        view.OnActed.Subscribe(OnObjectTaken).AddTo(this);
        // Passing false keeps the view's local position, so it is placed relative to the slot.
        view.transform.SetParent(transform, false);
        ShopObject.Value = view.GetComponent<ActionedObject>();
        hideWhenEnemiesAround.RefreshFrom(gameObject);
    }
}
