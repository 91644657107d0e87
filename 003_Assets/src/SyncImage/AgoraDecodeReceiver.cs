/*
 * Joins an Agora channel as an audience member to receive a remote shared screen and render it
 * onto a given GameObject through a VideoSurface. Setup calls Join, which sets the client role,
 * picks a random receiver uid, subscribes to shared AgoraEngineInstance events and requests a
 * channel token from a web service. The token callback enables AES-256-GCM2 encryption and joins,
 * either on the engine's main channel or through an RtcConnection in multi-channel mode.
 * CheckConnection redoes the join if onJoinChannelSuccess has not set isReady within eight
 * seconds, and once joined CountDownForPreventIdle leaves after two hours. Leave is the common
 * teardown used by Stop, OnDestroy, failures and both coroutines.
 */
using Agora.Rtc;
using CommonComponent;
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.WebView;

namespace SyncImage
{
    public class AgoraDecodeReceiver : IDecodeReceiver
    {
        private string channelName;

        /// <summary>
        /// Kept only so CheckConnection can pass it back to Join; the channel itself is joined with
        /// the token returned by the web service.
        /// </summary>
        private string nowToken = "";

        /// <summary>
        /// Set only in multi-channel mode. Null means no per-connection join is pending or active,
        /// which OnGetAccessTokenRequestComplete and MuteRemoteAudioStream both check.
        /// </summary>
        private RtcConnection rtcConnection;

        private GameObject rendererObj;
        private Renderer rendererObjRenderer;

        uint receiveId;

        /// <summary>
        /// Check join success is in handler，isReady represent to can send message
        /// </summary>
        private bool isReady = false;

        public bool IsResdy { get { return isReady; } }

        Coroutine checkConnectionCoroutine;

        /// <summary>
        /// With the one-second poll in CheckConnection, this allows about eight seconds before a
        /// rejoin.
        /// </summary>
        private int maxWaitCount = 8;

        bool useEngineEncryption;

        /// <summary>
        /// Remembered so that a mute choice made before joining is reapplied in
        /// onJoinChannelSuccess.
        /// </summary>
        bool isMute = false;

        //Prevent share idle , call engine leave channel
        Coroutine countDownForPreventIdleCoroutine;
        const float Offset = 100f;
        bool enableEncryption = true;

        VideoSurface videoSurface;
        public void SetUseEngineEncryption(bool useEngineEncryption)
        {
            Debug.Log($"AgoraDecodeReceiver SetUseEngineEncryption {useEngineEncryption}");
            this.useEngineEncryption = useEngineEncryption;
        }


        public override void Setup(string room, string token, bool enableEncryption, GameObject rendererObj)
        {
            // Stored before joining because makeImageSurface later adds the VideoSurface to this
            // object when a sender appears.
            this.rendererObj = rendererObj;
            rendererObjRenderer = rendererObj.GetComponent<Renderer>();
            Join(room, token, enableEncryption);
        }

        public override void Stop()
        {
            // Leave also stops the idle countdown; only the connection check needs stopping here.
            Leave();
            if (checkConnectionCoroutine != null)
            {
                StopCoroutine(checkConnectionCoroutine);
                checkConnectionCoroutine = null;
            }
        }

        public override bool IsNotAckTooLong()
        {
            // Always false, so callers never treat this receiver as timed out by acknowledgements.
            return false;
        }

        void OnDestroy()
        {
            Debug.Log("AgoraDecodeReceiver OnDestroy");
            Leave();

            // Leave only disables the surface; the component is removed here.
            Destroy(videoSurface);
        }

