using System.Text;

namespace Utilities
{
    /// <summary>
    /// Hides parts of secrets (tokens, ids, urls) before they are written to the log.
    /// </summary>
    public static class EncryptUtility
    {
        /// <summary>
        /// Replaces inCount characters starting at inFrom with inReplaceChar; the parts outside the string are ignored.
        /// </summary>
        public static string GetReplaceString(string inString, int inFrom, int inCount, char inReplaceChar)
        {
            // A null or empty string, or a count of zero or less, is returned unchanged.
            if (string.IsNullOrEmpty(inString) || inCount <= 0)
            {
                return inString;
            }

            // A negative start is clamped to 0. For example ("abcdef", -2, 3, '*') gives "***def",
            // and ("abcdef", 4, 10, '*') gives "abcd**".
            int from = inFrom < 0 ? 0 : inFrom;
            if (from >= inString.Length)
            {
                return inString;
            }

            int to = from + inCount;
            if (to > inString.Length)
            {
                to = inString.Length;
            }

            StringBuilder builder = new StringBuilder(inString);
            for (int i = from; i < to; i++)
            {
                builder[i] = inReplaceChar;
            }
            return builder.ToString();
        }
    }
}
