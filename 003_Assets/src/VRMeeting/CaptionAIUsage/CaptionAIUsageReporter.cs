using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Session;
using VRMeeting.TimeUtils;

namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Reports a period of caption service use as AI usage of the organization.
    /// Counting runs while the component is enabled and the app is not paused.
    /// </summary>
    public abstract class CaptionAIUsageReporter : MonoBehaviour
    {
        /// <summary>
        /// Zero means no period is being counted.
        /// </summary>
        private long startTimestamp = 0;

        protected string TAG
        {
            get { return GetType().Name; }
        }

        // ai type of the usage (0: caption, 1: meeting)
        protected abstract int AiType { get; }

        // added to the end of the report log line
        protected virtual string ReportLogSuffix
        {
            get { return ""; }
        }

        private void OnEnable()
        {
            // Enabling the component, AddComponent included, opens a period; disabling closes and
            // reports it.
            StartCounting();
        }

        private void OnDisable()
        {
            Report();
        }

        public void OnAppPause(bool isPause)
        {
            // A disabled reporter has no open period, so pause and resume are ignored.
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

        protected void StartCounting()
        {
            startTimestamp = TimeUtility.GetCurTimeStamp();
        }

        protected void Report()
        {
            // Nothing to report when counting never started or the period was already sent; a
            // second Report does nothing.
            if (startTimestamp <= 0)
            {
                return;
            }

            long endTimestamp = TimeUtility.GetCurTimeStamp();
            long beginTimestamp = startTimestamp;
            // Cleared before sending, so each period is sent at most once, even if the send fails.
            startTimestamp = 0;
            // A clock that did not move forward gives no usage, and the period is dropped.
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
            // Reported with an empty room id when no room data is present.
            string roomId = roomData != null ? roomData.roomId : "";
            Debug.Log($"{TAG}, Report, {beginTimestamp} - {endTimestamp}{ReportLogSuffix}");
            omcManager.SendAIUsage(CaptionUtils.GetAccountId(), roomId, CaptionUtils.GetOrgId(), AiType,
                beginTimestamp, endTimestamp, null,
                (ErrorResponse err) => { Debug.LogWarning($"{TAG}, Report failed, errorCode=" + err.Code); });
        }
    }
}
