using UnityEngine;
using CalibrationUnit = VRMeeting.SavedData.CalibrationUnit;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The user height of the height information menu. It is kept in meters and shown as two digits:
    /// meters and centimeters (metric) or feet and inches (imperial).
    /// </summary>
    public class HeightInformationMenuModel : MenuModel
    {
        /// <summary>
        /// The limits are in meters whatever unit is shown. ClampHeight snaps them to the current
        /// unit.
        /// </summary>
        public const float MinHeightMeters = 1.0f;
        public const float MaxHeightMeters = 2.5f;
        public const float DefaultHeightMeters = 1.7f;

        /// <summary>
        /// One inch is exactly 0.0254 m, so one foot is 0.3048 m.
        /// </summary>
        private const float MetersPerInch = 0.0254f;
        private const int InchesPerFoot = 12;
        private const int CentimetersPerMeter = 100;
        /// <summary>
        /// Tolerance for float error in the limit checks. For example, 1.0 / 0.01 may come out just
        /// above 100 and would otherwise ceil to 101 cm.
        /// </summary>
        private const float Epsilon = 0.0001f;

        private float heightMeters = DefaultHeightMeters;

        public CalibrationUnit CurrentUnit { get; set; } = CalibrationUnit.Metric;

        public float HeightMeters
        {
            get { return heightMeters; }
        }

        public void SetMetric(float metricHeight)
        {
            heightMeters = metricHeight;
        }

        public void SetToDefaultHeight()
        {
            heightMeters = DefaultHeightMeters;
        }

        public void SwitchUnit()
        {
            CurrentUnit = (CurrentUnit == CalibrationUnit.Metric) ? CalibrationUnit.Imperial : CalibrationUnit.Metric;
        }

        // Step of the first digit: one meter or one foot.
        private float Digit1Step
        {
            get { return CurrentUnit == CalibrationUnit.Metric ? 1f : MetersPerInch * InchesPerFoot; }
        }

        // Step of the second digit: one centimeter or one inch.
        private float Digit2Step
        {
            get { return CurrentUnit == CalibrationUnit.Metric ? 1f / CentimetersPerMeter : MetersPerInch; }
        }

        // The height counted in the smallest step of the unit (centimeters or inches).
        private int TotalSmallUnits
        {
            // Example: 1.7 m gives 170 cm, or 1.7 / 0.0254 = 66.93, which rounds to 67 in.
            get { return Mathf.RoundToInt(heightMeters / Digit2Step); }
        }

        private int SmallUnitsPerDigit1
        {
            get { return CurrentUnit == CalibrationUnit.Metric ? CentimetersPerMeter : InchesPerFoot; }
        }

        public int GetDigit1()
        {
            // Example: 170 cm gives 1 (m) and 70 (cm); 67 in gives 5 (ft) and 7 (in).
            return TotalSmallUnits / SmallUnitsPerDigit1;
        }

        public int GetDigit2()
        {
            return TotalSmallUnits % SmallUnitsPerDigit1;
        }

        /// <summary>
        /// The step methods do not clamp. Callers use the Reach checks to disable arrows, and
        /// Rounding and ClampHeight to keep the value on the grid.
        /// </summary>
        public void IncreaseDigit1()
        {
            heightMeters += Digit1Step;
        }

        public void DecreaseDigit1()
        {
            heightMeters -= Digit1Step;
        }

        public void IncreaseDigit2()
        {
            heightMeters += Digit2Step;
        }

        public void DecreaseDigit2()
        {
            heightMeters -= Digit2Step;
        }

        /// <summary> Snaps the height to a whole number of centimeters or inches. </summary>
        public void Rounding()
        {
            // Example: 67 in becomes 67 * 0.0254 = 1.7018 m, so switching units can move the
            // stored meters slightly.
            heightMeters = TotalSmallUnits * Digit2Step;
        }

        public void ClampHeight()
        {
            // The limits are snapped inward to whole steps so the clamped value stays on the grid.
            // Imperial: 1.0 / 0.0254 = 39.37 gives 40 in (1.016 m), and 2.5 / 0.0254 = 98.43 gives
            // 98 in (2.4892 m). Metric gives 100 cm and 250 cm.
            float min = Mathf.Ceil(MinHeightMeters / Digit2Step - Epsilon) * Digit2Step;
            float max = Mathf.Floor(MaxHeightMeters / Digit2Step + Epsilon) * Digit2Step;
            heightMeters = Mathf.Clamp(heightMeters, min, max);
        }

        public bool ReachValueLowerLimit()
        {
            // True when one more small step down would go below the minimum.
            return heightMeters - Digit2Step < MinHeightMeters - Epsilon;
        }

        public bool ReachValueUpperLimit()
        {
            return heightMeters + Digit2Step > MaxHeightMeters + Epsilon;
        }

        public bool ReachDigit1LowerLimit()
        {
            return heightMeters - Digit1Step < MinHeightMeters - Epsilon;
        }

        public bool ReachDigit1UpperLimit()
        {
            return heightMeters + Digit1Step > MaxHeightMeters + Epsilon;
        }

        public bool ReachDigit2LowerLimit()
        {
            // Digit 2 borrows from digit 1 when it steps down from 0. It is only blocked when it
            // is at 0 and digit 1 cannot go lower.
            return GetDigit2() <= 0 && ReachDigit1LowerLimit();
        }

        public bool ReachDigit2UpperLimit()
        {
            // The top works the same way: 99 cm or 11 in carries into digit 1, so digit 2 is only
            // blocked when digit 1 is also at its limit.
            return GetDigit2() >= SmallUnitsPerDigit1 - 1 && ReachDigit1UpperLimit();
        }
    }
}
