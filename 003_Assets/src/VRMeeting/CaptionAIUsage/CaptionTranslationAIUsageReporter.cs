namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Reports the time the caption service transcribes (translates) for the user, as AI usage of the organization.
    /// Counting runs while the component is enabled and the app is not paused.
    /// </summary>
    public class CaptionTranslationAIUsageReporter : CaptionAIUsageReporter
    {
        // ai type of the caption usage (0: caption, 1: meeting)
        protected override int AiType
        {
            get { return 0; }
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

            // Closes the current period and opens a new one at once, so each caption on or off
            // splits the usage report.
            Report();
            StartCounting();
        }
    }
}
