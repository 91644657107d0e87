/*
 * Reads and writes the input settings (height-check prompt, facial tracking, hand tracking)
 * through PDSSettingsUtils, and keeps only one snapshot of its own. SaveDataBeforeChanged records
 * the facial-tracking value. Each later write to FacialTracking compares against that snapshot to
 * choose the flag on the RestartAppEvent it raises. Call SaveDataBeforeChanged first, because
 * until then the snapshot stays at its default of false.
 */
using UnityEngine;
using VRMeeting.Events.Sticky;

namespace VRMeeting.Menu
{
    public class PDSInputSettingsMenuModel
    {
        #region Hand Tracking

        /// <summary>
        /// Facial-tracking value captured by SaveDataBeforeChanged; it is false until that call
        /// runs.
        /// </summary>
        private bool originalFacialTracking = false;

        public bool AlwaysAskWhenDetectDifferentHeight
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenDetectDifferentHeight();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenDetectDifferentHeight(value);
            }
        }

        public bool FacialTracking
        {
            get
            {
                return PDSSettingsUtils.GetFacialTracking();
            }
            set
            {
                PDSSettingsUtils.SaveFacialTracking(value);

                {
                    // The value is saved first, then a RestartAppEvent is raised on every write.
                    // Its flag is false when the value matches the snapshot (snapshot true, set
                    // true) and true when it differs (snapshot true, set false).
                    if (originalFacialTracking == value)
                    {
                        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Settings.RestartAppEvent(
                            VRMeeting.Events.Settings.RestartAppEvent.RestartAppReason.ApplyFacialTracking,
                            false));
                    }
                    else
                    {
                        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Settings.RestartAppEvent(
                            VRMeeting.Events.Settings.RestartAppEvent.RestartAppReason.ApplyFacialTracking,
                            true));
                    }
                }
            }
        }

        public bool HandTracking
        {
            get
            {
                return PDSSettingsUtils.GetHandTracking();
            }
            set
            {
                PDSSettingsUtils.SaveHandTracking(value);
            }
        }

        #endregion

        public void SaveDataBeforeChanged()
        {
            originalFacialTracking = this.FacialTracking;
        }

        /// <summary>
        /// Returns true only for the five headset devices listed below, and false for any other.
        /// </summary>
        private bool IsDeviceAIO()
        {
            switch (CommonComponent.VRSystem.instance.CurrentHeadSetDevice)
            {
                case CommonComponent.VRHeadSetDevice.Focus:
                case CommonComponent.VRHeadSetDevice.Sunrise:
                case CommonComponent.VRHeadSetDevice.Hubble:
                case CommonComponent.VRHeadSetDevice.Eyra:
                case CommonComponent.VRHeadSetDevice.Sunrise15:
                    return true;
                default:
                    return false;
            }
        }

        ~PDSInputSettingsMenuModel()
        {
        }
    }
}
