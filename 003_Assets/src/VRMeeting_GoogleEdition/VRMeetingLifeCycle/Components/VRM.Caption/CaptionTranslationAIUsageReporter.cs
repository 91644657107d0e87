using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Session;
using VRMeeting.TimeUtils;

namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Reports the time the caption service transcribes (translates) for the user, as AI usage of the organization.
    /// Counting runs while the component is enabled and the app is not paused.
    /// </summary>
    public class CaptionTranslationAIUsageReporter : MonoBehaviour
    {
        private const string TAG = "CaptionTranslationAIUsageReporter";

        // ai type of the caption usage (0: caption, 1: meeting)
        private const int AI_TYPE_CAPTION = 0;

        private long startTimestamp = 0;

        private void OnEnable()
        {
            StartCounting();
        }

        private void OnDisable()
        {
            Report();
        }

        public void OnAppPause(bool isPause)
        {
            if (!enabled)
            {
                return;
            }

            if (isPause)
            {
                Report();
            }
            else
            {
                StartCounting();
            }
        }

        /// <summary>
        /// The user opened or closed the captions: report the period so far and count anew.
        /// </summary>
        public void OnSelfCaptionStartedChanged()
        {
            if (!enabled)
            {
                return;
            }

            Report();
            StartCounting();
        }

        private void StartCounting()
        {
            startTimestamp = TimeUtility.GetCurTimeStamp();
        }

        private void Report()
        {
            if (startTimestamp <= 0)
            {
                return;
            }

            long endTimestamp = TimeUtility.GetCurTimeStamp();
            long beginTimestamp = startTimestamp;
            startTimestamp = 0;
            if (endTimestamp <= beginTimestamp)
            {
                return;
            }

            VRMeetingVFBOMCManager omcManager = ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (omcManager == null)
            {
                Debug.LogError($"{TAG}, Report, VRMeetingVFBOMCManager is null");
                return;
            }

            FileRoomData roomData = CaptionUtils.GetCurrentFileRoomData();
            string roomId = roomData != null ? roomData.roomId : "";
            Debug.Log($"{TAG}, Report, {beginTimestamp} - {endTimestamp}");
            omcManager.SendAIUsage(CaptionUtils.GetAccountId(), roomId, CaptionUtils.GetOrgId(), AI_TYPE_CAPTION,
                beginTimestamp, endTimestamp, null,
                (ErrorResponse err) => { Debug.LogWarning($"{TAG}, Report failed, errorCode=" + err.Code); });
        }
    }
}
