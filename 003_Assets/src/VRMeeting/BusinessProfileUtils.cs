using UnityEngine;

namespace VRMeeting
{
    // The device as the business services know it.
    public static class BusinessProfileUtils
    {
        public const string PricingPageUrl = "https://www.example.com/business/pricing";

        /// <summary>
        /// Each property reads Unity's SystemInfo on every access; nothing is cached here.
        /// </summary>
        public static string devId
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        public static string devName
        {
            get { return SystemInfo.deviceName; }
        }

        public static string devType
        {
            get { return SystemInfo.deviceModel; }
        }
    }
}
