/*
 * Extension returning the unit suffix for a MeasureType. Percent gets a literal percent sign,
 * while Seconds and every other value get localized text.
 */
using UnityEngine;
using ScrObj;
using DG.Tweening;
using System.Security.Cryptography;
using UniRx;
using Architecture;

namespace Custom
{
    public static class MyMeasure
    {
        private const string KeyForUnits = "Measure/Units";
        private const string KeyForSeconds = "Measure/Seconds";

        public static string GetText(this MeasureType value)
        {
            switch (value)
            {
                case MeasureType.Percent:
                    return "%";
                case MeasureType.Seconds:
                    // A missing translation falls back to an empty string, so callers can append
                    // the result without a null check.
                    return LocalizationManager.GetText(KeyForSeconds) ?? "";
                default:
                    return LocalizationManager.GetText(KeyForUnits) ?? "";
            }
        }
    }
}