        void Join(string channel, string token, bool enableEncryption)
        {
            this.enableEncryption = enableEncryption;
            // Reset so CheckConnection and Leave treat this attempt as not yet joined.
            isReady = false;
            nowToken = token;
            channelName = channel;
            var cacheStr = new StringBuilder(channel);
            // Masks the channel name for the log by keeping the first three and last four
            // characters. A 12-character name loses its 5 middle characters and gets six
            // asterisks, giving 13 characters. Names shorter than 7 characters make the count
            // negative, and Remove throws.
            cacheStr = cacheStr.Remove(3, (channel.Length - 7));
            cacheStr = cacheStr.Insert(3, "******");
            Debug.Log("AgoraDecodeReceiver calling join " + $"(channel = {cacheStr})");
            var engine = AgoraEngineInstance.Instance.GetEngine();
            // Returns before subscribing or requesting a token, so nothing retries this attempt.
            if (engine == null)
            {
                Debug.Log("AgoraDecodeReceiver mRtcEngine is null");
                return;
            }

            engine.SetChannelProfile(AgoraEngineInstance.CurrentChannelProfile);
            var option = new Agora.Rtc.ClientRoleOptions();
            option.audienceLatencyLevel = Agora.Rtc.AUDIENCE_LATENCY_LEVEL_TYPE.AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY;
            engine.SetClientRole(Agora.Rtc.CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE, option);
            // Integer Random.Range excludes its maximum, so the uid falls in 1..SenderIdMin-2. It
            // never reaches the uids above SenderIdMin that onUserJoined treats as senders.
            receiveId = (uint)UnityEngine.Random.Range(1, AgoraEncodeSender.SenderIdMin - 1);
            if (AgoraEngineInstance.UseMultiChannel)
            {
                // Leaves the previous connection first, so each receiver has only one live
                // RtcConnection.
                if (rtcConnection != null)
                {
                    engine.LeaveChannelEx(rtcConnection);
                    rtcConnection = null;
                }

                rtcConnection = new RtcConnection(channel, receiveId);
                // These events belong to the shared singleton and fire for every channel, so each
                // handler filters by channelId. Leave removes them, and CheckConnection calls
                // Leave before Join, keeping one subscription per handler.
                AgoraEngineInstance.Instance.OnJoinChannelSuccess += onJoinChannelSuccess;
                AgoraEngineInstance.Instance.OnUserJoined += onUserJoined;
                AgoraEngineInstance.Instance.OnUserOffline += onUserOffline;
            }
            else
            {
                AgoraEngineInstance.Instance.OnJoinChannelSuccess += onJoinChannelSuccess;
                AgoraEngineInstance.Instance.OnUserJoined += onUserJoined;
                AgoraEngineInstance.Instance.OnUserOffline += onUserOffline;
            }

            var helper = new VrMeetingWebServiceHelperForAgoraToken();
            var inData = new AgoraRequestAccessTokenInputData();
            inData.channelName = channel;
            inData.uid = receiveId;
            // The request is authorised with the session's current file room token, not with the
            // token passed to Setup.
            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // Asynchronous: the join continues in OnGetAccessTokenRequestComplete or stops in
            // OnGetAccessTokenRequestFailed.
            helper.GetAccessTokenRequest(inData, OnGetAccessTokenRequestComplete, OnGetAccessTokenRequestFailed);
        }

        void OnGetAccessTokenRequestComplete(string inStr)
        {
            var result = JsonUtility.FromJson<AccessTokenData>(inStr);
            StringBuilder cacheStr = new StringBuilder(result.token);
            // The returned token is masked by the same keep-three-and-four rule as the channel
            // name.
            cacheStr = cacheStr.Remove(3, (result.token.Length - 7));
            cacheStr = cacheStr.Insert(3, "******");
            string key = result.secretKey;
            string salt = result.salt;
            Debug.Log($"AgoraDecodeReceiver::OnGetAccessTokenRequestComplete {cacheStr}");
            // Only logs the problem; the join continues with whatever key and salt were received.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(salt))
            {
                Debug.LogError("AgoraDecodeReceiver encryption fail -- key or salt is empty !!!!!");
            }
            var engine = AgoraEngineInstance.Instance.GetEngine();
            EncryptionConfig config;

            // The salt's ASCII bytes go into a fixed 32-byte buffer. A 10-character salt fills
            // bytes 0 to 9 and leaves the rest zero; anything past 32 characters is dropped.
            byte[] saltBuf = Encoding.ASCII.GetBytes(salt ?? string.Empty);
            var saltResult = new byte[32];
            Array.Copy(saltBuf, saltResult, Math.Min(saltBuf.Length, 32));
            config = new EncryptionConfig
            {
                encryptionMode = ENCRYPTION_MODE.AES_256_GCM2,
                encryptionKey = key,
                encryptionKdfSalt = saltResult
            };
            Debug.Log($"AgoraDecodeReceiver EnableEncryption useEngineEncryption: {useEngineEncryption}");
            // Single-channel mode sets encryption on the whole engine and uses JoinChannel.
            // Multi-channel mode scopes encryption to rtcConnection and uses JoinChannelEx. In
            // both paths encryption is enabled before the join call.
            if (!AgoraEngineInstance.UseMultiChannel)
            {
                if (enableEncryption)
                {
                    var nRet = engine.EnableEncryption(true, config);
                    if (nRet < 0)
                        Debug.Log($"AgoraDecodeReceiver EnableEncryption Engine fail result:{nRet}");
                }
                Debug.Log("AgoraDecodeReceiver JoinChannel Engine channelName:" + channelName);
                var mediaOptions = AgoraEngineInstance.Instance.CreateChannelMediaOptionsAudience();
                int test = engine.JoinChannel(result.token, channelName, receiveId, mediaOptions);
                // A failed join is only logged; CheckConnection still starts below and rejoins
                // after its timeout.
                if (test < 0)
                    Debug.Log($"AgoraDecodeReceiver JoinChannel  fail result: {test}");
            }
            else
            {
                // Leave may have cleared rtcConnection while the token request was pending.
                // Returning here also skips starting CheckConnection, so the left channel is not
                // rejoined.
                if (rtcConnection == null)
                {
                    Debug.LogWarning($"AgoraDecodeReceiver rtcConnection is null return, it's maybe the channel already leave");
                    return;
                }
                if (enableEncryption)
                {
                    Debug.Log("AgoraDecodeReceiver mRtcchannel enableEncryption");
                    var nRet = AgoraEngineInstance.Instance.GetEngine().EnableEncryptionEx(rtcConnection, true, config);
                    if (nRet < 0)
                        Debug.Log($"AgoraDecodeReceiver mRtcchannel EnableEncryption Engine fail result:{nRet}");
                }
                Debug.Log("AgoraDecodeReceiver mRtcchannel JoinChannel Engine channelName:" + channelName);
                var mediaOptions = AgoraEngineInstance.Instance.CreateChannelMediaOptionsAudience();
                int test = engine.JoinChannelEx(result.token, rtcConnection, mediaOptions);
                if (test < 0)
                    Debug.Log($"AgoraDecodeReceiver mRtcchannel JoinChannelEx fail result: {test}");
            }

            // Restarted so only one check loop runs; every retry's Join comes back through this
            // point.
            if (checkConnectionCoroutine != null)
            {
                StopCoroutine(checkConnectionCoroutine);
                checkConnectionCoroutine = null;
            }
            checkConnectionCoroutine = StartCoroutine(CheckConnection());
            Debug.Log("[AgoraDecodeReceiver][OnGetAccessTokenRequestComplete][Leave]");
        }

