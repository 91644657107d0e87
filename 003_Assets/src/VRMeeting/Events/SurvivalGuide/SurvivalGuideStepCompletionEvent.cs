/*
 * Carries no step number or other data; the type alone is the message.
 */
#region Namespaces

#endregion // Namespaces

namespace VRMeeting.Events.SurvivalGuide
{
    #region Classes
    public class SurvivalGuideStepCompletionEvent
    {
        public SurvivalGuideStepCompletionEvent()
        {
        }
    }
    #endregion Classes
}
