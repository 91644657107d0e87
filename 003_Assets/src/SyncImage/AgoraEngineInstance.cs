/*
 * Holds one Agora RTC engine for the scene, along with the encoder, audio and proxy settings it
 * starts with. Awake subscribes to settings events and requests an app id using the current room
 * token. Only when that request succeeds does OnGetAppIdRequestComplete run the setup handlers and
 * then LoadEngine, so GetEngine returns null until then. Encoder values live in static fields that
 * the setter methods and the 1080p event change, and they reach the engine only when
 * UpdateVideoEncodeParms runs. SDK callbacks arrive at the nested UserEventHandler, which forwards
 * them to the public EventHandler fields; OnDestroy and OnApplicationQuit detach and dispose the
 * engine.
 */
using Agora.Rtc;
using CommonComponent.LogManager;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting;
using VRMeeting.Events.Agora;
using System;
using VRMeeting.Events.WebView;
using VRMeeting.Events;

namespace SyncImage
{
    /// <summary>
    /// Meant as a single scene component: Awake overwrites the static instance with itself, and
    /// OnDestroy and OnApplicationQuit set it back to null.
    /// </summary>
    public class AgoraEngineInstance : MonoBehaviour
    {
        /// <summary>
        /// Returns the object stored by Awake. If that is null or destroyed, each call searches the
        /// scene again; when nothing is found it logs an error and returns null, so callers must
        /// check the result.
        /// </summary>
        public static AgoraEngineInstance Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(AgoraEngineInstance)) as AgoraEngineInstance;
                    if (!instance)
                    {
                        Debug.LogError("There need to be one active AgoraEngineInstance script on a GameObject in your scene.");
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Payload for OnError, filled from the error code and message of the SDK callback.
        /// </summary>
        public class ErrorArgs : EventArgs
        {
            public int err;
            public string msg;
        }
        /// <summary>
        /// Payload for OnJoinChannelSuccess; elapsed is copied unchanged from the SDK callback.
        /// </summary>
        public class JoinChannelSuccessArgs : EventArgs
        {
            public RtcConnection connection;
            public int elapsed;
        }
        /// <summary>
        /// Payload for OnUserJoined, carrying the remote uid and the connection it joined on.
        /// </summary>
        public class UserJoinedArgs : EventArgs
        {
            public RtcConnection connection;
            public uint uid;
            public int elapsed;
        }
        /// <summary>
        /// Payload for OnUserOffline, carrying the remote uid and the SDK reason value.
        /// </summary>
        public class UserOfflineArgs : EventArgs
        {
            public RtcConnection connection;
            public uint uid;
            public USER_OFFLINE_REASON_TYPE reason;
        }
        /// <summary>
        /// Carries the raw SDK routing code; OnRtcEngineAudioRouteChanged compares it against 5.
        /// </summary>
        public class AudioRoutingChangedArgs : EventArgs
        {
            public int routing;
        }

        // Set Audio Modes, in Chinese Scenario, we use Media mode
        private static AudioMode currentAudioMode = AudioMode.Communication;
        /// <summary>
        /// SetAudioMode maps Media to the meeting audio scenario and Communication to the chatroom
        /// scenario; both use the default audio profile.
        /// </summary>
        public enum AudioMode
        {
            Media,
            Communication
        }

        /// <summary>
        /// Passed to the 1080p and multiple-sharing handlers in OnGetAppIdRequestComplete before
        /// the engine is created.
        /// </summary>
        private AgoraEngineService service = new AgoraEngineService();

        // when toggle multiple channel off, sender will use new channel instead of using old channel, in order to archieve
        // different stream sharing for each userm.
        public static bool UseMultiChannel = true;
        /// <summary>
        /// Overwritten from PDSSettingsUtils every time InitCloudProxy runs, so a value set here
        /// beforehand does not decide the proxy.
        /// </summary>
        public static bool UseProxy = false;
        /// <summary>
        /// Encoder settings are static, so they outlast this component and are shared by every
        /// instance. They start at 1280x720, bitrate 1500 and 24 fps, and are changed by the static
        /// setters and by OnSet1080P.
        /// </summary>
        private static int encodeWidth = 1280;
        private static int encodeHeight = 720;
        private static int encodeBitrate = 1500;
        private static int encodeMinBitrate = 500;
        private static Agora.Rtc.FRAME_RATE encodeFramerate = Agora.Rtc.FRAME_RATE.FRAME_RATE_FPS_24;
        private static int encodeMinFramerate = 1;
        /// <summary>
        /// Values written by OnSet1080P: 0 for bitrate and -1 for minimum bitrate. They are passed
        /// unchanged into VideoEncoderConfiguration.
        /// </summary>
        private static int STANDARD_BITRATE = 0;
        private static int DEFAULT_MIN_BITRATE = -1;
        /// <summary>
        /// Read only by LoadEngine when it builds the RtcEngineContext, so SetChannelProfile must
        /// run before the app id request completes to affect the engine.
        /// </summary>
        private static CHANNEL_PROFILE_TYPE channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;

        /// <summary>
        /// Playback frame format used only when loopback recording is on. With 2 channels, 48000 Hz
        /// and 1024 samples per call, each callback carries about 21.3 ms of audio.
        /// </summary>
        public int CHANNEL = 2;
        public int PULL_FREQ_PER_SEC = 100;
        public int SAMPLE_RATE = 48000;
        public int SAMPLE_PER_CALL = 1024;
        /// <summary>
        /// Set only by the EventBus handlers below. ShouldEnableLoopbackRecording is read once in
        /// LoadEngine, so a change after the engine exists neither registers nor removes the
        /// observer.
        /// </summary>
        public bool ShouldMultipleSharing { get; private set; }
        public bool Should1080P { get; private set; }
        public bool ShouldEnableLoopbackRecording { get; private set; }

        private static AgoraEngineInstance instance;
        /// <summary>
        /// Null until LoadEngine runs after a successful app id request; LoadEngine's null check
        /// stops a second engine from being created.
        /// </summary>
        private IRtcEngineEx mRtcEngine;
        /// <summary>
        /// Created in Awake so that it already exists when LoadEngine passes it to
        /// InitEventHandler.
        /// </summary>
        private UserEventHandler handler;

        /// <summary>
        /// These are public delegate fields, not events, so any caller can assign or invoke them.
        /// UserEventHandler invokes them with itself as sender.
        /// </summary>
        public EventHandler<ErrorArgs> OnError;
        public EventHandler<JoinChannelSuccessArgs> OnJoinChannelSuccess;
        public EventHandler<UserJoinedArgs> OnUserJoined;
        public EventHandler<UserOfflineArgs> OnUserOffline;
        public EventHandler<AudioRoutingChangedArgs> OnAudioRoutingChanged;

        /// <summary>
        /// Emptied with RemoveAll in OnDestroy.
        /// </summary>
        AgoraEncodeSenderRtcConnectionRepository senderRepo = new AgoraEncodeSenderRtcConnectionRepository();

        public static AudioMode CurrentAudioMode
        {
            get
            {
                return currentAudioMode;
            }
        }

        public static CHANNEL_PROFILE_TYPE CurrentChannelProfile
        {
            get
            {
                return channelProfile;
            }
        }

        /// <summary>
        /// Subscribes before the app id request goes out, so settings events raised while the
        /// request is pending still update the flags that LoadEngine later reads.
        /// </summary>
        private void Awake()
        {
            EventBus.StartListeningEvent <SetLoopbackRecordingEvent>(OnSetLoopbackRecording);
            EventBus.StartListeningEvent <Set1080PEvent>(OnSet1080P);
            EventBus.StartListeningEvent <SetMultipleSharingEvent>(OnSetMultipleSharing);
            // Storing itself here lets the Instance getter skip the scene search for this object.
            instance = this;
            handler = new UserEventHandler(this);

            VrMeetingWebServiceHelperForAgoraToken helper = new VrMeetingWebServiceHelperForAgoraToken();
            AgoraRequestAppIdInputData inputdata = new AgoraRequestAppIdInputData();
            // Dereferences the session's room data at Awake time, so VRMeetingDataManager.instance
            // and its CurrentFileRoomData must already exist.
            inputdata.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // Engine creation happens only in the success callback; the failure callback just
            // logs, leaving the engine null.
            helper.GetAppIdRequest(inputdata,
                OnGetAppIdRequestComplete,
                OnGetAppIdRequestRequestFailed);
        }

        /// <summary>
        /// Switches the static preset between 1920x1080 at 10 fps and 1280x720 at 24 fps. Both
        /// branches reset bitrate to 0 and minimum bitrate to -1, which overwrites any value from
        /// SetEncodeBitrate or SetEncodeMinBitrate. Nothing is pushed to the engine here; a running
        /// engine needs UpdateVideoEncodeParms afterwards.
        /// </summary>
        private void OnSet1080P(Set1080PEvent theEvent)
        {
            Debug.Log($"[AgoraEngineInstance][OnSet1080P] isOn: {theEvent.isOn}");
            if (theEvent.isOn == true)
            {
                encodeWidth = 1920;
                encodeHeight = 1080;
                encodeBitrate = STANDARD_BITRATE; // use standard bitrate suggestion from agora
                encodeMinBitrate = DEFAULT_MIN_BITRATE;
                encodeFramerate = Agora.Rtc.FRAME_RATE.FRAME_RATE_FPS_10; // 1080p 24 fps might exceed rate limit of Agora
                Should1080P = true;
            }
            else
            {
                encodeWidth = 1280;
                encodeHeight = 720;
                encodeBitrate = STANDARD_BITRATE; // use standard bitrate suggestion from agora
                encodeMinBitrate = DEFAULT_MIN_BITRATE;
                encodeFramerate = Agora.Rtc.FRAME_RATE.FRAME_RATE_FPS_24;
                Should1080P = false;
            }
        }

        /// <summary>
        /// Only records the flag; it matters only if set before LoadEngine checks it.
        /// </summary>
        private void OnSetLoopbackRecording(SetLoopbackRecordingEvent theEvent)
        {
            Debug.Log($"[AgoraEngineInstance][OnSetLoopbackRecording] isEnable: {theEvent.isEnable}");
            if (theEvent.isEnable == true)
            {
                ShouldEnableLoopbackRecording = true;
            }
            else
            {
                ShouldEnableLoopbackRecording = false;
            }
        }

        /// <summary>
        /// Only records the flag for readers of ShouldMultipleSharing.
        /// </summary>
        private void OnSetMultipleSharing(SetMultipleSharingEvent theEvent)
        {
            Debug.Log($"[AgoraEngineInstance][OnSetMultipleSharing] isOn: {theEvent.isOn}");
            if (theEvent.isOn == true)
            {
                ShouldMultipleSharing = true;
            }
            else
            {
                ShouldMultipleSharing = false;
            }
        }

        /// <summary>
        /// Parses the JSON response into AppIdData, logs a masked copy of the id, runs the setup
        /// handlers and then creates the engine with the full id.
        /// </summary>
        private void OnGetAppIdRequestComplete(string inStr)
        {
            AppIdData response = JsonUtility.FromJson<AppIdData>(inStr);
            StringBuilder appIdInSecretMode = new StringBuilder(response.appId);
            // Keeps the first three and last four characters. For a 32-character id, Remove(3, 25)
            // leaves 7 characters, and inserting six stars gives 3 + 6 + 4 = 13. Because the count
            // is Length - 7, the id needs at least seven characters.
            appIdInSecretMode = appIdInSecretMode.Remove(3, response.appId.Length - 7);
            appIdInSecretMode = appIdInSecretMode.Insert(3, "******");
            Debug.Log(String.Format("AgoraEngineInstance::OnGetAppIdRequestComplete {0}", appIdInSecretMode));

            // must do this initialization before load engine!
            // init video config
            SetAgora1080PHandler handler1080P = new SetAgora1080PHandler(service);
            // LoadEngine reads the static encode fields and ShouldEnableLoopbackRecording, so
            // whatever is set before it runs is what the new engine starts with.
            handler1080P.Handle();

            // init multiple mode
            SetAgoraMultipleSharingHandler handlerMS = new SetAgoraMultipleSharingHandler(service);
            handlerMS.Handle();

            // init audio config
            SetAgoraLoopbackRecordingHandler handlerLoopback = new SetAgoraLoopbackRecordingHandler();
            handlerLoopback.Handle();

            // init RMS
            AdjustAgoraVolumeWhileSpeakingHandler handlerVolumeAdjustment = gameObject.AddComponent<AdjustAgoraVolumeWhileSpeakingHandler>();
            // AddComponent attaches the handler to this GameObject, so it lives and is destroyed
            // together with this component.
            handlerVolumeAdjustment.Handle();

            // Receives the unmasked id; appIdInSecretMode is used only for the log.
            LoadEngine(response.appId);
            Debug.Log($"[AgoraEngineInstance][OnGetAppIdRequestComplete][Leave]");
        }

        /// <summary>
        /// Only logs; no engine is created, so GetEngine keeps returning null.
        /// </summary>
        private void OnGetAppIdRequestRequestFailed(string inErr)
        {
            Debug.LogError("[AgoraEngineInstance][OnGetAppIdRequestRequestFailed] Err : " + inErr);
        }

        /// <summary>
        /// Returns null until LoadEngine has run and after nothing else, so callers must check
        /// before use.
        /// </summary>
        public IRtcEngineEx GetEngine()
        {
            return mRtcEngine;
        }

        /// <summary>
        /// Creates, configures and starts video on the engine once. Audio mode, encoder settings,
        /// log file, routing callback, proxy and optional loopback observer are applied in that
        /// order, all before any channel is joined from here.
        /// </summary>
        private void LoadEngine(string appId)
        {
            Debug.Log("AgoraEngineInstance::initializeEngine " );

            // A second call leaves the existing engine and all its settings untouched.
            if (mRtcEngine != null)
            {
                Debug.Log("AgoraEngineInstance -- Engine exists. Please unload it first!");
                return;
            }

            // init engine
            mRtcEngine = RtcEngine.CreateAgoraRtcEngineEx();
            // The profile comes from the static channelProfile and the area code from the China
            // SKU flag, both fixed at this moment.
            RtcEngineContext context = new RtcEngineContext(appId, 0U,
                channelProfile,
                AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_DEFAULT,
                VRMeeting.Version.IsChinaSku ? AREA_CODE.AREA_CODE_CN : AREA_CODE.AREA_CODE_GLOB);
            mRtcEngine.Initialize(context);
            // Before this, SetAudioMode on the line below could only store the mode; now it can
            // reach the engine and apply it.
            mRtcEngine.InitEventHandler(handler);

            // set audio config
            SetAudioMode(AgoraEngineInstance.CurrentAudioMode);

            // Passes a raw JSON parameter string to the SDK, so the escaped quotes must stay valid
            // JSON.
            mRtcEngine.SetParameters("{\"che.audio.keep.audiosession\":true}");
            // Local capture is disabled and the local stream muted, so the engine starts without
            // sending microphone audio.
            mRtcEngine.EnableLocalAudio(false);
            mRtcEngine.MuteLocalAudioStream(true);

            Debug.Log(String.Format("AgoraEngineInstance::LoadEngine encode frameRate:{0}, minFramerate:{1}, width:{2}, height:{3}, bitrate:{4}, minBitrate:{5}", encodeFramerate, encodeMinFramerate, encodeWidth, encodeHeight, encodeBitrate, encodeMinBitrate));
            // Applies the static encoder fields as the engine-wide default before video is
            // enabled.
            UpdateVideoEncodeParms();
            mRtcEngine.EnableVideo();

            mRtcEngine.SetLogFilter((uint)LOG_FILTER_TYPE.LOG_FILTER_INFO);
            // The SDK log file path is set only when a LogManager exists; otherwise this step is
            // skipped.
            if (LogManager.instance != null)
            {
                var agoraLog = System.IO.Path.Combine(LogManager.instance.LogFolderPath(), "agorasdk.log");
                mRtcEngine.SetLogFile(agoraLog);
                LogManager.instance.OnFileArchived(agoraLog);
            }

            // Must follow Initialize, because the routing delegate it sets is invoked from
            // callbacks of the handler attached above.
            RegisterRtcEngineCallback();

            InitCloudProxy();
            
            // Checked once here, so the loopback flag must be set before the app id request
            // succeeds.
            if (ShouldEnableLoopbackRecording)
            {
                Debug.Log("AgoraEngineInstance::LoadEngine ShouldEnableLoopbackRecording");
                // support get playback data
                mRtcEngine.SetPlaybackAudioFrameParameters(SAMPLE_RATE, CHANNEL, RAW_AUDIO_FRAME_OP_MODE_TYPE.RAW_AUDIO_FRAME_OP_MODE_READ_ONLY, SAMPLE_PER_CALL);
                // The observer is registered read-only at the playback position, and its callback
                // does not touch the frame.
                mRtcEngine.RegisterAudioFrameObserver(new AudioFrameObserver(this), AUDIO_FRAME_POSITION.AUDIO_FRAME_POSITION_PLAYBACK, OBSERVER_MODE.RAW_DATA);
            }
        }

        /// <summary>
        /// Resets to no proxy first, then switches to the UDP proxy when the stored setting asks
        /// for it, so the outcome depends only on the setting read at load time.
        /// </summary>
        private void InitCloudProxy()
        {
            mRtcEngine.SetCloudProxy(CLOUD_PROXY_TYPE.NONE_PROXY);
            UseProxy = PDSSettingsUtils.GetAgoraProxy();
            Debug.Log(String.Format("AgoraEngineInstance::InitCloudProxy UseProxy:{0}", UseProxy));

            if (UseProxy)
            {
                mRtcEngine.SetCloudProxy(CLOUD_PROXY_TYPE.UDP_PROXY);
            }           
        }

        /// <summary>
        /// Uses assignment, not +=, so anything attached to OnAudioRoutingChanged before the engine
        /// loads is replaced. Later subscribers must use += to keep this handler.
        /// </summary>
        private void RegisterRtcEngineCallback()
        {
            Debug.Log("[AgoraEngineInstance::RegisterRtcEngineCallback]");

            OnAudioRoutingChanged = OnRtcEngineAudioRouteChanged;
        }

        /// <summary>
        /// Only routing code 5 triggers an EventBus event; every other code is only logged.
        /// </summary>
        private void OnRtcEngineAudioRouteChanged(object sender, AudioRoutingChangedArgs routingArgs)
        {
            Debug.Log($"[AgoraEngineInstance::OnRtcEngineAudioRouteChanged] routing:{routingArgs.routing}");
            // bluetooth audio route
            if (routingArgs.routing == 5)
            {
                EventBus.TriggerEvent(new AgoraRouteChangedBluetoothEvent());
            }
        }

        /// <summary>
        /// Builds an encoder configuration from the static fields and sets it as the engine
        /// default. It calls mRtcEngine without a null check, so it must run after LoadEngine.
        /// </summary>
        public void UpdateVideoEncodeParms()
        {
            Debug.Log(String.Format("AgoraEngineInstance::UpdateVideoEncodeParms encode frameRate:{0}, minFramerate:{1}, width:{2}, height:{3}, bitrate:{4}, minBitrate:{5}", encodeFramerate, encodeMinFramerate, encodeWidth, encodeHeight, encodeBitrate, encodeMinBitrate));
            VideoEncoderConfiguration configuration = new VideoEncoderConfiguration();
            configuration.frameRate = (int)encodeFramerate;
            VideoDimensions dim = new VideoDimensions();
            dim.width = encodeWidth;
            dim.height = encodeHeight;
            configuration.dimensions = dim;
            configuration.bitrate = encodeBitrate;
            configuration.minBitrate = encodeMinBitrate;
            configuration.orientationMode = ORIENTATION_MODE.ORIENTATION_MODE_ADAPTIVE;
            configuration.degradationPreference = DEGRADATION_PREFERENCE.MAINTAIN_FRAMERATE;
            configuration.mirrorMode = VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_AUTO;
            mRtcEngine.SetVideoEncoderConfiguration(configuration);
        }

        /// <summary>
        /// Same configuration as the overload above, but sent through
        /// SetVideoEncoderConfigurationEx for the given connection; the two bodies must be kept in
        /// step when edited.
        /// </summary>
        public void UpdateVideoEncodeParms(Agora.Rtc.RtcConnection rtcConnection)
        {
            Debug.Log(String.Format("AgoraEngineInstance::UpdateVideoEncodeParms encode frameRate:{0}, minFramerate:{1}, width:{2}, height:{3}, bitrate:{4}, minBitrate:{5}", encodeFramerate, encodeMinFramerate, encodeWidth, encodeHeight, encodeBitrate, encodeMinBitrate));
            VideoEncoderConfiguration configuration = new VideoEncoderConfiguration();
            configuration.frameRate = (int)encodeFramerate;
            VideoDimensions dim = new VideoDimensions();
            dim.width = encodeWidth;
            dim.height = encodeHeight;
            configuration.dimensions = dim;
            configuration.bitrate = encodeBitrate;
            configuration.minBitrate = encodeMinBitrate;
            configuration.orientationMode = ORIENTATION_MODE.ORIENTATION_MODE_ADAPTIVE;
            configuration.degradationPreference = DEGRADATION_PREFERENCE.MAINTAIN_FRAMERATE;
            configuration.mirrorMode = VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_AUTO;
            mRtcEngine.SetVideoEncoderConfigurationEx(configuration, rtcConnection);
        }

        /// <summary>
        /// Static, so it can run before the engine exists. The mode is stored first; without an
        /// engine it warns and returns, and LoadEngine later applies the stored mode.
        /// </summary>
        public static void SetAudioMode(AudioMode mode)
        {
            Debug.Log(String.Format("AgoraEngineInstance::SetAudioMode {0}", mode));
            currentAudioMode = mode;
            if (AgoraEngineInstance.instance == null || AgoraEngineInstance.instance.mRtcEngine == null)
            {
                Debug.LogWarning(String.Format("AgoraEngineInstance::SetAudioMode {0} -- instance not create", mode));
                return;
            }
            if (mode == AudioMode.Media)
            {
                AgoraEngineInstance.instance.mRtcEngine.SetAudioProfile( AUDIO_PROFILE_TYPE.AUDIO_PROFILE_DEFAULT, AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_MEETING);
            }
            else
            {
                AgoraEngineInstance.instance.mRtcEngine.SetAudioProfile( AUDIO_PROFILE_TYPE.AUDIO_PROFILE_DEFAULT, AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_CHATROOM);
            }
        }

        /// <summary>
        /// Stores the profile for the next LoadEngine; an engine already created keeps the profile
        /// it was made with.
        /// </summary>
        public static void SetChannelProfile(CHANNEL_PROFILE_TYPE profile)
        {
            Debug.Log("[AgoraEngineInstance::SetChannelProfile] " + profile);
            channelProfile = profile;
        }

        /// <summary>
        /// Like every static setter below, this only changes stored values; a running engine picks
        /// them up on the next UpdateVideoEncodeParms call.
        /// </summary>
        public static void SetVideoEncodeResolution(int width, int height)
        {
            Debug.Log("[AgoraEngineInstance::SetVideoEncodeResolution] " + width + ", " + height);
            encodeWidth = width;
            encodeHeight = height;
        }

        /// <summary>
        /// Each getter logs on every call before returning the stored value.
        /// </summary>
        public static int GetVideoEncodeResolutionWidth()
        {
            Debug.Log("[AgoraEngineInstance::GetVideoEncodeResolutionWidth] " + encodeWidth);
            return encodeWidth;
        }

        public static int GetVideoEncodeResolutionHeight()
        {
            Debug.Log("[AgoraEngineInstance::GetVideoEncodeResolutionHeight] " + encodeHeight);
            return encodeHeight;
        }

        public static void SetEncodeBitrate(int bitrate)
        {
            Debug.Log("[AgoraEngineInstance::SetEncodeBitrate] " + bitrate);
            encodeBitrate = bitrate;
        }

        public static int GetEncodeBitrate()
        {
            Debug.Log("[AgoraEngineInstance::GetEncodeBitrate] " + encodeBitrate);
            return encodeBitrate;
        }

        public static void SetEncodeMinBitrate(int minBitrate)
        {
            Debug.Log("[AgoraEngineInstance::SetEncodeMinBitrate] " + minBitrate);
            encodeMinBitrate = minBitrate;
        }

        public static int GetEncodeMinBitrate()
        {
            Debug.Log("[AgoraEngineInstance::GetEncodeMinBitrate] " + encodeMinBitrate);
            return encodeMinBitrate;
        }

        public static void SetEncodeFramerate(Agora.Rtc.FRAME_RATE framerate)
        {
            Debug.Log("[AgoraEngineInstance::SetEncodeFramerate] " + framerate);
            encodeFramerate = framerate;
        }

        public static Agora.Rtc.FRAME_RATE GetEncodeFramerate()
        {
            Debug.Log("[AgoraEngineInstance::GetEncodeFramerate] " + encodeFramerate);
            return encodeFramerate;
        }

        public static void SetEncodeMinFramerate(int minFramerate)
        {
            Debug.Log("[AgoraEngineInstance::SetEncodeMinFramerate] " + minFramerate);
            encodeMinFramerate = minFramerate;
        }

        public static int GetEncodeMinFramerate()
        {
            Debug.Log("[AgoraEngineInstance::GetEncodeMinFramerate] " + encodeMinFramerate);
            return encodeMinFramerate;
        }

        /// <summary>
        /// Formats the current static values without logging, unlike the individual getters.
        /// </summary>
        public static string GetEncodeParmsString()
        {
            return string.Format("resolution:{0}x{1}, bitrate:{2}, minBirate:{3}, framerate:{4}, minFramerate:{5}", encodeWidth, encodeHeight, encodeBitrate, encodeMinBitrate, encodeFramerate, encodeMinFramerate);
        }

        /// <summary>
        /// Audience preset: subscribes to remote audio and video automatically, publishes no track,
        /// and sets the audience role.
        /// </summary>
        public ChannelMediaOptions CreateChannelMediaOptionsAudience()
        {
            ChannelMediaOptions ops = new ChannelMediaOptions();

            Agora.Rtc.Optional<bool> autoSubscribeAudio = new Agora.Rtc.Optional<bool>();
            autoSubscribeAudio.SetValue(true);
            ops.autoSubscribeAudio = autoSubscribeAudio;

            Agora.Rtc.Optional<bool> autoSubscribeVideo = new Agora.Rtc.Optional<bool>();
            autoSubscribeVideo.SetValue(true);
            ops.autoSubscribeVideo = autoSubscribeVideo;

            Agora.Rtc.Optional<bool> publishMicrophoneTrack = new Agora.Rtc.Optional<bool>();
            publishMicrophoneTrack.SetValue(false);
            ops.publishMicrophoneTrack = publishMicrophoneTrack;

            Agora.Rtc.Optional<bool> publishCustomVideoTrack = new Agora.Rtc.Optional<bool>();
            publishCustomVideoTrack.SetValue(false);
            ops.publishCustomVideoTrack = publishCustomVideoTrack;

            Agora.Rtc.Optional<bool> publishCameraTrack = new Agora.Rtc.Optional<bool>();
            publishCameraTrack.SetValue(false);
            ops.publishCameraTrack = publishCameraTrack;

            // live mode, as audience
            ops.clientRoleType.SetValue(CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE);

            return ops;
        }

        /// <summary>
        /// Broadcaster preset: subscribes to nothing and publishes only the custom video track,
        /// with the broadcaster role.
        /// </summary>
        public ChannelMediaOptions CreateChannelMediaOptionsBroadcaster()
        {
            ChannelMediaOptions ops = new ChannelMediaOptions();

            Agora.Rtc.Optional<bool> autoSubscribeAudio = new Agora.Rtc.Optional<bool>();
            autoSubscribeAudio.SetValue(false);
            ops.autoSubscribeAudio = autoSubscribeAudio;

            Agora.Rtc.Optional<bool> autoSubscribeVideo = new Agora.Rtc.Optional<bool>();
            autoSubscribeVideo.SetValue(false);
            ops.autoSubscribeVideo = autoSubscribeVideo;

            Agora.Rtc.Optional<bool> publishMicrophoneTrack = new Agora.Rtc.Optional<bool>();
            publishMicrophoneTrack.SetValue(false);
            ops.publishMicrophoneTrack = publishMicrophoneTrack;

            Agora.Rtc.Optional<bool> publishCustomVideoTrack = new Agora.Rtc.Optional<bool>();
            publishCustomVideoTrack.SetValue(true);
            ops.publishCustomVideoTrack = publishCustomVideoTrack;

            Agora.Rtc.Optional<bool> publishCameraTrack = new Agora.Rtc.Optional<bool>();
            publishCameraTrack.SetValue(false);
            ops.publishCameraTrack = publishCameraTrack;

            // live mode, as broadcaster
            ops.clientRoleType.SetValue(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER);

            return ops;
        }

        /// <summary>
        /// The caller picks the four flags. Camera publishing is always off, and no client role is
        /// set, unlike the two fixed presets.
        /// </summary>
        public ChannelMediaOptions CreateChannelMediaOptions(bool subscribeAudio, bool subscribeVideo, bool publishMicrophone, bool publishVideo)
        {
            ChannelMediaOptions ops = new ChannelMediaOptions();

            Agora.Rtc.Optional<bool> autoSubscribeAudio = new Agora.Rtc.Optional<bool>();
            autoSubscribeAudio.SetValue(subscribeAudio);
            ops.autoSubscribeAudio = autoSubscribeAudio;

            Agora.Rtc.Optional<bool> autoSubscribeVideo = new Agora.Rtc.Optional<bool>();
            autoSubscribeVideo.SetValue(subscribeVideo);
            ops.autoSubscribeVideo = autoSubscribeVideo;

            Agora.Rtc.Optional<bool> publishMicrophoneTrack = new Agora.Rtc.Optional<bool>();
            publishMicrophoneTrack.SetValue(publishMicrophone);
            ops.publishMicrophoneTrack = publishMicrophoneTrack;

            Agora.Rtc.Optional<bool> publishCustomVideoTrack = new Agora.Rtc.Optional<bool>();
            publishCustomVideoTrack.SetValue(publishVideo);
            ops.publishCustomVideoTrack = publishCustomVideoTrack;

            Agora.Rtc.Optional<bool> publishCameraTrack = new Agora.Rtc.Optional<bool>();
            publishCameraTrack.SetValue(false);
            ops.publishCameraTrack = publishCameraTrack;

            return ops;
        }

        /// <summary>
        /// Unsubscribes from the EventBus, then detaches the event handler and unregisters the
        /// audio observer before disposing, so teardown runs in the reverse order of setup.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[AgoraEngineInstance::OnDestroy] Destroy IRtcEngine");
            EventBus.StopListeningEvent<Set1080PEvent>(OnSet1080P);
            EventBus.StopListeningEvent<SetMultipleSharingEvent>(OnSetMultipleSharing);
            EventBus.StopListeningEvent<SetLoopbackRecordingEvent>(OnSetLoopbackRecording);

            if (mRtcEngine != null)
            {
                mRtcEngine.InitEventHandler(null);
                mRtcEngine.UnRegisterAudioFrameObserver();
                mRtcEngine.Dispose(false);
            }
            // After this, the Instance getter falls back to searching the scene.
            instance = null;

            // Repository cleanup happens only on destroy, not in OnApplicationQuit.
            senderRepo.RemoveAll();
        }

