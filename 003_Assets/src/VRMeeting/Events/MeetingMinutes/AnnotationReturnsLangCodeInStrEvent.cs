namespace VRMeeting.Events.MeetingMinutes
{
    // The annotation language as a speech-to-text locale code, with up to two alternatives
    public class AnnotationReturnsLangCodeInStrEvent
    {
        public readonly string LangCode;
        public readonly string AltLangCode1;
        public readonly string AltLangCode2;

        /// <summary>
        /// Omitted alternatives become empty strings, but callers can still pass null explicitly.
        /// </summary>
        public AnnotationReturnsLangCodeInStrEvent(string inLangCode, string inAltLangCode1 = "", string inAltLangCode2 = "")
        {
            LangCode = inLangCode;
            AltLangCode1 = inAltLangCode1;
            AltLangCode2 = inAltLangCode2;
        }
    }
}