        public void PrintByteArray(byte[] bytes)
        {
            var sb = new StringBuilder("[AgoraDecodeReceiver] new byte[] { ");
            foreach (var b in bytes)
            {
                sb.Append(b + ", ");
            }
            sb.Append("}");
            Debug.Log(sb.ToString());
        }




        /// <summary>
        /// Polls isReady once per real-time second, so Time.timeScale does not affect it. After
        /// eight checks without a join it calls Leave and then Join with the stored values and
        /// ends. The new Join's token callback starts a fresh loop.
        /// </summary>
        IEnumerator CheckConnection()
        {
            Debug.Log("AgoraDecodeReceiver Start CheckConnection");
            var nowWaitCount = 0;
            while (!isReady)
            {
                Debug.Log($"AgoraDecodeReceiver wait CheckConnection isReady:{isReady} nowWaitCount:{nowWaitCount}");
                yield return new WaitForSecondsRealtime(1f); //Check every second
                nowWaitCount++;
                if (nowWaitCount == maxWaitCount)
                {
                    Debug.Log($"AgoraDecodeReceiver CheckConnection reach restart -- leave and join again");
                    Leave();
                    Join(channelName, nowToken, enableEncryption);
                    yield break;
                }


            }
            Debug.Log($"AgoraDecodeReceiver wait CheckConnection isReady:{isReady}, ended check");
        }