        /// <summary>
        /// Same engine teardown as OnDestroy, but without EventBus unsubscription or repository
        /// cleanup.
        /// </summary>
        private void OnApplicationQuit()
        {
            Debug.Log("[AgoraEngineInstance::OnApplicationQuit] Destroy IRtcEngine");
            if (mRtcEngine != null)
            {
                mRtcEngine.InitEventHandler(null);
                mRtcEngine.UnRegisterAudioFrameObserver();
                mRtcEngine.Dispose(false);
            }
            instance = null;
        }

        /// <summary>
        /// Stops video while the app is paused and re-enables it on resume; without an engine it
        /// does nothing.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (mRtcEngine == null)
                return;
            if (paused)
            {
                mRtcEngine.DisableVideo();
            }
            else
            {
                mRtcEngine.EnableVideo();
            }
        }

        /// <summary>
        /// Forwards SDK callbacks to the owner's public delegate fields. Each override logs, copies
        /// its arguments into an args object and invokes with ?., so a null delegate is skipped.
        /// </summary>
        internal class UserEventHandler : IRtcEngineEventHandler
        {
            private AgoraEngineInstance agoraEngine;

            internal UserEventHandler(AgoraEngineInstance engine)
            {
                agoraEngine = engine;
            }

            public override void OnError(int err, string msg)
            {
                Debug.Log(String.Format("[UserEventHandler][OnError] err: {0}, msg: {1}", err, msg));
                ErrorArgs args = new ErrorArgs();
                args.err = err;
                args.msg = msg;
                agoraEngine.OnError?.Invoke(this, args);
            }

            public override void OnJoinChannelSuccess(RtcConnection connection, int elapsed)
            {
                Debug.Log(String.Format("[UserEventHandler][OnJoinChannelSuccess] uid: {0}, channelId: {1}, elapsed: {2}", connection.localUid, connection.channelId, elapsed));
                JoinChannelSuccessArgs args = new JoinChannelSuccessArgs();
                args.connection = connection;
                args.elapsed = elapsed;
                agoraEngine.OnJoinChannelSuccess?.Invoke(this, args);
            }

            public override void OnUserJoined(RtcConnection connection, uint uid, int elapsed)
            {
                Debug.Log(String.Format("[UserEventHandler][OnUserJoined] uid: {0}, channelId: {1}, elapsed: {2}", uid, connection.channelId, elapsed));
                UserJoinedArgs args = new UserJoinedArgs();
                args.connection = connection;
                args.uid = uid;
                args.elapsed = elapsed;
                agoraEngine.OnUserJoined?.Invoke(this, args);
            }

            public override void OnUserOffline(RtcConnection connection, uint uid, USER_OFFLINE_REASON_TYPE reason)
            {
                Debug.Log(String.Format("[UserEventHandler][OnUserOffline] uid: ${0}, reason: ${1}", uid, reason));
                UserOfflineArgs args = new UserOfflineArgs();
                args.connection = connection;
                args.uid = uid;
                args.reason = reason;
                agoraEngine.OnUserOffline?.Invoke(this, args);
            }

            public override void OnAudioRoutingChanged(int routing)
            {
                Debug.Log(String.Format("[UserEventHandler][OnAudioRoutingChanged] routing: {0}", routing));
                AudioRoutingChangedArgs args = new AudioRoutingChangedArgs();
                args.routing = routing;
                // After LoadEngine this delegate holds OnRtcEngineAudioRouteChanged, unless other
                // code has reassigned it.
                agoraEngine.OnAudioRoutingChanged?.Invoke(this, args);
            }

        }

        /// <summary>
        /// Registered only when loopback recording is on; the playback callback returns true
        /// without reading the frame.
        /// </summary>
        internal class AudioFrameObserver : IAudioFrameObserver
        {
            private AgoraEngineInstance _agoraEngine = null;

            internal AudioFrameObserver(AgoraEngineInstance agoraEngine)
            {
                _agoraEngine = agoraEngine;
            }

            public override bool OnPlaybackAudioFrame(string channelId, AudioFrame audioFrame)
            {
                return true;
            }
        }
    }
}
