using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Session;
using VRMeeting.TimeUtils;

namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Reports the time of a transcribed meeting that the user started, as AI usage of the organization.
    /// Counting runs while the component is enabled and the app is not paused.
    /// </summary>
    public class CaptionMeetingAIUsageReporter : MonoBehaviour
    {
        private const string TAG = "CaptionMeetingAIUsageReporter";

        // ai type of the meeting usage (0: caption, 1: meeting)
        private const int AI_TYPE_MEETING = 1;

        private long startTimestamp = 0;
        private bool isSingleLanguage = false;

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

        public void SetSingleLanguageMode(bool isSingleLanguage)
        {
            Debug.Log($"{TAG}, SetSingleLanguageMode, isSingleLanguage={isSingleLanguage}");
            this.isSingleLanguage = isSingleLanguage;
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
            Debug.Log($"{TAG}, Report, {beginTimestamp} - {endTimestamp}, isSingleLanguage={isSingleLanguage}");
            omcManager.SendAIUsage(CaptionUtils.GetAccountId(), roomId, CaptionUtils.GetOrgId(), AI_TYPE_MEETING,
                beginTimestamp, endTimestamp, null,
                (ErrorResponse err) => { Debug.LogWarning($"{TAG}, Report failed, errorCode=" + err.Code); });
        }
    }
}
