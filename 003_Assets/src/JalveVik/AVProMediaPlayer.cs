/*
 * Wraps an AVPro Video MediaPlayer component behind the IMediaPlayer contract. Init creates and
 * configures the component and subscribes to its events, and SetVideoSource or SetVideoUrl close
 * the current media and reopen nowVideoPath without autoplay. Play, Seek, Pause and Resume do not
 * act at once: each starts a coroutine that waits until the player is ready, and
 * StopRelateCoroutine first cancels pending coroutines that would conflict, so a newer command
 * replaces an older one that is still waiting. pauseFrameTime, in seconds, carries the position
 * recorded by a pause or seek to the next Resume, which seeks back to it. The public API works in
 * milliseconds and a 0–100 volume, while the AVPro control uses seconds and a 0–1 volume.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using RenderHeads.Media.AVProVideo;


//https://github.com/RenderHeads/UnityPlugin-AVProVideo
namespace JalveVik
{               
    public class AVProMediaPlayer : IMediaPlayer
    {
        private const string TAG = "AVProMediaPlayer";               
                       
        /// <summary>
        /// Created by Init and destroyed by UnInit. The playback, query and texture methods
        /// dereference it without a null check, so Init must run before them.
        /// </summary>
        private RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
        /// <summary>
        /// Set by the first-frame event, or by the ready-to-play event for audio-only media, and
        /// cleared by CloseMedia. The seek, pause and resume coroutines poll it and wait while it
        /// is false.
        /// </summary>
        private bool isFrameAvailable = false;
        private Coroutine playCoroutine = null;                
        /// <summary>
        /// Tolerance in milliseconds for delayQueuePause: the queued pause fires once the position
        /// is within this distance of the target.
        /// </summary>
        private static float puaseThreshold = 100f;
        /// <summary>
        /// Position in seconds that the next Resume seeks to. delayPause, delayQueuePause and
        /// delaySeek write it, and delayResume resets it to 0 after using it.
        /// </summary>
        private double pauseFrameTime = 0;
        /// <summary>
        /// Loaded from Resources as "black" and assigned as the ApplyToMesh default texture. UnInit
        /// unloads it.
        /// </summary>
        private Texture2D blackTexture = null;
        
        /// <summary>
        /// Holds the last argument passed to Pause, in milliseconds, where -1 means an immediate
        /// pause.
        /// </summary>
        private float etimatePauseTime = -1;        
               
        
        //Delay call functions                
        private Coroutine delayPlayCoroutine = null;
        /// <summary>
        /// This handle and its neighbours keep each pending command's coroutine, so
        /// StopRelateCoroutine can cancel one that is still waiting. Each handle is set back to
        /// null after it is stopped.
        /// </summary>
        private Coroutine delaySeekCoroutine = null;
        private Coroutine delayPauseCoroutine = null;
        private Coroutine delayQueuePauseCoroutine = null;
        private Coroutine delayResumeCoroutine = null;               

        /// <summary>
        /// Names the incoming command so that StopRelateCoroutine can pick which pending coroutines
        /// to cancel.
        /// </summary>
        enum PlayerAction
        {
            Play,
            Resume,
            Pause,
            Seek,
            Stop,
            QueuePause,
        }               

        /// <summary>
        /// Translates AVPro events into this player's state and callbacks. Ready and first-frame
        /// events set isFrameAvailable and raise onRenderFirstFrame. Errors go to onError. Stall,
        /// unstall and finish events are reported to the network statistics manager, keyed by the
        /// file name.
        /// </summary>
        private void OnMediaPlayerEvent(RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType type, RenderHeads.Media.AVProVideo.ErrorCode errorCode)
        {
            // The listener receives the sending player, so events from any other AVPro instance
            // are dropped here.
            if (mediaPlayer != this.mediaPlayer) return;
            
            // Only the file-name part of nowVideoPath is used, both for the log line and as the
            // stall-monitoring key.
            string nowVideo = Path.GetFileName(nowVideoPath);
            Debug.Log($"[{TAG}:OnMediaPlayerEvent], type: {type}, error: {errorCode}, file: {nowVideo}");

            switch (type)
            {
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.ReadyToPlay:
                    // Audio-only media produces no video frame, so ready-to-play stands in for
                    // first-frame. The callback runs before the flag is set, so a handler that
                    // calls IsGetFirstFrame still sees false.
                    if (onlyAudio)
                    {
                        onRenderedFirstFrameCallback();
                        isFrameAvailable = true;
                    }
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady://have first frame now                                        
                    onRenderedFirstFrameCallback();
                    isFrameAvailable = true;
                    break;                
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Error:                    
                    // The library's error code is cast numerically to this program's ErrorCode
                    // type.
                    onError?.Invoke(this, (ErrorCode)errorCode);
                    break;
                // A stall starts monitoring for this file, an unstall reports the recovered state,
                // and finishing playback stops monitoring.
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Stalled:
                    VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.StartMonitorVideoStalledEvent(nowVideo);
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Unstalled:
                    VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.UpdateMonitorVideoState(nowVideo, VRMeeting.Multiplayer.VideoPlayingState.Unstalled);
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FinishedPlaying:
                    VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.StopMonitorVideoStalledEvent(nowVideo);
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.MetaDataReady:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Closes the current media if the component exists, and clears isFrameAvailable in every
        /// case. Pending coroutines then wait again until the next media shows its first frame.
        /// </summary>
        private void CloseMedia()
        {
            Debug.Log($"AVProMediaPlayer try close media path {nowVideoPath}");
            if (mediaPlayer != null)
            {
                mediaPlayer.CloseMedia();
                Debug.Log($"{TAG} do close media path {nowVideoPath}, {mediaPlayer.MediaOpened}");
            }
            isFrameAvailable = false;
        }

        /// <summary>
        /// Opens nowVideoPath, which the base SetVideoSource or SetVideoUrl stored, as an absolute
        /// path or URL. It does nothing if Init has not created the component yet.
        /// </summary>
        private void OpenMedia()
        {
            Debug.Log($"AVProMediaPlayer try open media path {nowVideoPath}");
            if (mediaPlayer == null)
            {
                Debug.Log($"{TAG} skip OpenMedia: {mediaPlayer != null}");
                return;
            }
            
            Debug.Log($"AVProMediaPlayer opened media with path {nowVideoPath}");
            var video = new MediaPath(nowVideoPath, RenderHeads.Media.AVProVideo.MediaPathType.AbsolutePathOrURL);
            // The second argument is autoPlay, and it is false here, so playback only begins
            // through Play.
            mediaPlayer.OpenMedia(video, false);
        }        

        /// <summary>
        /// Creates and configures the component only on the first call, and the event listener is
        /// added only then. Repeated calls therefore do not subscribe twice; they only rerun
        /// base.Init and reload the black texture if it is missing.
        /// </summary>
        public override void Init()
        {
            Debug.Log($"AVProMediaPlayer Init begin");
            base.Init();
            if (mediaPlayer == null)
            {                              
                mediaPlayer = gameObject.AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();                
                // Anisotropic and trilinear filtering keep the video texture sharp when it is
                // viewed at steep angles.
                mediaPlayer.TextureAnisoLevel = 16;
                mediaPlayer.TextureFilterMode = FilterMode.Trilinear;

                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    mediaPlayer.PlatformOptionsWindows.useHapNotchLC = false;
                    mediaPlayer.PlatformOptionsWindows.useStereoDetection = false;
                    Debug.Log($"AVProMediaPlayer graphicsDeviceName: {SystemInfo.graphicsDeviceName}");
                    // On Windows, texture mipmaps are turned on only when the graphics device name
                    // contains this string. Every other Windows GPU gets no mips.
                    if (SystemInfo.graphicsDeviceName.Contains("NVIDIA"))
                    {
                        mediaPlayer.PlatformOptionsWindows.useTextureMips = true;
                    }
                    else//AMD HP ELITEDESK does not work
                    {
                        mediaPlayer.PlatformOptionsWindows.useTextureMips = false;                        
                    }
                    Debug.Log($"{TAG} useTextureMips: {mediaPlayer.PlatformOptionsWindows.useTextureMips}");
                }
                else
                {
                    // Outside Windows, the Windows mip option is set anyway. On Android, mipmaps
                    // are enabled and the ExoPlayer-style buffer limits are set explicitly.
                    mediaPlayer.PlatformOptionsWindows.useTextureMips = true;
                    //https://www.renderheads.com/content/docs/AVProVideo/getting-started-android.html
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        mediaPlayer.PlatformOptionsAndroid.useTextureMips = true;
                        mediaPlayer.PlatformOptionsAndroid.minBufferMs = 10000; // minBufferMs or minBufferTimeMs 10000 = defauslt, this is the minimum media is buffered before playback starts
                        mediaPlayer.PlatformOptionsAndroid.maxBufferMs = 50000; // maxBufferMs or maxBufferTimeMs 50000 = default, this is the maximum amount of media that will be buffered
                        // The buffer needed to start, 1250 ms, is half the buffer needed after a
                        // rebuffer on the next line, so the first start waits for less media than
                        // a restart after a stall.
                        mediaPlayer.PlatformOptionsAndroid.bufferForPlaybackMs = 1250; // bufferForPlaybackAfterRebufferMs 2500 = default, this is the amount of media buffered before playback begins.                        
                        mediaPlayer.PlatformOptionsAndroid.bufferForPlaybackAfterRebufferMs = 2500;//bufferForPlaybackAfterRebufferMs or bufferForPlaybackAfterRebufferTimeMs 2500 = default, this is the amount of media buffered before playback commences after a rebuffer event
                    }                    
                }
                // A lambda forwards every event to OnMediaPlayerEvent. UnInit removes it with
                // RemoveAllListeners.
                mediaPlayer.Events.AddListener((mp, et, errorCode) => OnMediaPlayerEvent(mp, et, errorCode));
                

            }            

            if (blackTexture == null)
            {
                // Resources.Load returns null if no asset named "black" exists.
                // SetTextureToVideoTexture retries the load later.
                blackTexture = Resources.Load<Texture2D>("black");
            }
            Debug.Log($"AVProMediaPlayer Init finish");
        }

        /// <summary>
        /// Closes the media and removes listeners before destroying the component, so no event
        /// arrives for a destroyed player. mediaPlayer is set to null so that a later Init builds a
        /// fresh one.
        /// </summary>
        public override void UnInit()
        {
            Debug.Log($"AVProMediaPlayer Uninit begin");
            if (mediaPlayer != null)
            {
                CloseMedia();
                mediaPlayer.Events.RemoveAllListeners();
                Destroy(mediaPlayer);
                mediaPlayer = null;
            }
            if (blackTexture != null)
            {
                Resources.UnloadAsset(blackTexture);
                blackTexture = null;
            }
            Debug.Log($"AVProMediaPlayer Uninit finish");
        }      

        /// <summary>
        /// Binds the video output to obj's Renderer through an ApplyToMesh component, reusing one
        /// if it already exists. Objects that have only a RawImage are accepted but left unbound.
        /// Objects with neither get an error log.
        /// </summary>
        public override void SetTextureToVideoTexture(GameObject obj, int idx = 0)
        {
            Vector3 m_objScale = obj.transform.localScale;
            obj.transform.localScale = new Vector3(m_objScale.x, m_objScale.y, m_objScale.z);
            Renderer render = obj.GetComponent<Renderer>();
            UnityEngine.UI.RawImage rawImage = obj.GetComponent<UnityEngine.UI.RawImage>();
            if (null != render)
            {
                ApplyToMesh applyToMesh = obj.GetComponent<ApplyToMesh>();
                if (applyToMesh == null)
                {
                    applyToMesh = obj.AddComponent<ApplyToMesh>();
                }
                // The renderer is set explicitly rather than left for ApplyToMesh to find.
                applyToMesh.Player = mediaPlayer;
                applyToMesh.MeshRenderer = render;

                Debug.Log($"AVProMediaPlayer SetTextureToVideoTexture ApplyToMesh");
                //Avoid screen black glicment when player.CloseMedia
                //If ApplyToMesh.DefaultTexture is null, when player.CloseMedia, will set meshRenderer.material.mainTexture = null                
                if (blackTexture == null)
                {
                    Debug.Log($"AVProMediaPlayer SetTextureToVideoTexture ApplyToMesh blackTexture is null");
                    blackTexture = Resources.Load<Texture2D>("black");
                }
                Debug.Log($"AVProMediaPlayer SetTextureToVideoTexture set blackTexture");
                applyToMesh.DefaultTexture = blackTexture;
            }
            else if (null != rawImage)
            {
            }
            else
            {
                Debug.LogError("AVProMediaPlayer Invalid gameObject,Please Check GameObject " + obj.name);
            }
        }

        /// <summary>
        /// Returns null until the component has a texture producer. The "as" cast also yields null
        /// when the produced texture is not a Texture2D.
        /// </summary>
        public override Texture2D GetTexture()
        {
            Debug.Log($"AVProMediaPlayer GetTexture");
            if (mediaPlayer.TextureProducer == null) return null;
            return mediaPlayer.TextureProducer.GetTexture() as Texture2D;
        }

        /// <summary>
        /// Destroying ApplyToMesh unbinds the object from the video. A null object or one without
        /// the component is ignored.
        /// </summary>
        public override void RemoveDisplayObj(GameObject obj)
        {
            if (null == obj)
            {
                return;
            }
            ApplyToMesh applyToMesh = obj.GetComponent<ApplyToMesh>();
            if (null != applyToMesh)
            {
                Destroy(applyToMesh);
            }
        }

        /// <summary>
        /// No pixel is read back from the video; black is always returned.
        /// </summary>
        public override Color GetVideoTexturePixel(int x, int y)
        {
            return Color.black;
        }

        /// <summary>
        /// The base call stores the path. Closing first clears isFrameAvailable before the new
        /// media opens, and playback does not start here.
        /// </summary>
        public override void SetVideoSource(string videoPath)
        {
            Debug.Log($"AVProMediaPlayer SetVideoSource, {videoPath}");
            base.SetVideoSource(videoPath);
            CloseMedia();
            Debug.Log($"AVProMediaPlayer OpenMedia SetVideoSource");
            OpenMedia();
        }

        /// <summary>
        /// Same close-and-reopen sequence as SetVideoSource. The onlyAudio flag stored by the base
        /// is what OnMediaPlayerEvent reads to treat ready-to-play as first-frame.
        /// </summary>
        public override void SetVideoUrl(string videoPath, bool bFileStream, bool onlyAudio = false)
        {
            Debug.Log($"AVProMediaPlayer SetVideoUrl, {videoPath}");
            base.SetVideoUrl(videoPath, bFileStream, onlyAudio);
            CloseMedia();
            Debug.Log($"AVProMediaPlayer OpenMedia SetVideoUrl");
            OpenMedia();
        }

        /// <summary>
        /// Returns quietly when there is no control. It cancels every pending coroutine (play,
        /// seek, resume, pause and queued pause) and then starts startToPlay.
        /// </summary>
        public override void Play()
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            
            Debug.Log($"AVProMediaPlayer Play");
            Debug.Log($"AVProMediaPlayer Play {nowVideoPath}");
            StopRelateCoroutine(PlayerAction.Play);            
            delayPlayCoroutine = StartCoroutine(startToPlay());
        }

        /// <summary>
        /// Polls CanPlay once per frame, not isFrameAvailable, so it can proceed before any frame
        /// has been shown. Play is called only if the player is not already playing.
        /// </summary>
        IEnumerator startToPlay()
        {
            Debug.Log($"AVProMediaPlayer startToPlay");
            while (!mediaPlayer.Control.CanPlay())
            {                
                yield return null;
            }

            Debug.Log($"AVProMediaPlayer do startToPlay {nowVideoPath}");
            // is initialized and the player is for play status
            if(false == mediaPlayer.Control.IsPlaying())
            {
                mediaPlayer.Control.Play();
            }            
        }

        /// <summary>
        /// Cancels pending seek, resume, pause and queued-pause coroutines but leaves a pending
        /// play. Closing through the control bypasses CloseMedia, so isFrameAvailable keeps its
        /// current value.
        /// </summary>
        public override void Stop()
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            Debug.Log($"AVProMediaPlayer Stop");
            StopRelateCoroutine(PlayerAction.Stop);            
            mediaPlayer.Control.Stop();
            mediaPlayer.Control.CloseMedia();            
        }

        /// <summary>
        /// msec is in milliseconds. Only pending seek and queued-pause coroutines are cancelled, so
        /// a pending plain pause or resume still runs after this seek is queued.
        /// </summary>
        public override void Seek(float msec, bool isFast = false)
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }

            Debug.Log($"{TAG} Seek msec : {msec}, s: {msec/ 1000f}");
            StopRelateCoroutine(PlayerAction.Seek);
            Debug.Log($"AVProMediaPlayer Seek");
            delaySeekCoroutine = StartCoroutine(delaySeek(msec, isFast));
        }

        /// <summary>
        /// Waits for a first frame and for any running seek to finish, then calls Play, so the
        /// player is playing after the seek. The target is then clamped, and the clamped value is
        /// stored as pauseFrameTime for a later Resume.
        /// </summary>
        IEnumerator delaySeek(float msec, bool isFast = false)
        {
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }

            mediaPlayer.Control.Play();
            Debug.Log($"{TAG} delay seek {msec}");

            float totalTime = GetDuration();
            // Clamping the target. With a 2500 ms duration, every target becomes 0. With a 60000
            // ms duration, both 58500 and 70000 become 57000, three seconds before the end.
            if (totalTime < 3000)
            {
                msec = 0;
                Debug.Log($"AVProMediaPlayer Seek] totalTime < 3000 set to 0");
            }
            else if (totalTime - msec <= 3000)
            {
                msec = totalTime - 3000;
                Debug.Log($"AVProMediaPlayer Seek msec near ended, set to {msec}");
            }

            if (!isFast)
            {
                mediaPlayer.Control.Seek(msec/1000f);
            }
            else
            {                
                mediaPlayer.Control.SeekFast(msec / 1000f);
            }
            pauseFrameTime = msec / 1000f;
        }

            /// <summary>
            /// The rate is passed straight through; 1 is normal speed.
            /// </summary>
            public override void SetSpeed(float fSpeed)
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            mediaPlayer.Control.SetPlaybackRate(fSpeed);
        }

        public override void SetMute(bool bMute)
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            mediaPlayer.Control.MuteAudio(bMute);
        }
        /// <summary>
        /// Reports unmuted when there is no control.
        /// </summary>
        public override bool GetMute()
        {
            if (mediaPlayer.Control == null)
            {
                return false;
            }
            return mediaPlayer.Control.IsMuted();
        }

        /// <summary>
        /// Reports normal speed, 1, when there is no control.
        /// </summary>
        public override float GetSpeed()
        {
            if (mediaPlayer.Control == null)
            {
                return 1f;
            }
            return (float)mediaPlayer.Control.GetPlaybackRate();
        }

        /// <summary>
        /// A msec of exactly -1 pauses as soon as the player is ready. Any other value, including
        /// other negative values, queues a pause at that position in milliseconds. Both branches
        /// cancel pending pause, resume and queued-pause coroutines; a pending play or seek still
        /// runs.
        /// </summary>
        public override void Pause(float msec = -1f)
        {            
            if (mediaPlayer.Control == null)
            {
                return;
            }
            Debug.Log($"{TAG} Pause msec: {msec}");
            etimatePauseTime = msec;
            if (msec == -1)
            {
                this.StopRelateCoroutine(PlayerAction.Pause);
                this.StopRelateCoroutine(PlayerAction.QueuePause);
                delayPauseCoroutine = StartCoroutine(delayPause());
            }
            else
            {
                StopRelateCoroutine(PlayerAction.Pause);
                StopRelateCoroutine(PlayerAction.QueuePause);

                delayQueuePauseCoroutine = StartCoroutine(delayQueuePause(msec));
            }
        }

        /// <summary>
        /// While waiting, it keeps pauseFrameTime equal to the current time. After pausing, it
        /// records the exact paused time, replacing any target that delaySeek stored.
        /// </summary>
        IEnumerator delayPause()
        {
            Debug.Log($"AVProMediaPlayer delayPause");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking()) 
            {
                pauseFrameTime = mediaPlayer.Control.GetCurrentTime();
                yield return null;
            }

            Debug.Log($"AVProMediaPlayer do delayPause");
            mediaPlayer.Control.Pause();            
            pauseFrameTime = mediaPlayer.Control.GetCurrentTime();
            Debug.Log($"{TAG} delayPause PauseTime {pauseFrameTime}");            
        }

        /// <summary>
        /// After the ready wait, it samples the position every frame and pauses when the position
        /// is within puaseThreshold of msec or more than 100 ms past it. It ends only by pausing or
        /// by being cancelled through StopRelateCoroutine.
        /// </summary>
        IEnumerator delayQueuePause(float msec)
        {
            Debug.Log($"AVProMediaPlayer delayQueuePause");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }

            Debug.Log($"AVProMediaPlayer do delayQueuePause");
            float timeDiff = 0;
            float frameTime = 0;
            while (true)
            {
                frameTime = (float)mediaPlayer.Control.GetCurrentTime();
                timeDiff = Mathf.Abs(msec - frameTime * 1000f);
                Debug.Log($"AVProMediaPlayer delayQueuePause FrameTime {frameTime}, TimeDiff:{timeDiff}, msec:{msec}");
                // With msec 5000: a position of 4920 ms gives a difference of 80 and pauses. A
                // jump from 4850 to 5150 skips the window, but 5150 is above 5100, so it still
                // pauses.
                if (timeDiff <= puaseThreshold || frameTime * 1000f > msec + 100)
                {
                    Debug.Log($"{TAG} delayQueuePause Start pause on {frameTime}");
                    break;
                }
                yield return null;
            }

            mediaPlayer.Control.Pause();            
            // Stores the last sampled position in seconds. Only this queued path notifies
            // movieTexture of the pause; delayPause does not.
            pauseFrameTime = frameTime;
            Debug.Log($"{TAG} delayQueuePause PauseFrameTime {pauseFrameTime}");            
            movieTexture.onStateChange(MovieTexture.State.Pause);
        }

        /// <summary>
        /// Cancels pending play, pause, queued-pause and resume coroutines. A pending seek is kept.
        /// </summary>
        public override void Resume()
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            Debug.Log($"AVProMediaPlayer Resume");
            Debug.Log($"AVProMediaPlayer OpenMedia Resume");                      
            StopRelateCoroutine(PlayerAction.Resume);
            delayResumeCoroutine = StartCoroutine(delayResume());
        }
        
        /// <summary>
        /// After the ready wait, it starts playback if needed, then seeks to pauseFrameTime. For
        /// example, after a pause at 12.4 s, it seeks to 12.4. The reset to 0 means a second Resume
        /// with no pause or seek in between seeks to the start.
        /// </summary>
        IEnumerator delayResume()
        {
            Debug.Log($"{TAG} delay Resume {pauseFrameTime}");
            while (!isFrameAvailable || mediaPlayer.Control.IsSeeking())
            {
                yield return null;
            }

            Debug.Log($"{TAG} do delay Resume {pauseFrameTime}");
            if (false == mediaPlayer.Control.IsPlaying())
            {
                mediaPlayer.Control.Play();
            }
            mediaPlayer.Control.Seek(pauseFrameTime);
            pauseFrameTime = 0;
        }

        public override void SetLooping(bool bLoop)
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            Debug.Log($"{TAG} SetLooping:{bLoop}");
            mediaPlayer.Control.SetLooping(bLoop);
        }

        public override bool IsLooping()
        {
            if (mediaPlayer.Control == null)
            {
                return false;
            }
            return mediaPlayer.Control.IsLooping();
        }
        /// <summary>
        /// Converts the library's seconds to milliseconds; 90.5 s becomes 90500.
        /// </summary>
        public override float GetDuration()
        {
            if (mediaPlayer.Control == null)
            {
                return 0;
            }
            return (float)mediaPlayer.Info.GetDuration() * 1000f;
        }

        /// <summary>
        /// Current time in milliseconds, on the same scale as Seek and GetDuration.
        /// </summary>
        public override float GetCurrentPosition()
        {
            if (mediaPlayer.Control == null)
            {
                return 0;
            }
            return (float)mediaPlayer.Control.GetCurrentTime() * 1000f;
        }

        /// <summary>
        /// Volume arrives on a 0–100 scale and is divided by 100; 50 becomes 0.5.
        /// </summary>
        public override void SetVolume(float volume)
        {
            if (mediaPlayer.Control == null)
            {
                return;
            }
            Debug.Log($"{TAG} SetVolume:{volume}");
            mediaPlayer.Control.SetVolume(volume / 100f);
        }

        /// <summary>
        /// Scales the control's 0–1 volume back to 0–100.
        /// </summary>
        public override float GetVolume()
        {
            if (mediaPlayer.Control == null)
            {
                return 0;
            }
            return mediaPlayer.Control.GetVolume()* 100f;
        }

        /// <summary>
        /// Returns 0 before Init, or while no media is open, instead of querying Info.
        /// </summary>
        public override int GetWidth()
        {
            if (mediaPlayer == null) return 0;
            if(mediaPlayer.MediaOpened == false) return 0;
            return mediaPlayer.Info.GetVideoWidth();
        }
        public override int GetHeight()
        {
            if (mediaPlayer == null) return 0;
            if (mediaPlayer.MediaOpened == false) return 0;
            return mediaPlayer.Info.GetVideoHeight();
        }

        /// <summary>
        /// Buffered seconds times 1000, divided by the duration in milliseconds, times 100. For
        /// example, 30 s buffered of 120000 ms gives 25.
        /// </summary>
        public override int GetBufferedPercentage()
        {
            if (mediaPlayer.Control == null)
            {
                return 0;
            }
            return (int) (mediaPlayer.Control.GetBufferedTimes().Duration * 1000d / GetDuration() * 100d);
        }
        /// <summary>
        /// The end of the furthest buffered range, in milliseconds.
        /// </summary>
        public override long GetBufferedPos()
        {
            if (mediaPlayer.Control == null)
            {
                return 0;
            }
            return (long) (mediaPlayer.Control.GetBufferedTimes().MaxTime * 1000d);
        }

        /// <summary>
        /// Builds a one-line status from the getters above; times are in milliseconds and volume is
        /// on the 0–100 scale.
        /// </summary>
        public override string DebugString()
        {
            string buf = string.Format("Size:({0}, {1}), Time:{2}, Duration:{3}, Volume:{4}",
                   GetWidth(),
                   GetHeight(),
                   GetCurrentPosition(),
                   GetDuration(),
                   GetVolume());
            return buf;
        }

        /// <summary>
        /// True while seeking, or when the player is neither paused, playing nor finished. Media
        /// that is open but not yet played therefore also reads as buffering.
        /// </summary>
        public override bool IsBuffering()
        {
            if (mediaPlayer.Control == null)
            {
                return false;
            }
            bool ret1 = !mediaPlayer.Control.IsPaused() && !mediaPlayer.Control.IsPlaying() && !IsEOF();
            return mediaPlayer.Control.IsSeeking() || ret1;
        }

        public override bool IsEOF()
        {
            if (mediaPlayer.Control == null)
            {
                return false;
            }
            return mediaPlayer.Control.IsFinished();
        }

        /// <summary>
        /// Raises the base onRenderFirstFrame event if anyone is subscribed.
        /// </summary>
        public void onRenderedFirstFrameCallback()
        {
            if (null != onRenderFirstFrame)
            {
                onRenderFirstFrame.Invoke();
            }
        }

        /// <summary>
        /// True from the first frame, or ready-to-play for audio-only media, until the next
        /// CloseMedia.
        /// </summary>
        public override bool IsGetFirstFrame()
        {
            return this.isFrameAvailable;
        }

        /// <summary>
        /// Maps each command to the pending coroutines it replaces. Play cancels all five. Resume
        /// cancels all but seek. Stop cancels all but play. Pause cancels pause, resume and queued
        /// pause. Seek cancels seek and queued pause. QueuePause cancels only queued pause. Each
        /// stopped handle is set back to null.
        /// </summary>
        private void StopRelateCoroutine(PlayerAction playerAction)
        {
            bool shouldStopPlay = false;
            bool shouldStopSeek = false;
            bool shouldStopResume = false;
            bool shouldStopPause = false;
            bool shouldStopQueuePause = false;

            switch (playerAction)
            {
                case PlayerAction.Play:
                    shouldStopQueuePause = shouldStopPause = shouldStopResume = shouldStopSeek = shouldStopPlay = true;
                    break;
                case PlayerAction.Seek:
                    shouldStopSeek = shouldStopQueuePause = true;                    
                    break;
                case PlayerAction.Resume:
                    shouldStopQueuePause = shouldStopPause = shouldStopResume = shouldStopPlay = true;
                    break;
                case PlayerAction.Pause:
                    shouldStopQueuePause = shouldStopPause = shouldStopResume = true;
                    break;
                case PlayerAction.QueuePause:
                    shouldStopQueuePause = true;
                    break;
                case PlayerAction.Stop:
                    shouldStopQueuePause = shouldStopPause = shouldStopResume = shouldStopSeek = true;
                    break;
            }
            
            if (shouldStopPlay && delayPlayCoroutine != null)
            {
                StopCoroutine(delayPlayCoroutine);
                delayPlayCoroutine = null;
            }
            
            if (shouldStopSeek && delaySeekCoroutine != null)
            {
                StopCoroutine(delaySeekCoroutine);
                delaySeekCoroutine = null;
            }

            if (shouldStopResume && delayResumeCoroutine != null)
            {
                StopCoroutine(delayResumeCoroutine);
                delayResumeCoroutine = null;
            }

            if (shouldStopPause && delayPauseCoroutine != null)
            {
                StopCoroutine(delayPauseCoroutine);
                delayPauseCoroutine = null;
            }

            if (shouldStopQueuePause && delayQueuePauseCoroutine != null)
            {
                StopCoroutine(delayQueuePauseCoroutine);
                delayQueuePauseCoroutine = null;
            }
        }
    }
}