        void OnGetAccessTokenRequestFailed(string inErr)
        {
            Debug.LogError("[AgoraDecodeReceiver][OnGetAccessTokenRequestFailed] Err : " + inErr);
            // isReady is still false here, so Leave takes its pending branch; no retry is
            // scheduled after a token failure.
            Leave();
        }
        /// <summary>
        /// Has two paths, chosen by isReady. When not joined, it leaves any pending channel and
        /// unsubscribes without raising AgoraChannelLeaveEvent. When joined, it leaves,
        /// unsubscribes, clears isReady and raises AgoraChannelLeaveEvent for channelName. Both
        /// paths stop the idle countdown and disable the surface.
        /// </summary>
        void Leave()
        {
            Debug.Log("AgoraDecodeReceiver calling leave");
            if (countDownForPreventIdleCoroutine != null)
            {
                StopCoroutine(countDownForPreventIdleCoroutine);
                countDownForPreventIdleCoroutine = null;
            }


            // Unity's bool test on a destroyed component is false, so this is skipped after
            // Destroy.
            if (videoSurface)
            {
                videoSurface.SetEnable(false);
            }

            if (!isReady)
            {
                Debug.Log("AgoraDecodeReceiver-leave, but isReady is false, return");
                var pendingInstance = AgoraEngineInstance.Instance;
                if (pendingInstance == null)
                {
                    return;
                }
                var pendingEngine = pendingInstance.GetEngine();
                if (pendingEngine != null)
                {
                    if (AgoraEngineInstance.UseMultiChannel)
                    {
                        if (rtcConnection != null)
                        {
                            pendingEngine.LeaveChannelEx(rtcConnection);
                            rtcConnection = null;
                        }
                    }
                    else
                    {
                        pendingEngine.LeaveChannel();
                    }
                }
                AgoraEngineInstance.Instance.OnJoinChannelSuccess -= onJoinChannelSuccess;
                AgoraEngineInstance.Instance.OnUserJoined -= onUserJoined;
                AgoraEngineInstance.Instance.OnUserOffline -= onUserOffline;
                return;
            }

            Debug.Log("AgoraDecodeReceiver leave channel and send leave event");
            var instance = AgoraEngineInstance.Instance;
            // If the singleton is gone, the channel is not left, but isReady is still cleared and
            // the leave event is still raised.
            if (instance != null)
            {
                if (AgoraEngineInstance.UseMultiChannel)
                {
                    if (rtcConnection != null)
                    {
                        // rtcConnection is cleared only on success; after a failure it is kept, so
                        // a later Leave or Join acts on it again.
                        int iRet = instance.GetEngine().LeaveChannelEx(rtcConnection);
                        if (iRet < 0)
                        {
                            Debug.Log($"[AgoraDecodeReceiver][Leave][leaveChannel][ERROR] errcode: {iRet}");
                        }
                        else
                        {
                            Debug.Log($"[AgoraDecodeReceiver][Leave][LeaveChannel] success");
                            rtcConnection = null;
                        }
                    }



                }
                else
                {
                    var engine = AgoraEngineInstance.Instance.GetEngine();
                    if (engine != null)
                        engine.LeaveChannel();
                }
                AgoraEngineInstance.Instance.OnJoinChannelSuccess -= onJoinChannelSuccess;
                AgoraEngineInstance.Instance.OnUserJoined -= onUserJoined;
                AgoraEngineInstance.Instance.OnUserOffline -= onUserOffline;
            }
            isReady = false;
            EventBus.TriggerEvent<AgoraChannelLeaveEvent>(new AgoraChannelLeaveEvent(channelName));
        }

        /// <summary>
        /// The flag is always stored, but it is applied only when rtcConnection exists, so in
        /// single-channel mode it is just recorded.
        /// </summary>
        public void MuteRemoteAudioStream(bool nowIsMute)
        {
            Debug.Log($"AgoraDecodeReceiver MuteRemoteAudioStream nowIsMute: {nowIsMute}");
            isMute = nowIsMute;
            if (rtcConnection != null)
            {
                int iRet = AgoraEngineInstance.Instance.GetEngine().MuteAllRemoteAudioStreamsEx(isMute, rtcConnection);
                if (iRet < 0)
                {
                    Debug.Log($"[AgoraDecodeReceiver][MuteAllRemoteAudioStreams][ERROR] errcode: {iRet}");
                }
                else
                {
                    Debug.Log($"[AgoraDecodeReceiver][MuteAllRemoteAudioStreams] success");
                }
            }

        }

        void OnConnectoinStateChanged(CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
            Debug.Log($"AgoraDecodeReceiver OnConnectoinStateChanged, state:{state}, reason:{reason}");
        }

        void OnChannelConnectoinStateChanged(string channelName, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
            Debug.Log($"AgoraDecodeReceiver OnChannelConnectoinStateChanged, {channelName}, state:{state}, reason:{reason}");
        }


        // implement engine callbacks
        private void onJoinChannelSuccess(object sender, AgoraEngineInstance.JoinChannelSuccessArgs joinChannelSuccess)
        {
            // Ignores callbacks for channels joined by other users of the shared engine instance.
            if (joinChannelSuccess.connection.channelId != channelName)
                return;

            Debug.Log("AgoraDecodeReceiver onJoinChannelSuccess: uid = " + joinChannelSuccess.connection.localUid + ", sdk version:" + getSdkVersion());
            // CheckConnection sees this at its next poll and stops without rejoining.
            isReady = true;

            //Sync mute state
            if (rtcConnection != null)
            {
                MuteRemoteAudioStream(isMute);
            }

            if (countDownForPreventIdleCoroutine != null)
            {
                StopCoroutine(countDownForPreventIdleCoroutine);
                countDownForPreventIdleCoroutine = null;
            }
            // The two-hour countdown restarts on every successful join.
            countDownForPreventIdleCoroutine = StartCoroutine(CountDownForPreventIdle());
        }

