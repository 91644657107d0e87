/*
 * Carries one captured text string, readonly after the constructor stores it; empty or null
 * strings are passed on unchanged.
 */
namespace VRMeeting.Events.SpeechToText
{
    #region Classes

    public class LocalSpeechToTextCaptureEvent
    {
        #region Members

        public readonly string captureString;

        #endregion // Members

        #region Constructors

        public LocalSpeechToTextCaptureEvent(string captureString)
        {
            this.captureString = captureString;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
