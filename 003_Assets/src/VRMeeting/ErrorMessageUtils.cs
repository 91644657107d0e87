using SmartLocalization;

namespace VRMeeting
{
    /// <summary>
    /// Turns the error of a join-file-room request into the message shown to the user.
    /// </summary>
    public static class ErrorMessageUtils
    {
        /// <param name="errorMessage">The error given by the request: "Unknown error", "InvalidMeetingRoomId" or a localization key.</param>
        public static string GetMappingJoinFileRoomErrorMsg(string errorMessage)
        {
            // A null or empty message, or "unknown error" in any case, maps to the unknown-error
            // text.
            if (string.IsNullOrEmpty(errorMessage) || "unknown error" == errorMessage.ToLower())
            {
                return LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_UnknownError");
            }

            if ("invalidmeetingroomid" == errorMessage.ToLower())
            {
                return LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password");
            }

            // Keys starting with STRING_ are looked up. If the lookup is empty, this falls through
            // to the incorrect-info text.
            if (errorMessage.StartsWith("STRING_"))
            {
                string text = LanguageManager.Instance.GetTextValue(errorMessage);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }

            // Any other message shows the incorrect-info text.
            return LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_IncorrectInfo");
        }
    }
}
