/*
 * Plays video on macOS through a RenderHeads AVPro Video MediaPlayer component and exposes it
 * through the IMediaPlayer commands. Init starts a native local web server rooted at the
 * persistent data folder and creates an output RenderTexture. It also adds the AVPro player and an
 * ApplyToMaterial that feeds decoded frames into a material, and LateUpdate blits that material's
 * texture into the output texture that SetTextureToVideoTexture hands to renderers. Play, Seek,
 * Pause and Resume open the media if needed and start coroutines that wait for FirstFrameReady
 * (isFrameAvailable) and for any seek to end, while StopRelateCoroutine cancels pending coroutines
 * a new command supersedes. CloseMedia clears isFrameAvailable, so commands after a source change
 * or after playback finishes wait for the next first frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Video;
using RenderHeads.Media.AVProVideo;
using VRMeeting.Events.MobileNative;

namespace JalveVik
{
    public class AVProMediaPlayerMacOS : IMediaPlayer
    {
        /// <summary>
        /// Size of the output RenderTexture created in Init; GetWidth and GetHeight return these
        /// values, not the decoded video's size.
        /// </summary>
        public int videoWidth = 1920;
        public int videoHeight = 1080;
        /// <summary>
        /// Volume on a 0 to 100 scale, cached by SetVolume even when no player control exists and
        /// reapplied on each FirstFrameReady; AVPro receives it divided by 100.
        /// </summary>
        private float currentVolume = 100f;
        /// <summary>
        /// Port of the local web server; SetVideoUrl rewrites persistent-data paths to a localhost
        /// URL on this port.
        /// </summary>
        private int port = 8889;
        private const string TAG = "AVProMediaPlayerMacOS";

        /// <summary>
        /// Added as a component in Init and destroyed in UnInit; most public methods return a
        /// default value when its Control is null.
        /// </summary>
        private RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
        private ApplyToMaterial applyToMaterial;
        /// <summary>
        /// Output texture kept from Init to UnInit and untouched by CloseMedia, so renderers bound
        /// by SetTextureToVideoTexture keep the same texture while media is closed and reopened.
        /// </summary>
        private UnityEngine.RenderTexture videoTexture;
        /// <summary>
        /// Its _MainTex starts as videoTexture and is then driven by ApplyToMaterial with the
        /// player's frame texture; LateUpdate reads it back through mainTexture.
        /// </summary>
        private Material adjustAVProTextureMat;
        /// <summary>
        /// Set by FirstFrameReady and cleared by CloseMedia; LateUpdate's blit and every delayed
        /// command coroutine wait on it.
        /// </summary>
        private bool isFrameAvailable = false;
        /// <summary>
        /// Second material from the same shader, used as the blit material when copying frames into
        /// videoTexture.
        /// </summary>
        private Material blitForTargetTexture;
        private Coroutine playCoroutine;
        /// <summary>
        /// Seconds the media clock advanced between the last two LateUpdates while a frame is
        /// available; IsBuffering treats 0 as stalled playback.
        /// </summary>
        private double mediaTimeDiff;
        /// <summary>
        /// Media time in seconds seen at the previous LateUpdate or at FirstFrameReady, the
        /// baseline for mediaTimeDiff.
        /// </summary>
        private double lastFrameMediaTime;
        private float etimatePauseTime = -1f;
        /// <summary>
        /// Tolerance in milliseconds within which delayQueuePause accepts the current position as
        /// the requested pause point.
        /// </summary>
        private static float puaseThreshold = 100f;
        /// <summary>
        /// Position in seconds recorded by the seek and pause coroutines; delayResume seeks back to
        /// it and then resets it to 0.
        /// </summary>
        private double pauseFrameTime;
        /// <summary>
        /// Handle of the running CheckPauseByHeadset coroutine, kept so a new headset event or
        /// FinishedPlaying can stop it first.
        /// </summary>
        private Coroutine coroutineCheckPauseForHeadset;

        #region Delay Coroutine
        /// <summary>
        /// Each handle tracks the pending coroutine of one command so StopRelateCoroutine can
        /// cancel it when a later command supersedes it.
        /// </summary>
        private Coroutine delayPlayCoroutine;
        private Coroutine delaySeekCoroutine;
        private Coroutine delayPauseCoroutine;
        private Coroutine delayQueuePauseCoroutine;
        private Coroutine delayResumeCoroutine;
        /// <summary>
        /// Commands given to StopRelateCoroutine to choose which pending coroutines to cancel;
        /// QueuePause is the timed form of Pause.
        /// </summary>
        private enum PlayerAction
        {
            Play,
            Resume,
            Pause,
            Seek,
            Stop,
            QueuePause,
        }
        #endregion

        /// <summary>
        /// Native web server bundle entry points: Init calls the init and start functions, and
        /// UnInit stops the server if it reports running and then deinitialises.
        /// </summary>
        [DllImport("UnityGCDWebServerPluginMacOS.bundle")] private static extern void initGCDServerNativePlugin();
        [DllImport("UnityGCDWebServerPluginMacOS.bundle")] private static extern void startNativeGCDWebServer(string url, int port);
        [DllImport("UnityGCDWebServerPluginMacOS.bundle")] private static extern void stopNativeGCDWebServerNativePlugin();
        [DllImport("UnityGCDWebServerPluginMacOS.bundle")] private static extern void deInitGCDWebServerNativePlugin();
        [DllImport("UnityGCDWebServerPluginMacOS.bundle")] private static extern bool isNativeGCDWebServerPluginRunning();

        void Start()
        {
            port = 8889;
        }

        /// <summary>
        /// Runs every frame after Update; while a frame is available it copies the player's current
        /// texture into videoTexture and measures how far media time moved since the previous
        /// frame.
        /// </summary>
        void LateUpdate()
        {
            if(isFrameAvailable)
            {
                Graphics.Blit(adjustAVProTextureMat.mainTexture, videoTexture, blitForTargetTexture);
                var now = mediaPlayer.Control.GetCurrentTime();
                // At 60 frames per second and normal speed this is about 0.0167 s; when the clock
                // does not move it is 0.
                mediaTimeDiff = now - lastFrameMediaTime;
                lastFrameMediaTime = now;
            }
        }

        /// <summary>
        /// Events from any player other than the one created in Init are ignored.
        /// </summary>
        private void OnMediaPlayerEvent(RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType type, RenderHeads.Media.AVProVideo.ErrorCode errorCode)
        {
            if (mediaPlayer != this.mediaPlayer)
                return;
            
            Debug.Log($"{TAG} OnMediaPlayerEvent, type: {type}, error: {errorCode}");
            switch (type)
            {
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady:
                    // Notifies listeners, unblocks LateUpdate and the waiting coroutines, and
                    // reapplies the cached volume, since SetVolume calls made while Control was
                    // null only stored the value.
                    onRenderedFirstFrameCallback();
                    isFrameAvailable = true;
                    lastFrameMediaTime = mediaPlayer.Control.GetCurrentTime();
                    Debug.Log("AVProMediaPlayerMacOS restore cached volume");
                    SetVolume(currentVolume);
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FinishedPlaying:
                    // The headset watcher is stopped and the media closed, so isFrameAvailable
                    // becomes false and the next Play, Seek or Resume reopens nowVideoPath and
                    // waits for a new first frame.
                    StopCheckPauseForHeadsetCoroutine();
                    CloseMedia();
                    break;
            }
        }

        /// <summary>
        /// Closes the current media if one is open and always resets the frame flag and timing
        /// fields, which makes every delayed command wait for the next FirstFrameReady.
        /// </summary>
        private void CloseMedia()
        {
            Debug.Log($"{TAG} try close media path {nowVideoPath}, {mediaPlayer.MediaOpened}");
            if (mediaPlayer != null && mediaPlayer.MediaOpened)
            {
                mediaPlayer.CloseMedia();
                Debug.Log($"{TAG} do close media path {nowVideoPath}, {mediaPlayer.MediaOpened}");
            }
            mediaTimeDiff = lastFrameMediaTime = 0;
            isFrameAvailable = false;
        }

        /// <summary>
        /// Opens nowVideoPath without auto-play and does nothing when the player is missing or
        /// media is already open. It does not compare paths, so a new nowVideoPath is picked up
        /// only after CloseMedia, which SetVideoSource and SetVideoUrl call first.
        /// </summary>
        private void OpenMedia()
        {
            Debug.Log($"{TAG} try open media path {nowVideoPath}, {mediaPlayer.MediaOpened}");
            if(mediaPlayer == null || mediaPlayer.MediaOpened)
            {
                Debug.Log($"{TAG} skip OpenMedia: {mediaPlayer != null}");
                return;
            }

            Debug.Log("AVProMediaPlayerMacOS opened media with path " + nowVideoPath);
            // AbsolutePathOrURL lets the same call take both plain file paths and the localhost
            // URLs produced by SetVideoUrl.
            MediaPath path = new MediaPath(nowVideoPath, RenderHeads.Media.AVProVideo.MediaPathType.AbsolutePathOrURL);
            mediaPlayer.OpenMedia(path, false);
        }

        private void StopCheckPauseForHeadsetCoroutine()
        {
            if (coroutineCheckPauseForHeadset != null)
            {
                StopCoroutine(coroutineCheckPauseForHeadset);
            }
            coroutineCheckPauseForHeadset = null;
        }

        /// <summary>
        /// A headset plug or unplug while the movie state is Start restarts the watcher coroutine,
        /// replacing any earlier one.
        /// </summary>
        private void OnHeadsetPlugInOut(MobileHeadsetPlugInOutEvent evt)
        {
            Debug.Log($"{TAG} OnHeadsetPlugInOut: {evt.isPlugOut}, {movieTexture.GetState()}");
            if(movieTexture.GetState() == MovieTexture.State.Start)
            {
                StopCheckPauseForHeadsetCoroutine();
                coroutineCheckPauseForHeadset = StartCoroutine(CheckPauseByHeadset());
            }
        }

        /// <summary>
        /// Polls each frame while the movie state is Start and the player is not paused; the loop
        /// ends when either changes.
        /// </summary>
        private IEnumerator CheckPauseByHeadset()
        {
            Debug.Log($"{TAG} CheckPauseByHeadset state: {movieTexture.GetState()}");
            while (movieTexture.GetState() == MovieTexture.State.Start && !mediaPlayer.Control.IsPaused())
            {
                yield return null;
            }

            Debug.Log($"{TAG} CheckPauseByHeadset check: {movieTexture.GetState()}, {isFrameAvailable}");
            // Only a pause while the state is still Start restarts playback: directly through
            // Control.Play when a frame is available, otherwise through Play, which reopens media
            // and waits for the first frame.
            if (movieTexture.GetState() == MovieTexture.State.Start)
            {
                if(isFrameAvailable)
                {
                    mediaPlayer.Control.Play();
                }
                else
                {
                    Play();
                }
            }
            coroutineCheckPauseForHeadset = null;
        }

        /// <summary>
        /// base.Init creates onRenderFirstFrame before the player exists to raise FirstFrameReady,
        /// and the texture and materials are created before ApplyToMaterial is given them. Null
        /// checks keep existing objects on a repeated call, but the native server calls and the
        /// event subscription run again each time.
        /// </summary>
        public override void Init()
        {
            Debug.Log("AVProMediaPlayerMacOS Init begin");
            base.Init();

            // native plugin for gcd web server must be init after native
            initGCDServerNativePlugin();
            // start gcd web server only once
            startNativeGCDWebServer(Application.persistentDataPath, port);

            if (videoTexture == null)
            {
                videoTexture = new RenderTexture(videoWidth, videoHeight, 0, RenderTextureFormat.ARGB32);
                videoTexture.Create();
            }
            if(adjustAVProTextureMat == null)
            {
                // Both materials use the same shader: adjustAVProTextureMat receives frames from
                // ApplyToMaterial and blitForTargetTexture draws them into videoTexture.
                Shader adjustShader = Shader.Find("Unlit/UnlitForAVProTextureShader");
                adjustAVProTextureMat = new Material(adjustShader);
                adjustAVProTextureMat.mainTexture = videoTexture;
                blitForTargetTexture = new Material(adjustShader);
            }
            if (mediaPlayer == null)
            {
                // ApplyToMaterial writes the player's texture into _MainTex of
                // adjustAVProTextureMat, which LateUpdate then blits.
                mediaPlayer = this.gameObject.AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
                mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
                applyToMaterial = this.gameObject.AddComponent<ApplyToMaterial>();
                applyToMaterial.Player = mediaPlayer;
                applyToMaterial.Material = adjustAVProTextureMat;
                applyToMaterial.TexturePropertyName = "_MainTex";
            }

            CommonComponent.EventBus.StartListeningEvent<MobileHeadsetPlugInOutEvent>(OnHeadsetPlugInOut);
            Debug.Log("AVProMediaPlayerMacOS Init finish");
        }

        /// <summary>
        /// Unsubscribes from headset events, destroys ApplyToMaterial, the material and the
        /// texture, and closes media before destroying the player. It stops the native server only
        /// if it reports running and always deinitialises the plugin.
        /// </summary>
        public override void UnInit()
        {
            Debug.Log("AVProMediaPlayerMacOS Uninit begin");
            CommonComponent.EventBus.StopListeningEvent<MobileHeadsetPlugInOutEvent>(OnHeadsetPlugInOut);
            if (applyToMaterial != null)
            {
                UnityEngine.Object.Destroy(applyToMaterial);
                applyToMaterial = null;
            }
            if (adjustAVProTextureMat != null)
            {
                UnityEngine.Object.Destroy(adjustAVProTextureMat);
                adjustAVProTextureMat = null;
            }
            if (videoTexture != null)
            {
                UnityEngine.Object.Destroy(videoTexture);
                videoTexture = null;
            }
            if (mediaPlayer != null)
            {
                this.CloseMedia();

                mediaPlayer.Events.RemoveAllListeners();
                UnityEngine.Object.Destroy(mediaPlayer);
                mediaPlayer = null;
            }
            if(isNativeGCDWebServerPluginRunning())
            {
                Debug.Log("AVProMediaPlayerMacOS Do stopNativeGCDWebServerNativePlugin");
                stopNativeGCDWebServerNativePlugin();
            }
            deInitGCDWebServerNativePlugin();
            Debug.Log("AVProMediaPlayerMacOS Uninit finish");
        }

        /// <summary>
        /// Binds videoTexture to material slot idx of the object's Renderer, or else to its
        /// RawImage; a Renderer wins when both exist, and an object with neither only logs an
        /// error. idx must lie within the renderer's materials array.
        /// </summary>
        public override void SetTextureToVideoTexture(GameObject obj, int idx = 0)
        {
            Vector3 originalScale = obj.transform.localScale;
            obj.transform.localScale = new Vector3(originalScale.x, originalScale.y, originalScale.z);
            var mesh = obj.GetComponent<Renderer>();
            var rawimg = obj.GetComponent<UnityEngine.UI.RawImage>();
            if (null != mesh)
            {
                mesh.materials[idx].mainTexture = this.videoTexture;
            }
            else if (null != rawimg)
            {
                rawimg.texture = this.videoTexture;                
            }
            else
            {
                Debug.LogError("AVProMediaPlayerMacOS Invalid gameObject,Please Check GameObject " + obj.name);
            }
        }

        public override void SetTextureFromUnity(Texture2D videoTexture) { }

        public override Color GetVideoTexturePixel(int x, int y) { return Color.black; }

        /// <summary>
        /// Stores the path and reopens the media at once without playing; CloseMedia must come
        /// first because OpenMedia skips when media is already open. A null path keeps the previous
        /// one but still reopens.
        /// </summary>
        public override void SetVideoSource(string videoPath)
        {
            Debug.Log("AVProMediaPlayerMacOS SetVideoSource, " + videoPath);
            base.SetVideoSource(videoPath);
            this.CloseMedia();
            Debug.Log("AVProMediaPlayerMacOS OpenMedia SetVideoSource");
            this.OpenMedia();
        }

        /// <summary>
        /// Every occurrence of the persistent data folder is replaced by a localhost URL on port,
        /// so AVPro reads such files through the native web server started in Init; other paths and
        /// URLs pass unchanged.
        /// </summary>
        public override void SetVideoUrl(string videoPath, bool bFileStream, bool onlyAudio = false)
        {
            if (videoPath.StartsWith(UnityEngine.Application.persistentDataPath))
            {
                videoPath = videoPath.Replace(UnityEngine.Application.persistentDataPath, string.Format("http://localhost:{0}", port));
            }
            Debug.Log("AVProMediaPlayerMacOS SetVideoUrl, " + videoPath);
            base.SetVideoUrl(videoPath, bFileStream, onlyAudio);
            this.CloseMedia();
            Debug.Log("AVProMediaPlayerMacOS OpenMedia SetVideoUrl");
            this.OpenMedia();
        }

        // do not use
        public override void IssuePluginEvent() { }

        private void StopPlayCoroutine()
        {
            if(playCoroutine != null)
            {
                StopCoroutine(playCoroutine);
            }
            playCoroutine = null;
        }

        /// <summary>
        /// Opens media if closed, cancels every pending command coroutine, then queues startToPlay
        /// so playback begins only once the first frame is ready.
        /// </summary>
        public override void Play()
        {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            Debug.Log("AVProMediaPlayerMacOS OpenMedia Play");
            this.OpenMedia();
            Debug.Log("AVProMediaPlayerMacOS Play " + nowVideoPath);
            StopRelateCoroutine(PlayerAction.Play);
            // delay if new media not available
            delayPlayCoroutine = StartCoroutine(startToPlay());
        }

        /// <summary>
        /// Polls once per frame until the first frame arrives, then calls Play only if the player
        /// is not already playing.
        /// </summary>
        private IEnumerator startToPlay()
        {
            Debug.Log("AVProMediaPlayerMacOS startToPlay");
            while (!isFrameAvailable)
            {
                yield return null;
            }
            Debug.Log("AVProMediaPlayerMacOS do startToPlay " + nowVideoPath);
            // check again after delay
            if (!this.mediaPlayer.Control.IsPlaying())
            {
                this.mediaPlayer.Control.Play();
            }
        }

        /// <summary>
        /// Stops at once without waiting for a frame and cancels pending seek, resume and pause
        /// coroutines; a pending startToPlay is not cancelled.
        /// </summary>
        public override void Stop()
        {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            Debug.Log("AVProMediaPlayerMacOS Stop");
            StopRelateCoroutine(PlayerAction.Stop);
            this.mediaPlayer.Control.Stop();
        }

        /// <summary>
        /// msec is in milliseconds; only an earlier seek and any queued timed pause are cancelled,
        /// so a pending plain pause or resume still runs.
        /// </summary>
        public override void Seek(float msec, bool isFast = false)
        {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            Debug.Log($"{TAG} Seek msec : {msec}, s: {msec / 1000f}");
            StopRelateCoroutine(PlayerAction.Seek);
            Debug.Log("AVProMediaPlayerMacOS OpenMedia Seek");
            this.OpenMedia();
            // delay if new media not available
            delaySeekCoroutine = StartCoroutine(delaySeek(msec));
        }

        /// <summary>
        /// Waits for a first frame and for any running seek to end. Targets are clamped: a duration
        /// under 3000 ms always seeks to 0, otherwise the target stays at least 3000 ms before the
        /// end. Example: duration 10000, msec 8000 gives 10000 - 8000 = 2000 &lt;= 3000, so msec
        /// becomes 7000, Seek(7.0) and pauseFrameTime 7.0.
        /// </summary>
        private IEnumerator delaySeek(float msec)
        {
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }

            // force to play before seek, for pause trigger ghost problem
            mediaPlayer.Control.Play();

            Debug.Log($"{TAG} delay seek {msec}");
            var totalTime = GetDuration();
            if (totalTime < 3000)
            {
                msec = 0;
                Debug.Log("AVProMediaPlayerMacOS Seek] totalTime < 3000 set to 0");
            }
            else if (totalTime - msec <= 3000)
            {
                msec = totalTime - 3000;
                Debug.Log("AVProMediaPlayerMacOS Seek msec near ended, set to " + msec.ToString());
            }
            this.mediaPlayer.Control.Seek(msec / 1000f);
            // Stored in seconds so a later Resume returns to the sought position.
            pauseFrameTime = msec / 1000f;
        }

        public override void SetSpeed(float fSpeed) {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            this.mediaPlayer.Control.SetPlaybackRate(fSpeed);
        }

        public override void SetMute(bool bMute) {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            this.mediaPlayer.Control.MuteAudio(bMute);
        }

        public override bool GetMute() {
            if (this.mediaPlayer.Control == null) {
                return false;
            }

            return this.mediaPlayer.Control.IsMuted();
        }

        public override float GetSpeed() {
            if (this.mediaPlayer.Control == null) {
                return 1.0f;
            }

            return this.mediaPlayer.Control.GetPlaybackRate();
        }

        /// <summary>
        /// msec of -1 pauses as soon as a frame is ready; any other value queues a pause at that
        /// media position in milliseconds. Both cancel pending resume, pause and queued-pause
        /// coroutines but not play or seek.
        /// </summary>
        public override void Pause(float msec = -1)
        {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            Debug.Log($"{TAG} Pause msec: {msec}");
            etimatePauseTime = msec;
            // NO Seek Time
            if (msec == -1)
            {
                StopRelateCoroutine(PlayerAction.Pause);
                StopRelateCoroutine(PlayerAction.QueuePause);
                delayPauseCoroutine = StartCoroutine(delayPause());
            }
            else
            {
                StopRelateCoroutine(PlayerAction.Pause);
                StopRelateCoroutine(PlayerAction.QueuePause);
                // delay if new media not available
                delayQueuePauseCoroutine = StartCoroutine(delayQueuePause(msec));
            }
        }

        /// <summary>
        /// While waiting it keeps pauseFrameTime at the current position; after pausing it records
        /// the final position for Resume. Unlike delayQueuePause it reports no state change to
        /// movieTexture.
        /// </summary>
        private IEnumerator delayPause()
        {
            Debug.Log("AVProMediaPlayerMacOS delayPause");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                pauseFrameTime = mediaPlayer.Control.GetCurrentTime();
                yield return null;
            }

            Debug.Log("AVProMediaPlayerMacOS do delayPause");
            this.mediaPlayer.Control.Pause();
            pauseFrameTime = mediaPlayer.Control.GetCurrentTime();
            Debug.Log($"{TAG} delayPause PauseTime {pauseFrameTime}");
        }

        /// <summary>
        /// After the first frame and any seek, polls each frame and pauses when the position is
        /// within puaseThreshold of msec or past msec + 100. Example: msec 5000 and position 4.93 s
        /// give |5000 - 4930| = 70 &lt;= 100; position 5.2 s gives 5200 &gt; 5100; both pause.
        /// Otherwise it keeps polling until cancelled.
        /// </summary>
        private IEnumerator delayQueuePause(float msec)
        {
            Debug.Log("AVProMediaPlayerMacOS delayQueuePause");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }

            Debug.Log("AVProMediaPlayerMacOS do delayQueuePause");
            var timeDiff = 0.0f;
            var frameTime = 0.0f;

            while (true)
            {
                frameTime = (float)this.mediaPlayer.Control.GetCurrentTime();
                timeDiff = Mathf.Abs(msec - frameTime * 1000);
                Debug.Log("AVProMediaPlayerMacOS delayQueuePause FrameTime " + frameTime.ToString() + ", TimeDiff:" + timeDiff.ToString() + ", msec:" + msec.ToString());
                if (timeDiff <= puaseThreshold || frameTime * 1000 > msec + 100)
                {
                    Debug.Log($"{TAG} delayQueuePause Start pause on {frameTime}");
                    break;
                }
                yield return null;
            }
            this.mediaPlayer.Control.Pause();
            pauseFrameTime = frameTime;

            Debug.Log($"{TAG} delayQueuePause PauseFrameTime {pauseFrameTime}");
            // Expected Pause State
            movieTexture.onStateChange(MovieTexture.State.Pause);
        }

        /// <summary>
        /// Opens media if needed and cancels pending play, resume and pause coroutines but not a
        /// seek; delayResume then restarts playback at pauseFrameTime.
        /// </summary>
        public override void Resume()
        {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            Debug.Log("AVProMediaPlayerMacOS Resume");
            StopRelateCoroutine(PlayerAction.Resume);
            Debug.Log("AVProMediaPlayerMacOS OpenMedia Resume");
            this.OpenMedia();
            // delay if new media not available
            delayResumeCoroutine = StartCoroutine(delayResume());
        }

        /// <summary>
        /// Plays if needed, seeks to pauseFrameTime in seconds and resets it to 0, so a second
        /// Resume without a pause or seek in between seeks to the start.
        /// </summary>
        private IEnumerator delayResume()
        {
            Debug.Log($"{TAG} delay Resume {pauseFrameTime}");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }
            Debug.Log($"{TAG} do delay Resume {pauseFrameTime}");
            if (!this.mediaPlayer.Control.IsPlaying())
            {
                this.mediaPlayer.Control.Play();
            }
            this.mediaPlayer.Control.Seek(pauseFrameTime);
            pauseFrameTime = 0;
        }

        public override void SetLooping(bool bLoop) {
            if (this.mediaPlayer.Control == null) {
                return;
            }

            this.mediaPlayer.Control.SetLooping(bLoop);
        }

        public override bool IsLooping() {
            if (this.mediaPlayer.Control == null) {
                return false;
            }

            return this.mediaPlayer.Control.IsLooping();
        }

        /// <summary>
        /// AVPro reports seconds; this returns milliseconds, the unit Seek, Pause and the other
        /// getters use. Example: 95.5 s gives 95500.
        /// </summary>
        public override float GetDuration() {
            if (this.mediaPlayer.Control == null) {
                return 0.0f;
            }

            return (float)this.mediaPlayer.Info.GetDuration() * 1000f;
        }

        public override float GetCurrentPosition() {
            if (this.mediaPlayer.Control == null) {
                return 0.0f;
            }

            return (float)this.mediaPlayer.Control.GetCurrentTime() * 1000f;
        }

        /// <summary>
        /// Cached before the null check so FirstFrameReady can reapply it; 80 is passed to AVPro as
        /// 0.8.
        /// </summary>
        public override void SetVolume(float volume) {

            currentVolume = volume;

            if (this.mediaPlayer.Control == null)
            {
                return;
            }

            Debug.Log($"{TAG} Set Volume {volume}");
            this.mediaPlayer.Control.SetVolume(volume/100);
        }

        public override float GetVolume() {

            if (this.mediaPlayer.Control == null)
            {
                return 0.0f;
            }

            // Maps AVPro's 0 to 1 volume back to 0 to 100; with no control it returns 0, not the
            // cached value.
            return this.mediaPlayer.Control.GetVolume() * 100;
        }

        public override int GetWidth() {

            return this.videoWidth;
        }

        public override int GetHeight() {
            return this.videoHeight;
        }
        
        /// <summary>
        /// Buffered seconds times 1000 over the duration in milliseconds, times 100, truncated.
        /// Example: 30 s buffered of a 120000 ms video gives 30000 / 120000 * 100 = 25.
        /// </summary>
        public override int GetBufferedPercentage() {
            if (this.mediaPlayer.Control == null) {
                return 0;
            }

            return (int)(this.mediaPlayer.Control.GetBufferedTimes().Duration * 1000f / this.GetDuration() * 100);
        }

        public override long GetBufferedPos() {
            if (this.mediaPlayer.Control == null) {
                return 0;
            }

            // End of the buffered range, converted from seconds to milliseconds.
            return (long)(this.mediaPlayer.Control.GetBufferedTimes().MaxTime * 1000d);
        }

        public override string DebugString() {
            return string.Format("Size:({0}, {1}), Time:{2}, Duration:{3}, Volume:{4}", GetWidth(), GetHeight(), GetCurrentPosition(), GetDuration(), GetVolume());
        }

        public override bool IsBuffering() {
            if (this.mediaPlayer.Control == null)
            {
                return false;
            }

            // Buffering is reported only when AVPro says it is buffering and the player is playing
            // while media time did not move during the last frame; a buffering flag while time
            // still advances is ignored.
            var isPlayingStuckAndmediaTimeStandstill = this.mediaPlayer.Control.IsPlaying() && mediaTimeDiff == 0;
            return this.mediaPlayer.Control.IsBuffering() && isPlayingStuckAndmediaTimeStandstill;
        }

        public override bool IsEOF() { if (this.mediaPlayer.Control == null) { return false; } return this.mediaPlayer.Control.IsFinished(); }

        /// <summary>
        /// Raises onRenderFirstFrame, which base Init creates; the null check covers a first frame
        /// before Init.
        /// </summary>
        public void onRenderedFirstFrameCallback()
        {
            if (onRenderFirstFrame != null)
                onRenderFirstFrame.Invoke();
        }

        public override bool IsGetFirstFrame() { return isFrameAvailable; }

        /// <summary>
        /// Maps each command to the pending coroutines it supersedes and stops them: Play cancels
        /// all five, Resume all but seek, Stop all but play, Pause cancels pause, queued pause and
        /// resume, Seek cancels seek and queued pause, QueuePause only queued pause. Handles are
        /// set to null so later calls see no pending work.
        /// </summary>
        private void StopRelateCoroutine(PlayerAction playerAction)
        {
            bool changePlay = false;
            bool changeSeek = false;
            bool changeResume = false;
            bool changePause = false;
            bool changeQueuePause = false;
            switch (playerAction)
            {
                case PlayerAction.Play:
                    changePlay = changeSeek = changeResume = changePause = changeQueuePause = true;
                    break;
                case PlayerAction.Seek:
                    changeSeek = changeQueuePause = true;
                    break;
                case PlayerAction.Resume:
                    changePlay = changeResume = changePause = changeQueuePause = true;
                    break;
                case PlayerAction.Pause:
                    changeResume = changePause = changeQueuePause = true;
                    break;
                case PlayerAction.QueuePause:
                    changeQueuePause = true;
                    break;
                case PlayerAction.Stop:
                    changeSeek = changeResume = changePause = changeQueuePause = true;
                    break;
            }
            if (changePlay && delayPlayCoroutine != null)
            {
                StopCoroutine(delayPlayCoroutine);
                delayPlayCoroutine = null;
            }
            if (changeSeek && delaySeekCoroutine != null)
            {
                StopCoroutine(delaySeekCoroutine);
                delaySeekCoroutine = null;
            }
            if (changeResume && delayResumeCoroutine != null)
            {
                StopCoroutine(delayResumeCoroutine);
                delayResumeCoroutine = null;
            }
            if (changePause && delayPauseCoroutine != null)
            {
                StopCoroutine(delayPauseCoroutine);
                delayPauseCoroutine = null;
            }
            if (changeQueuePause && delayQueuePauseCoroutine != null)
            {
                StopCoroutine(delayQueuePauseCoroutine);
                delayQueuePauseCoroutine = null;
            }
        }
    }
}