        /// <summary>
        /// Starts at 7200 and subtracts 60 before each 60-second wait, so it reaches 0 after 120
        /// waits. That is about two hours of scaled time, since WaitForSeconds follows
        /// Time.timeScale. It then leaves and destroys the surface.
        /// </summary>
        IEnumerator CountDownForPreventIdle()
        {
            var maxShareSec = 7200;    //2 hours
            while (true)
            {
                if (maxShareSec <= 0)
                {
                    Debug.Log("[AgoraDecodeReceiver:CountDownForPreventIdle] reach maxShareSec, stop receiving");
                    Leave();
                    Destroy(videoSurface);
                    yield break;
                }
                maxShareSec -= 60;
                yield return new WaitForSeconds(60f);  //every 60 seconds
            }
        }

        private void onUserJoined(object sender, AgoraEngineInstance.UserJoinedArgs userJoined)
        {
            if (userJoined.connection.channelId != channelName)
                return;
            Debug.Log("AgoraDecodeReceiver onUserJoined: uid = " + userJoined.uid + " elapsed = " + userJoined.elapsed);
            // Only uids above SenderIdMin get a surface; lower or equal uids, such as other
            // receivers, are ignored.
            if (userJoined.uid <= AgoraEncodeSender.SenderIdMin)
                return;

            Debug.Log("AgoraDecodeReceiver onUserJoined -- is sender id create video Surface");
            // This local shadows the field; makeImageSurface assigns the field as well.
            var videoSurface = makeImageSurface(userJoined.uid.ToString());

            if (videoSurface != null)
            {
                // Binds the surface to the remote uid on this connection's channel.
                videoSurface.SetForUser(userJoined.uid, userJoined.connection.channelId, Agora.Rtc.VIDEO_SOURCE_TYPE.VIDEO_SOURCE_REMOTE);
                Debug.Log("uid:" + userJoined.uid.ToString());
                videoSurface.SetEnable(true);
            }
        }

        void OnRemoteVideoStats(RemoteVideoStats remoteVideoStats)
        {
            Debug.Log($"AgoraDecodeReceiver OnRemoteVideoStats -- delay: {remoteVideoStats.delay}, publishDuration:{remoteVideoStats.publishDuration}, receivedBitrate:{remoteVideoStats.receivedBitrate}, frozenRate:{remoteVideoStats.frozenRate}, rendererOutputFrameRate:{remoteVideoStats.rendererOutputFrameRate}");
        }

        void OnRemoteAudioStats(RemoteAudioStats remoteAudioStats)
        {
            Debug.Log($"AgoraDecodeReceiver OnRemoteAudioStats -- {remoteAudioStats}");
        }

        void OnUserEnableLocalVideo(uint uid, bool enabled)
        {
            Debug.Log($"AgoraDecodeReceiver OnUserEnableLocalVideo -- uid:{uid}, enabled:{enabled}");
        }

        void OnRemoteVideoStateChanged(uint uid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
        {
            Debug.Log($"AgoraDecodeReceiver OnRemoteVideoStateChanged -- uid:{uid}, state:{state}, reason:{reason}");
        }

        private string getSdkVersion()
        {
            int build = 0;
            // GetVersion also fills build through ref, but only the version string is returned.
            return AgoraEngineInstance.Instance.GetEngine().GetVersion(ref build);
        }


        /// <summary>
        /// Keeps one VideoSurface per receiver: the first call adds it to rendererObj, and later
        /// calls re-enable the existing one. It returns null when rendererObj is missing or
        /// AddComponent throws.
        /// </summary>
        public VideoSurface makeImageSurface(string goName)
        {
            if (videoSurface == null)
            {
                try
                {
                    if (rendererObj == null)
                    {
                        Debug.LogError("AgoraDecodeReceiver rendererObj is null");
                        return null;
                    }
                    videoSurface = rendererObj.AddComponent<VideoSurface>();
                }
                catch (Exception e)
                {
                    Debug.LogError("AgoraDecodeReceiver error " + e.ToString());
                    return null;
                }
            }
            else
            {
                videoSurface.SetEnable(true);
            }
            return videoSurface;
        }

        private void onUserOffline(object sender, AgoraEngineInstance.UserOfflineArgs userOffLine)
        {
            if (userOffLine.connection.channelId != channelName)
                return;
            Debug.Log("AgoraDecodeReceiver onUserOffline: uid = " + userOffLine.uid + " reason = " + userOffLine.reason);
            // Any user going offline in this channel destroys the surface; the next sender join
            // creates a new one through makeImageSurface.
            Destroy(videoSurface);
            videoSurface = null;
        }



    }
}
