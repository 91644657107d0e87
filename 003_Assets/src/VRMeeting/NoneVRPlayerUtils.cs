/*
 * Static helpers for non-VR play. They classify the headset device reported by VRSystem, and set
 * vsync and frame rate for viewer and power-save modes. They turn "HH:mm"-style session times into
 * UTC-based DateTimes and compare them with now. They also check the current room token against
 * the business manager and place a transform in front of the view camera. Turning power save off
 * goes back through SetTargetFrameRateForViewerMode with the current quality, so both modes share
 * the same vsync and frame-rate settings. The zoom ratio and avatar-idle flag are public static
 * state shared by all callers.
 */
using UnityEngine;
using CommonComponent;
using System;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.NoneVR;

namespace VRMeeting
{
    public static class NoneVRPlayerUtils
    {
        private static bool isIosAppOnMac = false;

        public static bool IsIosAppOnMac
        {
            get
            {
                return isIosAppOnMac;
            }
        }

        /// <summary>
        /// Constant true on every device.
        /// </summary>
        public static bool IsSupportInteractVrUi
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True only for the four Pure* values; any other device value keeps the initial false.
        /// </summary>
        public static bool IsNoneVRDevice(VRHeadSetDevice headSetDevice)
        {
            bool isNoneVR = false;
            switch (headSetDevice)
            {
                case VRHeadSetDevice.PurePc:
                case VRHeadSetDevice.PureAndroid:
                case VRHeadSetDevice.PureIos:
                case VRHeadSetDevice.PureMacOS:
                    isNoneVR = true;
                    break;
            }
            return isNoneVR;
        }

        /// <summary>
        /// Ignores its argument and returns true for every device.
        /// </summary>
        public static bool IsNeedToDisplayAvatar(VRHeadSetDevice headSetDevice)
        {
            return true;
        }

        /// <summary>
        /// status won't change on 3D.
        /// </summary>
        public static bool isSelfAvatarForceIdle = true;

        /// <summary>
        /// Only a negative index counts as customised: -1 gives true, 0 gives false.
        /// </summary>
        public static bool IsCustomizeUserSnapshot(int avatarIndex)
        {
            bool isCustomizeUserSnapshot = false;

            //Not customize user hard code.
            if (avatarIndex < 0)
            {
                isCustomizeUserSnapshot = true;
            }

            return isCustomizeUserSnapshot;
        }

        private static readonly int VIEWER_MODE_TARGET_FRAME_RATE = 30;

        /// <summary>
        /// Both branches set the target to 30 fps and differ only in vsync: Mid and High turn vsync
        /// on (count 1), while any other quality turns it off.
        /// </summary>
        public static void SetTargetFrameRateForViewerMode(VisualQuality theQuality)
        {
            if (theQuality == VisualQuality.Mid || theQuality == VisualQuality.High)
            {
                Debug.Log("[NoneVRPlayerUtils::SetTargetFrameRateForViewerMode] Set vsyn as 1 and force set target frame rate to default value.");
                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = VIEWER_MODE_TARGET_FRAME_RATE;
            }
            else
            {
                Debug.Log("[NoneVRPlayerUtils::SetTargetFrameRateForViewerMode] Set target frame rate to 30 and vsync as 0.");
                QualitySettings.vSyncCount = 0;

                //Set Target fps to 30.
                Application.targetFrameRate = VIEWER_MODE_TARGET_FRAME_RATE;
            }
        }

        /// <summary>
        /// Reads VRSystem.instance without a null check, so the instance must exist before this is
        /// called. PurePc and PureMacOS give true; every other device gives false.
        /// </summary>
        public static bool IsPcMode()
        {
            bool isPCMode = false;

            switch (CommonComponent.VRSystem.instance.CurrentHeadSetDevice)
            {
                case VRHeadSetDevice.PurePc:
                    isPCMode = true;
                    break;
                case VRHeadSetDevice.PureAndroid:
                    isPCMode = false;
                    break;
                case VRHeadSetDevice.PureIos:
                    isPCMode = false;
                    break;
                case VRHeadSetDevice.PureMacOS:
                    isPCMode = true;
                    break;
            }

            return isPCMode;
        }

