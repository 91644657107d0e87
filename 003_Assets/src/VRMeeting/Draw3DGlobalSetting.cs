using System;

namespace VRMeeting
{
    /// <summary> Settings shared by all drawn lines. </summary>
    public static class Draw3DGlobalSetting
    {
        /// <summary> The start of unix time, for the time part of line ids and the lines' times. </summary>
        public static readonly DateTime unixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Width a line gets when none is set; shared by every drawn line.
        /// </summary>
        public const float DefaultLineWidth = 0.006f;
        public const string LineLayerName = "Draw3DLine";
    }
}
