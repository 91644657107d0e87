using System.Text;

namespace VRMeeting
{
    // Hides ids, names and tokens in the logs.
    public static class SyncStringUtils
    {
        private const char HIDE_CHAR = '*';

        // When true the logs show the strings as they are.
        public static bool AllowDebug = false;

        // Keeps the first showLength characters and hides the rest.
        public static string GetHideString(string inStr, int showLength = 3)
        {
            // Null and empty strings come back as they are.
            if (string.IsNullOrEmpty(inStr) || AllowDebug)
            {
                return inStr;
            }

            if (showLength < 0)
            {
                showLength = 0;
            }
            // A string no longer than showLength would show whole, so only half is kept: "abc"
            // with 3 gives "a**".
            if (showLength >= inStr.Length)
            {
                showLength = inStr.Length / 2;
            }

            StringBuilder builder = new StringBuilder(inStr.Length);
            builder.Append(inStr, 0, showLength);
            builder.Append(HIDE_CHAR, inStr.Length - showLength);
            return builder.ToString();
        }

        // Keeps the first and the last showLength characters and hides the middle.
        public static string GetHideStringEx(string inStr, int showLength)
        {
            if (string.IsNullOrEmpty(inStr) || AllowDebug)
            {
                return inStr;
            }

            if (showLength < 0)
            {
                showLength = 0;
            }
            // When both ends would meet or overlap, only the start is kept: "abcd" with 2 gives
            // "ab**".
            if (showLength * 2 >= inStr.Length)
            {
                return GetHideString(inStr, showLength);
            }

            StringBuilder builder = new StringBuilder(inStr.Length);
            builder.Append(inStr, 0, showLength);
            // The middle gets Length - 2 * showLength stars: "abcdefgh" with 2 gives "ab****gh".
            builder.Append(HIDE_CHAR, inStr.Length - showLength * 2);
            builder.Append(inStr, inStr.Length - showLength, showLength);
            return builder.ToString();
        }
    }
}
