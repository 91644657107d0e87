using System;

namespace VRMeeting.Events
{
    // The versions the server announces: ServerVersion is the latest app version, ClinetVersion the lowest one the server still takes.
    [Serializable]
    public class BasicVersionMetaInfo
    {
        public string ServerVersion;
        /// <summary>
        /// Do not rename: serializers match the field names exactly as spelled here.
        /// </summary>
        public string ClinetVersion;
    }
}
