using System;
using BRARIBEX.Speech;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Wraps the caption AI SDK: maps the app's language codes to the SDK's locales and keeps the init state.
    /// </summary>
    public class CaptionAIManagerWrapper
    {
        private const string TAG = "CaptionAIManagerWrapper";

        /// <summary>
        /// One SDK manager for the wrapper's whole life; an Init after DeInit reuses it.
        /// </summary>
        private readonly CaptionAIManager captionAIManager = new CaptionAIManager();
        private readonly Action<bool> onInitCompleted;

        public bool isInit { get; private set; } = false;
        public bool isDeInit { get; private set; } = false;

        public CaptionAIManagerWrapper(Action<bool> onInitCompleted)
        {
            this.onInitCompleted = onInitCompleted;
        }

        public void Init(string uid, string name, string token, string countryCode, bool isReconnect)
        {
            Debug.Log($"{TAG}, Init, countryCode={countryCode}, isReconnect={isReconnect}");
            // Cleared before the SDK call so the completion of this new Init is not dropped as
            // stale.
            isDeInit = false;
            captionAIManager.Init(uid, name, token, countryCode, isReconnect, OnInitCompleted);
        }

        private void OnInitCompleted(bool isSuccess)
        {
            Debug.Log($"{TAG}, OnInitCompleted, isSuccess={isSuccess}, isDeInit={isDeInit}");
            // Completions of an Init that DeInit or DisposeSync overtook are dropped, and
            // onInitCompleted is not called for them.
            if (isDeInit)
            {
                // deinitialized while init was in progress
                return;
            }
            // isInit follows the latest accepted result, so a failed reinit also clears it.
            isInit = isSuccess;
            onInitCompleted?.Invoke(isSuccess);
        }

        public void DeInit()
        {
            Debug.Log($"{TAG}, DeInit");
            // Set before the SDK call so a completion arriving during or after DeInit is ignored.
            isDeInit = true;
            isInit = false;
            captionAIManager.DeInit();
        }

        /// <summary>
        /// Leave the room (if joined) and release the SDK at once, when the app quits.
        /// </summary>
        public void DisposeSync(bool isJoinRoom)
        {
            Debug.Log($"{TAG}, DisposeSync, isJoinRoom={isJoinRoom}");
            // The room is left before Dispose, while the SDK is still alive.
            if (isJoinRoom)
            {
                captionAIManager.LeaveRoom();
            }
            isDeInit = true;
            isInit = false;
            captionAIManager.Dispose();
        }

        public void RegisterErrorEvent(CaptionAIManager.errorEventListener listener)
        {
            captionAIManager.RegisterErrorEvent(listener);
        }

        public void RegisterSilenceDetectorEvent(CaptionAIManager.silenceDetectorListener listener)
        {
            captionAIManager.RegisterSilenceDetectorEvent(listener);
        }

        public void RegisterMeetingStatusListener(CaptionAIManager.meetingStatusListener listener)
        {
            captionAIManager.RegisterMeetingStatusListener(listener);
        }

        public void RegisterSttStatusEvent(CaptionAIManager.sttStatusListener listener)
        {
            captionAIManager.RegisterSttStatusEvent(listener);
        }

        public void SetProperty(string key, string value)
        {
            captionAIManager.SetProperty(key, value);
        }

        public void SetSourceLanguage(SpeakingLanguageCode speakingLanguageCode)
        {
            Debug.Log($"{TAG}, SetSourceLanguage, {speakingLanguageCode}");
            // The app's language enums are turned into SDK locales here, so callers never deal
            // with locales.
            captionAIManager.SetSourceLanguage(CaptionUtils.LocaleMapping(speakingLanguageCode));
        }

        public void ChangeLocale(CaptionLanguageCode captionLanguageCode)
        {
            Debug.Log($"{TAG}, ChangeLocale, {captionLanguageCode}");
            captionAIManager.ChangeLocale(CaptionUtils.LocaleMapping(captionLanguageCode));
        }

        public void EnableCaption(CaptionLanguageCode captionLanguageCode, CaptionAIManager.captionListener listener)
        {
            Debug.Log($"{TAG}, EnableCaption, {captionLanguageCode}");
            captionAIManager.EnableCaption(CaptionUtils.LocaleMapping(captionLanguageCode), listener);
        }

        public void DisableCaption()
        {
            Debug.Log($"{TAG}, DisableCaption");
            captionAIManager.DisableCaption();
        }

        public void SetupMicrophone(MicStatus micStatus)
        {
            captionAIManager.SetupMicrophone(micStatus);
        }

        public void MuteMicrophone()
        {
            captionAIManager.MuteMicrophone();
        }

        public void UnMuteMicrophone()
        {
            captionAIManager.UnMuteMicrophone();
        }

        public void JoinRoom(string roomId)
        {
            Debug.Log($"{TAG}, JoinRoom");
            captionAIManager.JoinRoom(roomId);
        }

        public void LeaveRoom()
        {
            Debug.Log($"{TAG}, LeaveRoom");
            captionAIManager.LeaveRoom();
        }

        public void StartMeeting(MeetingConfig meetingConfig)
        {
            Debug.Log($"{TAG}, StartMeeting");
            captionAIManager.StartMeeting(meetingConfig);
        }

        public void StopMeeting(MeetingConfig meetingConfig)
        {
            Debug.Log($"{TAG}, StopMeeting");
            captionAIManager.StopMeeting(meetingConfig);
        }

        public void WriteAudioData(byte[] dataBuffer)
        {
            // Audio is dropped until an Init has succeeded, and again after DeInit or DisposeSync.
            if (!isInit || dataBuffer == null)
            {
                return;
            }
            captionAIManager.WriteAudioData(dataBuffer);
        }
    }
}