        public static bool IsNonVrMobileMode()
        {
            bool isNonVRMobile = false;

            // Without a VRSystem there is no device to classify, so the answer is false rather
            // than an exception.
            if (CommonComponent.VRSystem.instance == null)
            {
                return false;
            }


            switch (CommonComponent.VRSystem.instance.CurrentHeadSetDevice)
            {
                case VRHeadSetDevice.PureAndroid:
                case VRHeadSetDevice.PureIos:
                    isNonVRMobile = true;
                    break;
                default:
                    isNonVRMobile = false;
                    break;
            }

            return isNonVRMobile;
        }

        /// <summary>
        /// Power save on means vsync off and a 10 fps target. Power save off restores the viewer
        /// settings for the current quality, which is 30 fps with vsync depending on quality. In
        /// both cases the brightness step only logs a warning.
        /// </summary>
        public static void SetPowerSaveModeActive(bool isPowerSaveMode)
        {
            Debug.Log("[NoneVRPlayerUtils::SetPowerSaveModeActive] isPowerSaveMode:" + isPowerSaveMode);

            if (!isPowerSaveMode)
            {
                //Restore to origin, TargetFPS = 30.
                SetTargetFrameRateForViewerMode(QualityUtils.GetCurrentVisualQuality());
                SetApplicationBrightness(isPowerSaveMode);
                return;
            }


            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = VIEWER_MODE_POWERSAVE_TARGET_FRAME_RATE;
            SetApplicationBrightness(isPowerSaveMode);
        }



        /// <summary>
        /// Constant false.
        /// </summary>
        public static bool IsInstallFromGoogleStore()
        {
            return false;
        }



        /// <summary>
        /// Ignores its argument and only logs a warning.
        /// </summary>
        private static void SetApplicationBrightness(bool isPowerSaveMode)
        {
            Debug.LogWarning("[NoneVRPlayerUtils::SetApplicationBrightness] Unexpect platform. Do nothing.");
            return;
        }

        /// <summary>
        /// Compares UtcNow with both bounds, so the bounds should be in UTC: DateTime comparison
        /// looks only at ticks, not at Kind. Both bounds count as in progress; with a start of
        /// 09:00 and an end of 10:00, 09:00, 09:30 and 10:00 all give InProgress, and 10:01 gives
        /// Expire.
        /// </summary>
        public static AgendaRoomStatus CheckCurrentRoomSessionValid(
            DateTime roomStartDateTime,
            DateTime roomEndDateTime)
        {
            AgendaRoomStatus roomStatus = AgendaRoomStatus.NotDefine;
            DateTime utcDateTime = DateTime.UtcNow;

            if (utcDateTime < roomStartDateTime)
            {
                roomStatus = AgendaRoomStatus.NotStarted;
            }
            else if (utcDateTime > roomEndDateTime)
            {
                roomStatus = AgendaRoomStatus.Expire;
            }
            else if (utcDateTime >= roomStartDateTime && utcDateTime <= roomEndDateTime)
            {
                roomStatus = AgendaRoomStatus.InProgress;
            }

            return roomStatus;
        }

        /// <summary>
        /// Prefixes the time with today's UTC date as yyyy-MM-dd and parses the result. If parsing
        /// fails, the result stays at the current UtcNow. For example, "24:15" is rewritten to
        /// "00:15" on today's date and then moved one day ahead.
        /// </summary>
        public static DateTime ConverSessionTimeToDateTime(string theTime)
        {
            DateTime roomDateTime = DateTime.UtcNow;
            string strDate = roomDateTime.ToString("yyyy-MM-dd");
            string finalSessionTime = "";
            bool isNextDay = CheckAndTransValidTime(theTime, out finalSessionTime);
            if (DateTime.TryParse(strDate + " " + finalSessionTime, out DateTime result))
            {
                roomDateTime = result;
            }

            if (isNextDay)
            {
                roomDateTime = roomDateTime.AddDays(1);
            }

            return roomDateTime;
        }

