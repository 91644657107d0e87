/*
 * Keeps three on/off input settings (the height prompt, facial tracking and hand tracking) in step
 * between a view and a model, which it gets through the SetMenuView and CreateMenuModel overrides.
 * On enable it resets a dirty flag, calls the model's SaveDataBeforeChanged, shows the model's
 * current values in the view and starts listening for settings-change events. Each button handler
 * flips one model flag, redraws the matching toggle and marks the session dirty. On disable it
 * stops listening, signals lost focus and sends one settings-changed telemetry event only if a
 * toggle was pressed while enabled.
 */
using System;
using CommonComponent;
using CommonComponent.Security;
using UnityEngine;
using VRMeeting.Analytics;
using VRMeeting.DataTypes;
using VRMeeting.Events.HMD;
using VRMeeting.Events.PDS;
using VRMeeting.Extension;
using VRMeeting.Telemetry;
using VRMeeting.TelemetryEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.LocalizationString;
using SmartLocalization;
using Caress;


namespace VRMeeting.Menu
{
    public class PDSInputSettingsMenuController : MenuController
    {
        PDSInputSettingsMenuView inputSettingsMenuView;
        PDSInputSettingsMenuModel inputSettingsMenuModel;
        /// <summary>
        /// Reset in OnEnable and read in OnDisable, so telemetry reports at most one change for
        /// each enabled period, however many toggles were pressed.
        /// </summary>
        bool isSettingsChanged;

        protected override void Awake()
        {
            base.Awake();
           
            // Needs inputSettingsMenuView to be set already; the field is only assigned in
            // SetMenuView.
            inputSettingsMenuView.EnableDeviceSpecificSettings(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice);

            inputSettingsMenuView.DisableSettingsForVB();            
        }

        protected void OnDestroy()
        {

        }

        public override void Open(Action openCompleteCallback = null)
        {            
            base.Open(openCompleteCallback);            
        }

        public override void Close(Action closeCompleteCallback = null)
        {          
            base.Close(closeCompleteCallback);
        }

        protected override void SetMenuView(MenuView view)
        {
            // The "as" cast gives null when the view is some other MenuView type, and later calls
            // on the view would then throw.
            inputSettingsMenuView = view as PDSInputSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            inputSettingsMenuModel = new PDSInputSettingsMenuModel();
        }


         protected virtual void OnEnable()
         {
             isSettingsChanged = false;
             //Notify that this menu has got focus
             EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));

             inputSettingsMenuView.ChangeLanguage();
             // Called before the view is filled and before any toggle handler can run in this
             // enabled period.
             inputSettingsMenuModel.SaveDataBeforeChanged();
             inputSettingsMenuView.ToggleAlwaysAskWhenDetectDifferentHeight(inputSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight);
             inputSettingsMenuView.ToggleFacialTracking(inputSettingsMenuModel.FacialTracking);
             inputSettingsMenuView.ToggleHandTracking(inputSettingsMenuModel.HandTracking);

             // Paired with StopListeningEvent in OnDisable, so the handler is registered at most
             // once while the menu is enabled.
             EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
             EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_Input));
         }

         protected virtual void OnDisable()
         {
             CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);

            //Notify that this menu has lost focus
            CommonComponent.EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
             if (isSettingsChanged)
             {
                 EventBus.TriggerEvent(new TelemetrySettingsChangedEvent("Input"));
             }
         }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a language change needs a redraw here; every other setting id is ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                inputSettingsMenuView.ChangeLanguage();
            }
        }

        public void OnAlwaysAskWhenDetectDifferentHeightPressed()
        {
            isSettingsChanged = true;
            // Example: when the flag is false, a press sets it to true, and the view is then
            // redrawn from the model's new value, so the two stay in step.
            inputSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight = !inputSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight;
            inputSettingsMenuView.ToggleAlwaysAskWhenDetectDifferentHeight(inputSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight);
        }

        public void OnFacialTrackingPressed()
        {
            isSettingsChanged = true;
            inputSettingsMenuModel.FacialTracking = !inputSettingsMenuModel.FacialTracking;
            inputSettingsMenuView.ToggleFacialTracking(inputSettingsMenuModel.FacialTracking);
        }

        public void OnHandTrackingressed()
        {
            isSettingsChanged = true;
            inputSettingsMenuModel.HandTracking = !inputSettingsMenuModel.HandTracking;
            inputSettingsMenuView.ToggleHandTracking(inputSettingsMenuModel.HandTracking);
        }

        public void OnPageScrolled()
        {
        }

        public void HideAllDropDown()
        {
        }
    }
}
