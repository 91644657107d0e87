using System;

namespace VRMeeting
{
    // How the app watches one kind of network traffic: over a window of SlideWindowSize samples taken every
    // SamplingTime seconds, a speed under Threshold counts as bad.
    [Serializable]
    public class NetworkMonitorCriteria
    {
        /// <summary>
        /// Value of type for criteria that apply to download traffic.
        /// </summary>
        public const string DownloadType = "download";

        public string type;
        public int SlideWindowSize;
        public float Threshold;
        public int SamplingTime;

        /// <summary>
        /// The text lists only the three numeric settings; type is left out.
        /// </summary>
        public override string ToString()
        {
            return "SlideWindowSize: " + SlideWindowSize + ", Threshold: " + Threshold + ", SamplingTime: " + SamplingTime;
        }
    }
}
