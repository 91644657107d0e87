using UnityEngine;

namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Reports the time of a transcribed meeting that the user started, as AI usage of the organization.
    /// Counting runs while the component is enabled and the app is not paused.
    /// </summary>
    public class CaptionMeetingAIUsageReporter : CaptionAIUsageReporter
    {
        private bool isSingleLanguage = false;

        // ai type of the meeting usage (0: caption, 1: meeting)
        protected override int AiType
        {
            // Matches type 1 (meeting) in CaptionManager's server switch query.
            get { return 1; }
        }

        protected override string ReportLogSuffix
        {
            get { return $", isSingleLanguage={isSingleLanguage}"; }
        }

        public void SetSingleLanguageMode(bool isSingleLanguage)
        {
            Debug.Log($"{TAG}, SetSingleLanguageMode, isSingleLanguage={isSingleLanguage}");
            // Only changes the report log suffix; the ai type and times sent stay the same.
            this.isSingleLanguage = isSingleLanguage;
        }
    }
}
