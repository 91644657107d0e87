using Agora.Rtc;
using System;
using System.Text;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;

namespace SyncImage
{
    /// <summary>
    /// Sends the captured image of SyncImageCapture to an Agora channel as a broadcaster.
    /// Sender uids start at SenderIdMin, receivers stay below it.
    /// </summary>
    public class AgoraEncodeSender : MonoBehaviour
    {
        public const int SenderIdMin = 100000;
        private const int SenderIdMax = 200000;

        private bool isEnable = true;
        /// <summary>
        /// A period of 0.033 s is about 30 frames per second. Time.time is scaled, so the throttle
        /// follows timeScale.
        /// </summary>
        private float pushPeriodTimeSec = 0.033f;
        private float lastPushTime;
        private bool isLoopbackRecording = false;
        private bool isSending = false;
        private uint senderId;
        private string channelName;
        private bool enableEncryption;
        private RtcConnection rtcConnection;
        private Texture lastPushedFrame;
        private int pushedFrameCount;

        public uint SenderId => senderId;
        public bool IsEnable => isEnable;
        public bool IsSending => isSending;
        public bool IsLoopbackRecording => isLoopbackRecording;
        public Texture LastPushedFrame => lastPushedFrame;
        public int PushedFrameCount => pushedFrameCount;

        public void SetEnable(bool enable)
        {
            isEnable = enable;
            if (!isEnable && isSending)
            {
                StopSend();
            }
        }

        public void SetPushPeriodTimeSec(float sec)
        {
            pushPeriodTimeSec = sec;
        }

        /// <summary>
        /// The flag is kept even without an engine and is applied again after the channel is
        /// joined. Enabling sets loopback volume to 100 and unmutes local audio; disabling sets it
        /// to 0 and mutes it.
        /// </summary>
        public void EnableLoopbackRecording(bool enable)
        {
            isLoopbackRecording = enable;
            var engine = AgoraEngineInstance.Instance != null ? AgoraEngineInstance.Instance.GetEngine() : null;
            if (engine == null)
            {
                return;
            }
            engine.AdjustLoopbackSignalVolume(enable ? 100 : 0);
            if (rtcConnection != null)
            {
                engine.MuteLocalAudioStreamEx(!enable, rtcConnection);
            }
        }

        /// <summary>
        /// isSending is set before the token request returns, so a StopSend in between makes the
        /// callback give up.
        /// </summary>
        public void StartSend(string room, string token, bool enableEncryption)
        {
            if (!isEnable)
            {
                return;
            }
            if (isSending)
            {
                StopSend();
            }

            channelName = room;
            this.enableEncryption = enableEncryption;
            // Random.Range excludes the upper bound, so ids run from SenderIdMin + 1 to
            // SenderIdMax - 1, all above the limit receivers check in onUserJoined.
            senderId = (uint)UnityEngine.Random.Range(SenderIdMin + 1, SenderIdMax);
            isSending = true;
            lastPushTime = Time.time;
            pushedFrameCount = 0;

            var helper = new VrMeetingWebServiceHelperForAgoraToken();
            var inData = new AgoraRequestAccessTokenInputData();
            inData.channelName = channelName;
            inData.uid = senderId;
            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            helper.GetAccessTokenRequest(inData, OnGetAccessTokenRequestComplete, OnGetAccessTokenRequestFailed);
        }

        public void StopSend()
        {
            isSending = false;
            lastPushedFrame = null;
            // Before the join completes there is no rtcConnection, so only the flags are reset.
            if (rtcConnection == null)
            {
                return;
            }
            var engine = AgoraEngineInstance.Instance != null ? AgoraEngineInstance.Instance.GetEngine() : null;
            if (engine != null)
            {
                engine.LeaveChannelEx(rtcConnection);
            }
            new AgoraEncodeSenderRtcConnectionRepository().Remove(rtcConnection);
            rtcConnection = null;
        }

        /// <summary> Called by SyncImageCapture with each new frame; pushed at the push period. </summary>
        public void PushFrame(Texture frame)
        {
            if (!isEnable || !isSending || rtcConnection == null || frame == null)
            {
                return;
            }
            // Frames that arrive sooner than pushPeriodTimeSec after the last accepted one are
            // dropped, not queued.
            if (Time.time - lastPushTime < pushPeriodTimeSec)
            {
                return;
            }
            lastPushTime = Time.time;
            lastPushedFrame = frame;
            pushedFrameCount++;
        }

        private void OnGetAccessTokenRequestComplete(string inStr)
        {
            // The send was stopped while the token request was pending.
            if (!isSending)
            {
                return;
            }
            var result = JsonUtility.FromJson<AccessTokenData>(inStr);
            var engine = AgoraEngineInstance.Instance.GetEngine();
            if (engine == null)
            {
                Debug.LogError("[AgoraEncodeSender] engine is null");
                return;
            }

            rtcConnection = new RtcConnection(channelName, senderId);
            if (enableEncryption)
            {
                // When encryption is requested, a missing key or salt stops sending instead of
                // joining without encryption.
                if (string.IsNullOrEmpty(result.secretKey) || string.IsNullOrEmpty(result.salt))
                {
                    Debug.LogError("[AgoraEncodeSender] encryption fail -- key or salt is empty");
                    rtcConnection = null;
                    isSending = false;
                    return;
                }
                else
                {
                    // The salt is cut or zero-padded to 32 bytes, the same way as in
                    // AgoraDecodeReceiver.
                    byte[] saltBuf = Encoding.ASCII.GetBytes(result.salt);
                    var saltResult = new byte[32];
                    Array.Copy(saltBuf, saltResult, Math.Min(32, saltBuf.Length));
                    var config = new EncryptionConfig
                    {
                        encryptionMode = ENCRYPTION_MODE.AES_256_GCM2,
                        encryptionKey = result.secretKey,
                        encryptionKdfSalt = saltResult
                    };
                    int ret = engine.EnableEncryptionEx(rtcConnection, true, config);
                    if (ret < 0)
                    {
                        Debug.Log($"[AgoraEncodeSender] EnableEncryptionEx fail result:{ret}");
                    }
                }
            }

            var mediaOptions = AgoraEngineInstance.Instance.CreateChannelMediaOptionsBroadcaster();
            int joinRet = engine.JoinChannelEx(result.token, rtcConnection, mediaOptions);
            // On a failed join the connection is not registered and isSending stays true.
            if (joinRet < 0)
            {
                Debug.Log($"[AgoraEncodeSender] JoinChannelEx fail result:{joinRet}");
                return;
            }
            new AgoraEncodeSenderRtcConnectionRepository().Add(rtcConnection);
            // Applies a loopback setting that was made before the connection existed.
            if (isLoopbackRecording)
            {
                EnableLoopbackRecording(true);
            }
        }

        private void OnGetAccessTokenRequestFailed(string inErr)
        {
            Debug.LogError("[AgoraEncodeSender][OnGetAccessTokenRequestFailed] Err : " + inErr);
            isSending = false;
        }

        private void OnDestroy()
        {
            StopSend();
        }
    }
}