        /// <summary>
        /// Strings without ':' come back unchanged with false. A null string throws, and so does a
        /// non-numeric hour part, because int.Parse is used.
        /// </summary>
        public static bool CheckAndTransValidTime(string theTime, out string finalTime)
        {
            bool isNextDay = false;
            finalTime = theTime;
            if (theTime.Contains(":"))
            {
                string[] currentTime = theTime.Split(":");
                if (currentTime.Length > 0)
                {
                    // Only an hour of exactly 24 triggers the rollover; "25:00" is left as it is
                    // for the caller's parse to reject.
                    if (int.Parse(currentTime[0]) == 24)
                    {
                        isNextDay = true;
                    }
                }

                if (isNextDay)
                {
                    // Assumes a two-digit hour: "24:30" becomes "00" + ":30", which is "00:30".
                    finalTime = "00" + theTime.Substring(2, theTime.Length - 2);
                }
            }
            return isNextDay;
        }

        /// <summary>
        /// Strictest of the three room checks. It needs the managers, room data and my business
        /// user info, a non-empty token, a container org type, and an OmcBuildings entry for the
        /// token. A true result here therefore implies IsInContainer is true.
        /// </summary>
        public static bool IsInSelfContainer()
        {
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null ||
                VRMeetingDataManager.instance == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null)
            {
                return false;
            }

            var token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            if (!ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.
                IsMeetingOrgTypeContainer(token))
            {
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.OmcBuildings.ContainsKey(token))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same guards as IsInSelfContainer, without the user-info and OmcBuildings checks. True
        /// whenever the token's meeting org type is a container.
        /// </summary>
        public static bool IsInContainer()
        {
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null ||
                VRMeetingDataManager.instance == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }

            var token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(token))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the business manager holds org meeting data for the current room token.
        /// </summary>
        public static bool IsInOrgRoom()
        {
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null ||
                VRMeetingDataManager.instance == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }

            var token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(token) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared zoom ratio; -1 is the value that ResetViewerCameraZoomDeltaRatio restores.
        /// </summary>
        public static float cameraZoomDeltaRatio = -1;

        public static void ResetViewerCameraZoomDeltaRatio()
        { 
            cameraZoomDeltaRatio = -1;
        }

        /// <summary>
        /// Takes the yaw from the menu's view camera and the position from the main camera head,
        /// then puts the target distance units ahead. Any missing manager, UI or camera logs a
        /// message and leaves the target untouched.
        /// </summary>
        public static void MoveInFrontOfViewCameraImmediately(Transform targetTransform, float distance)
        {
            if (VRSystem.instance == null || 
                VRSystem.instance.HmdManager == null || 
                VRMeeting2DMenuManager.instance == null)
            {
                Debug.Log("[NoneVRPlayerUtils::MoveInFrontOfViewCameraImmediately] Unexpected case. Manager is null.");
                return;
            }

            OnlineRoomStateCanvasController roomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
            if (roomStateCanvasController == null)
            {
                Debug.Log("[NoneVRPlayerUtils::MoveInFrontOfViewCameraImmediately] Unexpected case. UI is null.");
                return;
            }

            Camera currentMenuCamera = roomStateCanvasController.ViewCamera;
            if (currentMenuCamera == null)
            {
                Debug.Log("[NoneVRPlayerUtils::MoveInFrontOfViewCameraImmediately] Unexpected case. View camera is null.");
                return;
            }

            GameObject mainCameraHead = VRSystem.instance.HmdManager.CameraHeadObj;
            if (mainCameraHead == null)
            {
                Debug.Log("[NoneVRPlayerUtils::MoveInFrontOfViewCameraImmediately] Unexpected case. Main camera is null.");
                return;
            }

            //Only rotate y.
            Vector3 targetEulerAngles = new Vector3(0, currentMenuCamera.transform.eulerAngles.y, 0);
            targetTransform.eulerAngles = targetEulerAngles;

            Vector3 newDirection = targetTransform.forward;
            // The forward vector has zero y, so the target ends up level with the head. With a yaw
            // of 90 and a distance of 2, forward is (1,0,0) and the position is the head plus
            // (2,0,0).
            Vector3 newPosition = mainCameraHead.transform.position + newDirection * distance;

            targetTransform.position = newPosition;

            // Looking at a point further along the same forward direction keeps the yaw-only
            // rotation, so the target faces away from the head, the same way the camera looks.
            targetTransform.LookAt(targetTransform.position + newDirection);
        }

        /// <summary>
        /// Declared after its use but initialised in the static initializer, so power save still
        /// gets 10 fps.
        /// </summary>
        private static readonly int VIEWER_MODE_POWERSAVE_TARGET_FRAME_RATE = 10;
    }
}
