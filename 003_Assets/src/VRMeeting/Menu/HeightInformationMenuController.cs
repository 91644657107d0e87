/*
 * Drives a height-entry menu in which each button handler changes a HeightInformationMenuModel and
 * then calls Refresh, which pushes the unit, the rounded and clamped two-digit value and the
 * enabled state of the arrow buttons to the HeightInformationMenuView. The model and view come in
 * through the base-class hooks CreateMenuModel and SetMenuView. Refresh dereferences both, so
 * Awake lets base.Awake run before its first Refresh. SetUnitAndHeight seeds the menu from a
 * metric height and a unit. Confirm hands the height in meters and the chosen unit to
 * ConfirmButtonCallback. Focus and leave-focus events go out on the event bus as the menu is
 * enabled and disabled.
 */
using UnityEngine;
using CalibrationUnit = VRMeeting.SavedData.CalibrationUnit;

namespace VRMeeting.Menu
{
    public class HeightInformationMenuController : MenuController
    {
        private HeightInformationMenuModel heightInformationMenuModel;
        private HeightInformationMenuView heightInformationMenuView;

        public System.Action<float, CalibrationUnit> ConfirmButtonCallback { get; set; }
        public System.Action BackButtonCallback { get; set; }

        public HeightInformationMenuController()
        {
        }

        void OnEnable()
        {
            // The focus event carries this GameObject's name, and OnDisable sends the matching
            // leave event with the same name.
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(this.gameObject.name));

            // Re-applies the texts for the current language each time the menu is shown.
            heightInformationMenuView.ChangeLanguage();
        }

        void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(this.gameObject.name));
        }

        protected override void Awake()
        {
            base.Awake();

            // Both model and view must already be assigned here, because Refresh uses them
            // straight away.
            Refresh();
        }

        protected override void CreateMenuModel()
        {
            heightInformationMenuModel = new HeightInformationMenuModel();
        }

        protected override void SetMenuView(MenuView view)
        {
            heightInformationMenuView = view as HeightInformationMenuView;
        }

        public void OnButtonUp1Clicked()
        {
            heightInformationMenuModel.IncreaseDigit1();
            Refresh();
            PrintLog();
        }

        public void SetUnitAndHeight(CalibrationUnit unit, float metricHeight)
        {
            Debug.Log("[HeightInformationMenuController::SetUnitAndHeight] " + unit.ToString() + " " + metricHeight.ToString());

            // The height is stored as metric first and the unit set afterwards, so the Refresh
            // below rounds, clamps and shows digits in the unit just set.
            heightInformationMenuModel.SetMetric(metricHeight);
            heightInformationMenuModel.CurrentUnit = unit;
            Refresh();
            PrintLog();
        }

        public void OnButtonDown1Clicked()
        {
            heightInformationMenuModel.DecreaseDigit1();
            Refresh();
            PrintLog();
        }

        public void OnButtonUp2Clicked()
        {
            heightInformationMenuModel.IncreaseDigit2();
            Refresh();
            PrintLog();
        }

        public void OnButtonDown2Clicked()
        {
            heightInformationMenuModel.DecreaseDigit2();
            Refresh();
            PrintLog();
        }

        public void OnUnitButtonClicked()
        {
            heightInformationMenuModel.SwitchUnit();
            Refresh();
            PrintLog();
        }

        /// <summary>
        /// The unit display is set first, then the value is corrected, so the digits shown are
        /// always the rounded and clamped ones.
        /// </summary>
        private void Refresh()
        {
            // Display the Unit
            if (heightInformationMenuModel.CurrentUnit == CalibrationUnit.Imperial)
            {
                heightInformationMenuView.SetToImperialUnit();
            }
            else
            {
                heightInformationMenuView.SetToMetricUnit();
            }

            // Check if reaching value limits
            CheckAndClampValueLimits();

            // Display the current value
            heightInformationMenuView.SetDigit1(heightInformationMenuModel.GetDigit1());
            heightInformationMenuView.SetDigit2(heightInformationMenuModel.GetDigit2());
        }

        /// <summary>
        /// Rounding comes before clamping, so a rounded value that crosses a limit is still pulled
        /// back into range. A down arrow is enabled only when neither the overall lower limit nor
        /// its own digit's lower limit is reached. The up arrows follow the same rule with the
        /// upper limits.
        /// </summary>
        private void CheckAndClampValueLimits()
        {
            heightInformationMenuModel.Rounding();
            heightInformationMenuModel.ClampHeight();

            // Arrow Buttons
            heightInformationMenuView.SetDigit1DownActive(
                !heightInformationMenuModel.ReachValueLowerLimit() && !heightInformationMenuModel.ReachDigit1LowerLimit());
            heightInformationMenuView.SetDigit2DownActive(
                !heightInformationMenuModel.ReachValueLowerLimit() && !heightInformationMenuModel.ReachDigit2LowerLimit());
            heightInformationMenuView.SetDigit1UpActive(
                !heightInformationMenuModel.ReachValueUpperLimit() && !heightInformationMenuModel.ReachDigit1UpperLimit());
            heightInformationMenuView.SetDigit2UpActive(
                !heightInformationMenuModel.ReachValueUpperLimit() && !heightInformationMenuModel.ReachDigit2UpperLimit());
        }

        public void OnConfirmButtonClicked()
        {
            // The height is always reported in meters, whatever unit is displayed. The unit is
            // passed alongside so the caller can keep the user's choice.
            ConfirmButtonCallback?.Invoke(heightInformationMenuModel.HeightMeters, heightInformationMenuModel.CurrentUnit);
        }

        public void OnDefaultHeightButtonClicked()
        {
            // Resets the model to its default value, and Refresh then re-clamps it and redraws
            // digits and arrows.
            heightInformationMenuModel.SetToDefaultHeight();
            Refresh();
        }

        public void OnBackButtonClicked()
        {
            BackButtonCallback?.Invoke();
        }

        public void SetBackButtonActive(bool active)
        {
            // Forwards straight to the view, so the view must already be set.
            heightInformationMenuView.SetBackButtonActive(active);
        }

        void PrintLog()
        {
        }
    }
}
