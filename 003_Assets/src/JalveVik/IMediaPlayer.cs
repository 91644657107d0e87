/*
 * Base media player component: a MonoBehaviour whose virtual methods default to no-ops or fixed
 * values, plus state shared with subclasses such as the current video path, stream protocol,
 * object name and owning MovieTexture. CreateInstance always adds the macOS AVPro implementation
 * and passes in protocol, name and MovieTexture. Init creates the first-frame event, so it must
 * run before a subclass raises it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalveVik
{
    public class IMediaPlayer : MonoBehaviour
    {
        public enum StreamProtocol
        {
            LocalAndHLS = 0,
            RTSP = 1,
        }

        public enum ErrorCode
        {
            None = 0,
            LoadFailed = 100,
            DecodeFailed = 200,
        }

        public class RenderFirstFrameEvent : UnityEvent { }

        public static string VideoPathFolder = "/storage/emulated/0/Playlist/";

        /// <summary>
        /// Always returns an AVProMediaPlayerMacOS whatever the protocol; the protocol is only
        /// stored, and Init is not called here.
        /// </summary>
        public static IMediaPlayer CreateInstance(GameObject nowObj, string objName, MovieTexture movieTexture, StreamProtocol protocol)
        {
            AVProMediaPlayerMacOS instance = nowObj.AddComponent<AVProMediaPlayerMacOS>();
            instance.SetStreamProtocol(protocol);
            instance.SetOjbectName(objName);
            instance.SetMovieTexture(movieTexture);

            return instance;
        }


        public void SetStreamProtocol(StreamProtocol protocol)
        {
            streamProtocol = protocol;
        }

        public StreamProtocol GetStreamProtocol()
        {
            return streamProtocol;
        }

        public void SetOjbectName(string objname)
        {
            objName = objname;
        }

        public void SetMovieTexture(MovieTexture movieTexture)
        {
            this.movieTexture = movieTexture;
        }

        public string GetVideoUrl()
        {
            return nowVideoPath;
        }

        public virtual void IssuePluginEvent()
        { }

        /// <summary>
        /// Overrides call this first so onRenderFirstFrame exists; calling Init again replaces the
        /// event and drops listeners added to the earlier one.
        /// </summary>
        public virtual void Init() {
            Debug.Log("IMediaPlayer Init");
            onRenderFirstFrame = new RenderFirstFrameEvent();
        }

        public virtual void UnInit() {}

        public virtual void SetTextureToVideoTexture(GameObject obj, int idx = 0) { }

        public virtual void SetVideoMaterial() { }

        public virtual void RevertVideoMaterial() { }

        public virtual void SetTextureFromUnity(Texture2D videoTexture) { }

        public virtual void RemoveDisplayObj(GameObject obj) { }

        public virtual void RemoveAllDisplayObj() { }

        /// <summary>
        /// A null path leaves the previous path in place.
        /// </summary>
        public virtual void SetVideoSource(string videoPath) {
            if(videoPath != null)
            {
                nowVideoPath = videoPath;
            }
        }

        /// <summary>
        /// A null path keeps the previous path, but the stream and audio-only flags are always
        /// updated.
        /// </summary>
        public virtual void SetVideoUrl(string videoPath, bool bFileStream, bool onlyAudio = false) {
            if (videoPath != null)
            {
                nowVideoPath = videoPath;
            }
            this.bFileStream = bFileStream;
            this.onlyAudio = onlyAudio;
        }

        public virtual void Play() { }

        public virtual void Seek(float msec, bool isFast = false) { }

        public virtual void SetSpeed(float fSpeed) { }

        public virtual void SetMute(bool bMute) { }

        public virtual bool GetMute() { return false; }

        public virtual float GetSpeed() { return 0; }

        public virtual void Pause(float msec = -1) { }

        public virtual void Resume() { }

        public virtual void Stop() { }

        public virtual void SetLooping(bool bLoop) { }

        public virtual bool IsLooping() { return false; }

        public virtual float GetDuration() { return 0; }

        public virtual float GetCurrentPosition() { return 0; }

        public virtual void SetVolume(float volume) { }

        public virtual float GetVolume() { return 0; }

        public virtual int GetWidth() { return 0; }

        public virtual int GetHeight() { return 0; }

        public virtual bool IsBuffering() { return false; }

        public virtual bool IsEOF() { return false; }

        public virtual string DebugString() { return string.Empty; }

        public virtual bool HasMediaDecoderDisplayObj() { return true; }

        public virtual Color GetVideoTexturePixel(int x, int y) { return Color.black; }

        public virtual Texture2D GetTexture() { return null; }

        public virtual bool IsUrlSetSuccess() { return true; }

        public virtual bool IsInSetUrlStatus() { return true; }

        public virtual int GetBufferedPercentage() { return 0; }

        public virtual long GetBufferedPos() { return 0; }

        /// <summary>
        /// The base reports a first frame as always available; the macOS player overrides this with
        /// its real flag.
        /// </summary>
        public virtual bool IsGetFirstFrame() { return true; }

        protected string objName;
        /// <summary>
        /// Default path until a source is set, built from VideoPathFolder when the instance is
        /// constructed.
        /// </summary>
        protected string nowVideoPath = VideoPathFolder + "none360.mp4";
        /// <summary>
        /// RTSP until SetStreamProtocol stores another value.
        /// </summary>
        protected StreamProtocol streamProtocol = StreamProtocol.RTSP;

        public GameObject movieTextureObj;
        public RenderFirstFrameEvent onRenderFirstFrame;
        public System.EventHandler<ErrorCode> onError;

        /// <summary>
        /// Set through SetMovieTexture; the macOS player reads its state for headset handling and
        /// reports queued pauses to it.
        /// </summary>
        protected MovieTexture movieTexture = null;
        protected bool bFileStream = false;
        protected bool onlyAudio = false;
    }
}
