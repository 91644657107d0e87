// Stand-in for BRARIBEX.Speech.CaptionAIManager, the caption AI service client: in process, init succeeds; no audio is
// recognised: the host gives the line a user said (Recognise), and each client in that user's room with captions on gets it.
using System;
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    public class CaptionAIManager
    {
        public delegate void captionListener(string eventName, Caption data);
        public delegate void errorEventListener(string eventName, string data);
        public delegate void silenceDetectorListener(int eventCode);
        public delegate void meetingStatusListener(MeetingStatus status, MeetingStatusChangedReason reason, string meetingLanguage, bool isSingleLanguage);
        public delegate void sttStatusListener(SttStatus status);

        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private errorEventListener errorListener;
        private silenceDetectorListener silenceListener;
        private meetingStatusListener meetingListener;
        private sttStatusListener sttListener;
        private captionListener onCaption;
        private string uid;
        private string userName;

        // The clients that joined a room.
        private static readonly List<CaptionAIManager> joined = new List<CaptionAIManager>();

        public bool IsInit { get; private set; }
        public string RoomId { get; private set; }
        public string SourceLanguage { get; private set; }
        public string CaptionLanguage { get; private set; }
        public MicStatus Microphone { get; private set; } = MicStatus.NoiseSuppression;
        public bool IsMicrophoneMuted { get; private set; }
        public bool IsMeeting { get; private set; }
        public long WrittenAudioBytes { get; private set; }

        public void Init(string uid, string name, string token, string countryCode, bool isReconnect, Action<bool> onInitCompleted)
        {
            this.uid = uid;
            userName = name;
            IsInit = true;
            onInitCompleted?.Invoke(true);
        }

        public void DeInit()
        {
            IsInit = false;
            RoomId = null;
            lock (joined) joined.Remove(this);
            onCaption = null;
        }

        public void SetProperty(string key, string value) => properties[key] = value;

        public void RegisterErrorEvent(errorEventListener listener) => errorListener = listener;
        public void RegisterSilenceDetectorEvent(silenceDetectorListener listener) => silenceListener = listener;
        public void RegisterMeetingStatusListener(meetingStatusListener listener) => meetingListener = listener;
        public void RegisterSttStatusEvent(sttStatusListener listener) => sttListener = listener;

        public void SetSourceLanguage(string locale) => SourceLanguage = locale;

        public void SetupMicrophone(MicStatus status)
        {
            Microphone = status;
            IsMicrophoneMuted = status == MicStatus.Mute;
        }

        public void MuteMicrophone() => IsMicrophoneMuted = true;

        public void UnMuteMicrophone() => IsMicrophoneMuted = false;

        public void JoinRoom(string roomId)
        {
            RoomId = roomId;
            lock (joined) joined.Add(this);
        }

        /// <summary>
        /// The host's side of the service: the line that it recognised from the microphone of the user uid (whose client
        /// is in a room and not muted), in that client's source language; each client of the room with captions on gets it.
        /// </summary>
        public static void Recognise(string uid, string text)
        {
            List<CaptionAIManager> listeners;
            CaptionAIManager speaker;
            lock (joined)
            {
                speaker = joined.FindLast(c => c.uid == uid && !c.IsMicrophoneMuted);
                listeners = joined.FindAll(c => speaker != null && c.RoomId == speaker.RoomId && c.onCaption != null);
            }
            foreach (CaptionAIManager listener in listeners)
            {
                listener.onCaption("onCaption", new Caption
                {
                    uid = uid, userName = speaker.userName, text = text, language = speaker.SourceLanguage, isFinal = true,
                    timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                });
            }
        }

        public void LeaveRoom()
        {
            RoomId = null;
            lock (joined) joined.Remove(this);
            if (IsMeeting)
            {
                IsMeeting = false;
                meetingListener?.Invoke(MeetingStatus.Closed, MeetingStatusChangedReason.UserRequest, null, false);
            }
        }

        public void EnableCaption(string locale, captionListener listener)
        {
            CaptionLanguage = locale;
            onCaption = listener;
            sttListener?.Invoke(SttStatus.Transcribing);
        }

        public void DisableCaption()
        {
            onCaption = null;
            sttListener?.Invoke(SttStatus.Idle);
        }

        public void ChangeLocale(string locale) => CaptionLanguage = locale;

        public void StartMeeting(MeetingConfig config)
        {
            IsMeeting = true;
            meetingListener?.Invoke(MeetingStatus.Opened, MeetingStatusChangedReason.UserRequest, config?.meetingLanguage, !string.IsNullOrEmpty(config?.meetingLanguage));
        }

        public void StopMeeting(MeetingConfig config)
        {
            IsMeeting = false;
            meetingListener?.Invoke(MeetingStatus.Closed, MeetingStatusChangedReason.UserRequest, config?.meetingLanguage, false);
        }

        public void WriteAudioData(byte[] data)
        {
            if (data != null && RoomId != null && !IsMicrophoneMuted)
            {
                WrittenAudioBytes += data.Length;
            }
        }

        public void Dispose()
        {
            DeInit();
            errorListener = null;
            silenceListener = null;
            meetingListener = null;
            sttListener = null;
        }
    }
}
