/*
 * Converts between DateTime values and Unix timestamps in whole seconds, counting from the 1970
 * epoch.
 */
using System;
using UnityEngine;

namespace VRMeeting.TimeUtils
{
    public static class TimeUtility
    {
        public static long GetCurTimeStamp()
        {
            DateTime EpochStart = new DateTime(1970, 1, 1);
            // Convert.ToInt32 rounds the fractional seconds to the nearest whole number before the
            // result is widened to long.
            return Convert.ToInt32((DateTime.UtcNow - EpochStart).TotalSeconds);

        }

        public static DateTime GetDateTimeFromTimeStamp(long inTimeStamp, double utcTimeZone = 0)
        {
            DateTime EpochStart = new DateTime(1970, 1, 1);
            // The offset is added in hours, so a timestamp of 3600 with utcTimeZone 8 gives the
            // epoch plus 9 hours, as a DateTime of unspecified kind.
            return EpochStart.AddSeconds(inTimeStamp).AddHours(utcTimeZone); 
        }

        public static long DateTimeToTimestamp(DateTime dateTime)
        {
            // ToUniversalTime treats a DateTime of Local or Unspecified kind as local time before
            // it is converted.
            DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime.ToUniversalTime());
            return dateTimeOffset.ToUnixTimeSeconds();
        }       
    }
}
