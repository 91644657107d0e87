/*
 * Pulls JPEG frames for a room from a gRPC BrowserImage service and shows them on a given
 * renderer. Setup stores the room, token and renderer, opens an SSL channel and connects. Once the
 * channel is Ready, GetTextureGoServer polls every getTextureTime seconds with at most one
 * DownloadImage request in flight. A successful reply stores the JPEG bytes, and Update decodes
 * them into imageTexture and blits them into a mipmapped render texture shown by the renderer's
 * material. Missed polls and failed requests raise notAckCount toward the IsNotAckTooLong flag,
 * and every tenth download reports the average download time back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Grpc.Core;
using Google.Protobuf;
using Sync;
using Sync.BrowserImage;
using SyncImage;
using LightBuzz.Jpeg;
using VRMeeting.Dialog;

namespace SyncImage
{
    public class GrpcJpgReceiver : IDecodeReceiver
    {
        [SerializeField]
        private string serverAddr = "";

        [SerializeField]
        private int width = 1024;

        [SerializeField]
        private int height = 576;

        private string roomId = "test";
        private string token = "token";
        //global area store imgdata
        private Texture2D imageTexture = null;
        private RenderTexture imageTextureWithMipmap = null;
        /// <summary>
        /// Raw JPEG bytes of the newest frame, set by SendDownloadImage and cleared only after a
        /// successful decode.
        /// </summary>
        private byte[] receiveImageBuffer = null;

        /// <summary>
        /// Poll interval in seconds; it also scales the timeout threshold in GetTextureGoServer.
        /// </summary>
        public float getTextureTime = 0.1f;
        /// <summary>
        /// True when no download is in flight. SendDownloadImage clears it for the length of a
        /// request so polls do not overlap.
        /// </summary>
        private bool isGetAck = true;
        private bool isNotAckTooLong = false;
        public readonly int TIMEOUT_SEC = 5;
        private int notAckCount = 0;

        private Channel textureChannel = null;
        private BrowserImageClient textureClient = null;

        /// <summary>
        /// Index of the last frame received, sent back with each request; it is -1 at coroutine
        /// start and after a decode failure.
        /// </summary>
        private int previousImgIdx = 0;

        private const int EACH_CAL_AVG_TIME_COUNT = 10;
        private float avgDownload = 0;
        private int downloadCount = 0;
        private int imageQuality = 0;
        private bool isConnectedToServer = false;

        private JpegDecoder jpegDecoder;

        private Coroutine getTextureCoroutine = null;
        private bool updateTexture = false;
        private string nowRoom = "";
        private string nowToken = "";
        private GameObject rendererObj = null;
        private Renderer rendererObjRenderer = null;
        /// <summary>
        /// Set when the server reports the per-room download limit; it blocks every later request
        /// until the next Setup.
        /// </summary>
        private bool noNeedSendBecauseReachLimited = false;
        private int sendCount = 0;

        private void Start()
        {
            jpegDecoder = new JpegDecoder();

            imageTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            imageTexture.name = "GrpcJpgReceiver-imageTexture";

            imageTextureWithMipmap = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            imageTextureWithMipmap.name = "GrpcJpgReceiver-imageTextureWithMipmap";
            imageTextureWithMipmap.useMipMap = true;
            imageTextureWithMipmap.filterMode = FilterMode.Trilinear;
            imageTextureWithMipmap.anisoLevel = 8;
            imageTextureWithMipmap.wrapMode = TextureWrapMode.Repeat;
        }

        private void Update()
        {
            // Decoding happens here rather than in the async reply handler; Stop clears
            // updateTexture so a leftover buffer is not decoded.
            if (updateTexture && receiveImageBuffer != null)
            {
                SetTexture();
            }
        }

        /// <summary>
        /// Resets the ack and limit flags before reconnecting, so a receiver reused after Stop or
        /// after hitting the limit can send again. rendererObj must carry a Renderer, whose
        /// material SetTexture uses.
        /// </summary>
        public override void Setup(string room, string token, bool enableEncryption, GameObject rendererObj)
        {
            isGetAck = true;
            noNeedSendBecauseReachLimited = false;
            nowRoom = room;
            nowToken = token;
            this.rendererObj = rendererObj;
            rendererObjRenderer = rendererObj.GetComponent<Renderer>();
            CreateNetworkTexClient();
        }

        /// <summary>
        /// Stops polling first, then shuts the channel down unless it is already shut down. That
        /// shutdown blocks for up to 5 seconds.
        /// </summary>
        public override void Stop()
        {
            // close texture stream
            if (getTextureCoroutine != null)
            {
                UnityEngine.Debug.Log("[GrpcJpgReceiver::StopGetTexture]");
                StopCoroutine(getTextureCoroutine);
                getTextureCoroutine = null;
            }
            if (textureChannel != null && textureChannel.State != ChannelState.Shutdown)
            {
                DestroyNetworkTexClient();
            }
            nowRoom = String.Empty;
            nowToken = String.Empty;
            updateTexture = false;
        }

        public override bool IsNotAckTooLong() { return isNotAckTooLong; }

        /// <summary>
        /// Sets the server address.
        /// </summary>
        /// <param name="serverAddr">Server addr.</param>
        public void SetServerAddress(string serverAddr)
        {
            this.serverAddr = serverAddr;
        }

        /// <summary>
        /// Sets the texture size.
        /// </summary>
        /// <param name="targetWidth">Width.</param>
        /// <param name="targetHeight">Height.</param>
        public void SetTextureSize(int targetWidth, int targetHeight)
        {

            // Recreates both textures only when the size actually changes; calling with the
            // current size keeps the existing ones.
            if (targetHeight != this.height || targetWidth != this.width)
            {
                if (imageTexture != null) GameObject.Destroy(imageTexture);
                imageTexture = null;
                if (imageTextureWithMipmap != null) GameObject.Destroy(imageTextureWithMipmap);
                imageTextureWithMipmap = null;
                this.width = targetWidth;
                this.height = targetHeight;

                imageTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
                imageTexture.name = "GrpcJpgReceiver-imageTexture";

                imageTextureWithMipmap = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
                imageTextureWithMipmap.name = "GrpcJpgReceiver-imageTextureWithMipmap";
                imageTextureWithMipmap.useMipMap = true;
                imageTextureWithMipmap.filterMode = FilterMode.Trilinear;
                imageTextureWithMipmap.anisoLevel = 8;
                imageTextureWithMipmap.wrapMode = TextureWrapMode.Repeat;
            }
        }

        public void SetGetTextureTime(float getTextureTime)
        {
            this.getTextureTime = getTextureTime;
        }

        /// <summary>
        /// The CA certificate is read from server.pem in streaming assets. The target name override
        /// makes TLS check the server certificate against "syncGrpcClient" rather than the host in
        /// serverAddr.
        /// </summary>
        private void CreateNetworkTexClient()
        {
            string ca = SelteRen.GrpcServiceUtils.GetTextForStreamingAssets("server.pem");
            UnityEngine.Debug.Log(ca);
            var sslCredentials = new SslCredentials(ca);
            var options = new List<ChannelOption>()
        {
            new ChannelOption("grpc.ssl_target_name_override", "syncGrpcClient")
        };
            this.textureChannel = new Channel(this.serverAddr, sslCredentials, options);
            this.textureClient = new BrowserImageClient(this.textureChannel);
            ConnectToServerAsync();
        }

        /// <summary>
        /// Each attempt waits until a 3-second deadline for the channel to become ready. On failure
        /// it resets the ack counters, stops any polling and retries immediately unless the channel
        /// has been shut down, as Stop does. Only a Ready channel starts the poll coroutine,
        /// replacing any coroutine already running.
        /// </summary>
        private async void ConnectToServerAsync()
        {
            UnityEngine.Debug.Log("[GrpcJpgReceiver::ConnectToServerAsync]");

            try
            {
                await this.textureChannel.ConnectAsync(DateTime.UtcNow.AddSeconds(3));
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("[GrpcJpgReceiver::ConnectToServerAsync] fail, cannot connect to server:" + ex.ToString());
                this.notAckCount = 0;
                this.isNotAckTooLong = false;
                if (getTextureCoroutine != null)
                {
                    StopCoroutine(getTextureCoroutine);
                    this.getTextureCoroutine = null;
                }

                if (this.textureChannel.State != ChannelState.Shutdown)
                {
                    ConnectToServerAsync();
                }
            }

            // Reached after the catch as well, so the state is checked whichever way the attempt
            // ended.
            UnityEngine.Debug.Log($"[GrpcJpgReceiver::ConnectToServerAsync] ChannelState:{this.textureChannel.State.ToString()}");
            if (this.textureChannel.State == ChannelState.Ready)
            {
                this.isConnectedToServer = true;
                if (getTextureCoroutine != null)
                {
                    StopCoroutine(getTextureCoroutine);
                    this.getTextureCoroutine = null;
                }
                this.getTextureCoroutine = StartCoroutine(this.GetTextureGoServer());
            }
        }

        private void DestroyNetworkTexClient()
        {
            // Blocks the calling thread for up to 5000 ms while waiting for the shutdown.
            this.textureChannel.ShutdownAsync().Wait(5000);
        }

        private void SetTexture()
        {
            if (receiveImageBuffer == null) return;

            int width = 0;
            int height = 0;

            try
            {
                // Decodes to RGBA32. On any exception the buffer and updateTexture stay set, so
                // Update tries the same bytes again each frame until a new download replaces them.
                byte[] pixels = jpegDecoder.Decode(receiveImageBuffer, PixelFormat.RGBA32, Flag.None, out width, out height);

                imageTexture.LoadRawTextureData(pixels);
                imageTexture.Apply(true);

                // The blit runs through the renderer's material into the mipmapped render texture,
                // which has trilinear, 8x anisotropic filtering. The material then shows that
                // render texture rather than imageTexture.
                Graphics.Blit(imageTexture, imageTextureWithMipmap, rendererObjRenderer.material);

                rendererObjRenderer.sharedMaterial.mainTexture = imageTextureWithMipmap;

                receiveImageBuffer = null;
                updateTexture = false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("[GrpcJpgReceiver:SetTexture] Decode exception -- " + e.Message);
                // -1 is the index used at coroutine start, so the next request does not report the
                // undecoded frame as the last one held.
                previousImgIdx = -1;
            }
        }

        //Get Jpg
        private IEnumerator GetTextureGoServer()
        {
            // Resets the timeout state each time the coroutine starts or restarts; the loop runs
            // until StopCoroutine.
            notAckCount = 0;
            isNotAckTooLong = false;
            isGetAck = true;
            previousImgIdx = -1;
            while (true)
            {
                // Grpc.Core orders ChannelState as Idle, Connecting, Ready, TransientFailure,
                // Shutdown, so this test accepts the first three.
                bool isChannelReady = textureChannel.State <= ChannelState.Ready;

                //check receive texture data before get next one
                if (isGetAck && isChannelReady)
                {
                    SendDownloadImage(nowRoom, nowToken, textureClient);
                }
                else
                {
                    // A tick counts toward the timeout when a request is still in flight or the
                    // channel is not usable.
                    this.notAckCount++;
                }

                //check if connection is fail
                if (this.notAckCount > TIMEOUT_SEC * (1.0f / getTextureTime))
                {
                    UnityEngine.Debug.Log($"[GrpcJpgReceiver::getTextureGoServer] not get ack too long or channel is not ready: {isChannelReady.ToString()}");
                    this.isNotAckTooLong = true;
                }

                yield return new WaitForSeconds(getTextureTime);
            }
        }

        private readonly Stopwatch stDownload = new Stopwatch();

        //download data from server
        private async void SendDownloadImage(string room, string token, BrowserImageClient client)
        {
            if (this.isConnectedToServer == false)
            {
                this.sendCount++;
                if (this.sendCount % 100 == 0)
                {
                    UnityEngine.Debug.Log("[GrpcJpgReceiver::SendDownloadImage] isConnectedToServer is false, don't send (100 times)");
                    this.sendCount = 0;
                }
                return;
            }

            if (this.noNeedSendBecauseReachLimited == true)
            {
                UnityEngine.Debug.LogError($"[GrpcJpgReceiver:sendDownloadImage] noNeedSendBecauseReachLimited is true return");
                return;
            }

            // The stopwatch times only the request and its reply, and the time feeds
            // CalAvgDownloadTime.
            this.stDownload.Reset();
            this.stDownload.Start();
            this.isGetAck = false;

            // The request carries the index of the last frame received.
            var request = new DownloadImageRequest()
            {
                Room = room,
                Token = token,
                Idx = this.previousImgIdx
            };

            var responseTask = client.DownloadImageAsync(request).ResponseAsync;
            try
            {
                await responseTask;
            }
            catch (Exception ex)
            {
                this.stDownload.Stop();
                UnityEngine.Debug.LogWarning("[GrpcJpgReceiver:sendDownloadImage] download exception -- " + ex.Message);
                this.notAckCount++;
                this.isGetAck = true;
                return;
            }
            var reply = responseTask.Result;
            this.stDownload.Stop();
            // A "fail" reply counts as a missed ack. Index -2 also marks the per-room download
            // limit, which stops all later requests and opens an error dialog.
            if (reply.Msg == "fail") {

                UnityEngine.Debug.LogError($"[GrpcJpgReceiver:sendDownloadImage] download fail -- {reply.Msg} idx: {reply.Idx}");
                if (reply.Idx == -2)
                {
                    this.noNeedSendBecauseReachLimited = true;
                    UnityEngine.Debug.LogError($"[GrpcJpgReceiver:sendDownloadImage] reach the maximum dowload size(per room)");
                    var _dialogManager = VRMeetingDialogManager.instance;
                    _dialogManager.OpenDialog("DialogOptionOk",
                                                  VRMeetingDialogManager.DialogPriority.Error,
                                                  VRMeetingDialogManager.DialogType.Confirm,
                                                  "Image streaming download fail",
                                                  "Reach the maximum dowload size(per room)",
                                                  OnDialogConfirmed,
                                                  null);
                }
                this.notAckCount++;
                this.isGetAck = true;
                return;
            }

            // "sameIdx" counts as a healthy reply with no new frame: the timeout resets, but the
            // buffer and the index are left as they are.
            if (reply.Msg == "sameIdx")
            {
                this.isGetAck = true;
                this.notAckCount = 0;
                this.isNotAckTooLong = false;
                return;
            }

            this.isGetAck = true;
            this.notAckCount = 0;
            this.isNotAckTooLong = false;
            this.imageQuality = reply.Quality;
            this.updateTexture = true;
            this.previousImgIdx = reply.Idx;
            // Update decodes these bytes on its next run; a newer reply that arrives before then
            // simply replaces them.
            this.receiveImageBuffer = reply.Data.ToByteArray();

            CalAvgDownloadTime(room, token, client);

        }

        private void OnDialogConfirmed()
        {

        }

        /// <summary>
        /// Quality value from the last successful reply; it is 0 until a reply arrives.
        /// </summary>
        public int GetEncodeQuality()
        {
            return imageQuality;
        }

        /// <summary>
        /// avgDownload holds the running total of milliseconds, not an average, and downloadCount
        /// is never reset, so the reported value is the mean over every download so far. Example:
        /// after 10 downloads totalling 1505 ms, it logs 150.5 and sends 150, because the int cast
        /// and integer division drop the fraction.
        /// </summary>
        private void CalAvgDownloadTime(string room, string token, BrowserImageClient client)
        {
            this.avgDownload += this.stDownload.ElapsedMilliseconds;
            this.nowDownloadTime = this.stDownload.ElapsedMilliseconds;
            this.downloadCount++;
            if (this.downloadCount % EACH_CAL_AVG_TIME_COUNT == 0)
            {
                UnityEngine.Debug.Log("[GrpcJpgReceiver:calAvgDownloadTime] avg:" + (this.avgDownload / this.downloadCount).ToString());
                SendDownloadSpeed(room, token, (int)avgDownload / this.downloadCount, client);
            }
        }

        /// <summary>
        /// Milliseconds of the most recent successful download, returned by GetDownloadImageTime.
        /// </summary>
        private float nowDownloadTime = 0f;

        public float GetDownloadImageTime()
        {
            return nowDownloadTime;
        }

        /// <summary>
        /// Reports the averaged milliseconds to the server and is skipped when not connected; a
        /// "fail" reply is only logged.
        /// </summary>
        private async void SendDownloadSpeed(string room, string token, int milisecond, BrowserImageClient client)
        {
            if (this.isConnectedToServer == false)
            {
                UnityEngine.Debug.Log("[GrpcJpgReceiver::SendDownloadSpeed] isConnectedToServer is false, don't send");
                return;
            }

            var request = new SendDownloadSpeedRequest()
            {
                Room = room,
                Token = token,
                Milisecond = milisecond
            };

            var reply = await client.SendDownloadSpeedAsync(request).ResponseAsync;
            UnityEngine.Debug.Log("[GrpcJpgReceiver:sendDownloadSpeed] send speed success:" + milisecond.ToString() + " ms");
            if (reply.Msg == "fail")
            {
                UnityEngine.Debug.Log("[GrpcJpgReceiver:sendDownloadSpeed] send fail -- " + reply.Msg);
            }
        }
    }
}
