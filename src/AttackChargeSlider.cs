/*
 * Drives one slider from the charge of the player's chargeable weapons: the value follows the
 * current attack charge, the maximum follows the charge cap, and the fill colour switches when a
 * perfect charge is available. Start builds one stream for the secondary weapon and one per
 * primary-hand equipment view, and SliderChanging subscribes each of them to the same slider, so
 * whichever source emits last sets what is shown.
 */
using System;
using System.Linq;
using Custom;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Utils;
using Zenject;

[RequireComponent(typeof(Slider))]
public class AttackChargeSlider : MonoBehaviour
{
    private PlayerStateBehaviour playerStateBehaviour;
    private Slider slider;
    private Image fillImage;

    [Inject]
    public void Init(PlayerStateBehaviour playerStateBehaviour)
    {
        this.playerStateBehaviour = playerStateBehaviour;
    }

    private void Awake()
    {
        slider = GetComponent<Slider>();
        // Needs a child named Fill with an Image; the slider fill is recoloured through it.
        fillImage = slider.transform.Find("Fill").GetComponent<Image>();
    }

    private void Start()
    {
        var inventory = playerStateBehaviour.Inventory;

        var isMeleeChargingStream = inventory.SecondaryWeaponView
            .Where(weaponView => weaponView is IChargeable)
            .Select(weaponView => weaponView as IChargeable);

        // Entering any of these states re-sends the melee weapon's current maximum through
        // SliderChanging, so the slider maximum is reset to that weapon when its action starts.
        var isMeleeChargingUpdateStream = playerStateBehaviour.CurrentState
            .Where(currentState => currentState is ShootStatePlayer
                                   || currentState is MineStatePlayer || currentState is PrepareJumpStatePlayer)
            .SelectTo(Unit.Default);

        // The equipment list is read once here; each view is wrapped in a ReactiveProperty that
        // emits it once, and is kept only if it is IChargeable.
        foreach (var primaryHandView in inventory.PrimaryHandView.EquipmentViews.ToReactiveCollection())
        {
            var isRangedChargingUpdateStream = playerStateBehaviour.CurrentState
                .Where(currentState => currentState is PrepareStatePlayer || currentState is BowAttackStatePlayer)
                .SelectTo(Unit.Default);
            
            var isRangeChargingStream = new ReactiveProperty<PlayerEquipmentView>(primaryHandView)
                .Where(weaponView => weaponView is IChargeable)
                .Select(weaponView => weaponView as IChargeable)
                .AsObservable();

            SliderChanging(isRangeChargingStream, isRangedChargingUpdateStream);
        }
        
       
        SliderChanging(isMeleeChargingStream, isMeleeChargingUpdateStream);

        fillImage.color = ColorStorage.Knight.AttackChargeSlider;
    }

    private void SliderChanging(IObservable<IChargeable> stream, IObservable<Unit> updateMaxValueStream)
    {
        stream.SelectManyLatest(chargeableWeaponView =>
            {
                var maxValueStream = chargeableWeaponView.AttackCharge.MaxValue.ObservableValue;
                // Whenever updateMaxValueStream fires, the latest known maximum is sent again;
                // WithLatestFrom emits nothing until the maximum stream has produced a value.
                var updateMaxValueStreamWithDefaultValue = updateMaxValueStream
                    .WithLatestFrom(maxValueStream, (_, value) => value);

                return chargeableWeaponView.AttackCharge.MaxValue.ObservableValue
                    .Merge(updateMaxValueStreamWithDefaultValue);
            })
            .Subscribe(maxCharge => { slider.maxValue = maxCharge; }).AddTo(this);
        
        stream.SelectManyLatest(chargeableWeaponView => chargeableWeaponView.AttackCharge.ObservableValue)
            .Subscribe(attackCharge => { slider.value = attackCharge; }).AddTo(this);
        

        stream.SelectManyLatest(chargeableWeaponView => chargeableWeaponView.IsPerfectAvailable)
            .Subscribe(isPerfect =>
            {
                fillImage.color = isPerfect
                    ? ColorStorage.Knight.PerfectAttackChargeFill
                    : ColorStorage.Knight.AttackChargeSlider;
            }).AddTo(this);
    }
}
