using System;
using System.Globalization;

namespace Braribex.Magnet.Apis.Util
{
    /// <summary>Conversions shared by the api classes.</summary>
    public static class Convert
    {
        /// <summary>
        /// The epoch is UTC so that the subtraction in ToTimestampInMilli compares two UTC times.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The member of TTo with the same name as value, or TTo's default.</summary>
        public static TTo ToTypeByName<TFrom, TTo>(TFrom value) where TFrom : struct, Enum where TTo : struct, Enum
        {
            // Matching is case-sensitive. A value that has no name prints as its number, and
            // TryParse also accepts that number, so it passes through unchanged.
            if (Enum.TryParse(value.ToString(), false, out TTo result))
            {
                return result;
            }
            return default(TTo);
        }

        public static long ToTimestampInMilli(DateTime dateTime)
        {
            // ToUniversalTime treats an Unspecified kind as local. Example: 1970-01-01 00:00:01.9
            // UTC gives 1900. The cast drops any fraction of a millisecond.
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
        }

        public static string ToBase64String(byte[] data)
        {
            return data == null ? null : System.Convert.ToBase64String(data);
        }

        public static byte[] FromBase64String(string data)
        {
            // Null or empty input gives an empty array, never null, while ToBase64String keeps
            // null as null.
            return string.IsNullOrEmpty(data) ? new byte[0] : System.Convert.FromBase64String(data);
        }

        public static bool ToBool(string value, bool defaultValue = false)
        {
            return bool.TryParse(value, out bool result) ? result : defaultValue;
        }

        public static double ToDouble(string value, double defaultValue = 0d)
        {
            // The invariant culture means "1.5" parses and "1,5" fails. Null, malformed or
            // overflowing input returns defaultValue.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : defaultValue;
        }

        public static int ToInt32(string value, int defaultValue = 0)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public static long ToInt64(string value, long defaultValue = 0L)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long result) ? result : defaultValue;
        }
    }
}
