/*
 * Saved ultimate state: the cooldown value and a list of upgrade data, both fixed at construction.
 * The static using lets members and nested types of WeaponUltimate be named without qualification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static WeaponUltimate;

namespace Ultimate
{
    [System.Serializable]
    public class UltimateManagerData
    {
        public readonly float CoolDown;
        public readonly List<UltimateUpgradeData> UpgradeDatas;

        public UltimateManagerData(float coolDown, List<UltimateUpgradeData> upgradeDatas)
        {
            CoolDown = coolDown;
            UpgradeDatas = upgradeDatas;
        }
    }
}
