using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary> A telemetry (analytics) service: events, progressions, economy and screens of the app. </summary>
    public interface ITelemetry
    {
        void SetAppVersion(string appVersion);
        /// <summary>
        /// An int literal such as 5 picks the long overload; a string picks the next one.
        /// </summary>
        bool SendCustomEvent(string eventName, string eventDataName, long eventDataValue);
        bool SendCustomEvent(string eventName, string eventDataName, string eventDataValue);
        bool SendCustomEvent(string eventName, Dictionary<string, object> eventData);
        bool SendCustomEvent(string gameName, string eventName, Dictionary<string, object> eventData);
        bool SendPersonalInfomation(TelemetryGender gender, int birthYear);
        bool SendFunnelStep(string funnelStepName);
        bool SendTutorialProgression(string tutorialName, TutorialProgression progression);
        bool SendTutorialProgression(string gameName, string tutorialName, TutorialProgression progression);
        bool SendLevelProgression(string levelName, LevelProgression progression);
        bool SendLevelProgression(string gameName, string levelName, LevelProgression progression);
        /// <summary>
        /// gameName, difficulty and levelName are all strings, so their order is not checked by the
        /// compiler.
        /// </summary>
        bool SendLevelProgression(string gameName, string difficulty, string levelName, LevelProgression progression);
        /// <summary>
        /// Source records points earned and Sink records points spent; each also has an overload
        /// that takes gameName.
        /// </summary>
        bool SendSource(int points);
        bool SendSource(string gameName, int points);
        bool SendSink(int points);
        bool SendSink(string gameName, int points);
        bool SendLevelCompleteInfo(string levelName, Dictionary<string, object> eventData);
        bool SendLevelCompleteInfo(string gameName, string levelName, Dictionary<string, object> eventData);
        bool SendLevelCompleteInfo(string gameName, string difficulty, string levelName, Dictionary<string, object> eventData);
        bool SendPlayedLevelCountPerSession(int count);
        bool SendPlayedLevelCountPerSession(string gameName, int count);
        bool SendHCPSpentPerSession(float spentHcp);
        bool SendItemPurchased(string itemName);
        bool SendPurchasedOrder(int order, string itemName);
        void SetAppName(string appName);
        bool SendCustomEvent(string eventName, string eventDataName, long eventDataValue, string eventCategory);
        bool SendScreen(string appName, string screenName);
        bool SendException(string exceptionDescription, bool isFatal);
        bool SendTiming(string timingCategory, long timingInterval, string timingName);
        bool SendTiming(string timingCategory, long timingInterval, string timingName, string timingLabel);
        bool SendPage(string pagePath);
        /// <summary>
        /// Requests queued here are sent together by SendBatchRequest.
        /// </summary>
        bool AddBatchRequest(TelemetryRequestType requestType, string eventCategory, string eventName, string eventDataName, long eventDataValue);
        bool SendBatchRequest();
    }
}
