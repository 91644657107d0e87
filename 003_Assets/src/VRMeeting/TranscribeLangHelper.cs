namespace VRMeeting
{
    /// <summary>
    /// Display names of the transcribe (speaking) languages.
    /// </summary>
    public static class TranscribeLangHelper
    {
        /// <summary>
        /// "en-US" to its display name; the auto detect text when empty or unknown.
        /// </summary>
        public static string GetTextFromLangCode(string langCode)
        {
            // Goes through the parsed language value, so codes that parse alike show the same
            // text.
            return CaptionUtils.ToSpeakingLanguageText(CaptionUtils.ParseSpeakingLanguageCode(langCode));
        }
    }
}
