using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary>
    /// https://developers.google.com/analytics/devguides/collection/protocol/v1
    /// </summary>
    public class TelemetryGoogleMeasurementProtocol : ITelemetry
    {
        private string trackId;
        private string cId;
        private string appName;
        private string appVersion;
        /// <summary>
        /// trackId is stored as given, with no check for null or empty.
        /// </summary>
        public TelemetryGoogleMeasurementProtocol(string trackId)
        {
            this.trackId = trackId;
            // The client id comes from Unity's device identifier, so every user of one device
            // reports under the same id.
            cId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        }

        public void SetAppVersion(string appVersion)
        {
            this.appVersion = appVersion;
        }

        /// <summary>
        /// Sends the custom event.
        /// </summary>
        /// <returns><c>True</c>, if custom event was sent, <c>false</c> otherwise.</returns>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventDataName">Event data name.</param>
        /// <param name="eventDataValue">Event data value.</param>
        public bool SendCustomEvent(string eventName, string eventDataName, long eventDataValue)
        {
            return false;
        }

        /// <summary>
        /// Sends the custom event.
        /// </summary>
        /// <returns><c>True</c>, if custom event was sent, <c>false</c> otherwise.</returns>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventDataName">Event data name.</param>
        /// <param name="eventDataValue">Event data value.</param>
        public bool SendCustomEvent(string eventName, string eventDataName, string eventDataValue)
        {
            return false;
        }

        /// <summary>
        /// Sends the custom event.
        /// </summary>
        /// <returns><c>True</c>, if custom event was sent, <c>false</c> otherwise.</returns>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventData">Event data.</param>
        public bool SendCustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            return false;
        }

        /// <summary>
        /// Sends the custom event.
        /// </summary>
        /// <returns><c>True</c>, if custom event was sent, <c>false</c> otherwise.</returns>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventData">Event data.</param>
        public bool SendCustomEvent(string gameName, string eventName, Dictionary<string, object> eventData)
        {
            return false;
        }

        /// <summary>
        /// Sends the personal infomation.
        /// </summary>
        /// <returns><c>True</c>, if personal infomation  was sent, <c>false</c> otherwise.</returns>
        /// <param name="gender">Gender type of customer.</param>
        /// <param name="birthYear">Birthday year of customer.</param>
        public bool SendPersonalInfomation(TelemetryGender gender, int birthYear)
        {
            return false;
        }

        /// <summary>
        /// Sends the funnel step.
        /// </summary>
        /// <returns><c>True</c>, if funnel step was sent, <c>false</c> otherwise.</returns>
        /// <param name="funnelStepName">Funnel step name.</param>
        public bool SendFunnelStep(string funnelStepName)
        {
            return false;
        }

        public bool SendTutorialProgression(string tutorialName, TutorialProgression progression)
        {
            return false;
        }

        public bool SendTutorialProgression(string gameName, string tutorialName, TutorialProgression progression)
        {
            return false;
        }

        public bool SendLevelProgression(string levelName, LevelProgression progression)
        {
            return false;
        }

        public bool SendLevelProgression(string gameName, string levelName, LevelProgression progression)
        {
            return false;
        }

        public bool SendLevelProgression(string gameName, string difficulty, string levelName, LevelProgression progression)
        {
            return false;
        }

        public bool SendSource(int points)
        {
            return false;
        }

        public bool SendSource(string gameName, int points)
        {
            return false;
        }

        public bool SendSink(int points)
        {
            return false;
        }

        public bool SendSink(string gameName, int points)
        {
            return false;
        }

        public bool SendLevelCompleteInfo(string levelName, Dictionary<string, object> eventData)
        {
            return false;
        }

        public bool SendLevelCompleteInfo(string gameName, string levelName, Dictionary<string, object> eventData)
        {
            return false;
        }

        public bool SendLevelCompleteInfo(string gameName, string difficulty, string levelName, Dictionary<string, object> eventData)
        {
            return false;
        }

        public bool SendPlayedLevelCountPerSession(int count)
        {
            return false;
        }

        public bool SendPlayedLevelCountPerSession(string gameName, int count)
        {
            return false;
        }

        public bool SendHCPSpentPerSession(float spentHcp)
        {
            return false;
        }

        public bool SendItemPurchased(string itemName)
        {
            return false;
        }

        public bool SendPurchasedOrder(int order, string itemName)
        {
            return false;
        }

        /// <summary>
        /// Logs an error through Unity's console on every call, and the appName field is left
        /// unchanged.
        /// </summary>
        public void SetAppName(string appName)
        {
            UnityEngine.Debug.LogError("[TelemetryGoogleMeasurementProtocol][SetAppName] NotImplementedException");
        }

        /// <summary>
        /// This is the only overload that logs an error before it returns false, so its calls show
        /// up in the Unity console.
        /// </summary>
        public bool SendCustomEvent(string eventName, string eventDataName, long eventDataValue, string eventCategory)
        {
            UnityEngine.Debug.LogError("[TelemetryGoogleMeasurementProtocol][SendCustomEvent] NotImplementedException");
            return false;
        }

        public bool SendScreen(string appName, string screenName)
        {
            return false;
        }

        public bool SendException(string exceptionDescription, bool isFatal)
        {
            return false;
        }

        public bool SendTiming(string timingCategory, long timingInterval, string timingName)
        {
            return false;
        }

        public bool SendTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
        {
            return false;
        }

        public bool SendPage(string pagePath)
        {
            return false;
        }

        public bool AddBatchRequest(TelemetryRequestType requestType, string eventCategory, string eventName, string eventDataName, long eventDataValue)
        {
            return false;
        }

        public bool SendBatchRequest()
        {
            return false;
        }
    }
}
