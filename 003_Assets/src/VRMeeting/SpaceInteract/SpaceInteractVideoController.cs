/*
 * Plays a copy of a scene video inside the space when its button is pressed. It stops and hides
 * the copy on a stop request or on a broadcast CloseVideoEvent. SetSource registers OnPlayVideo as
 * the time-taking action, so local presses (time 0) and late-join sync (the master's playing time)
 * both go through it. The first play instantiates the SpaceInteractVideo prefab and copies the
 * clip from a VideoPlayer on the scene object found by name. It routes output into a RenderTexture
 * sized to the clip, which the prefab's RawImage displays; later plays reuse that copy. The base
 * class sends isExecuting and the player's time to players who join.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using CommonComponent;
using UnityEngine.UI;
using UnityEngine.Video;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Empty marker event; each enabled video controller stops and hides its copy when this event
    /// arrives on the bus.
    /// </summary>
    [System.Serializable]
    public class CloseVideoEvent { }

    public class SpaceInteractVideoController : SpaceInteractObjectBase
    {
        private GameObject interactObj;
        private string videoName = "";
        /// <summary>
        /// Player on the copy's Canvas/VideoPlayer child. SetVideoClip assigns it even when later
        /// steps fail, and PlayVideo's clip check then prevents playback.
        /// </summary>
        private VideoPlayer videoPlayer;
        /// <summary>
        /// Released and replaced each time a new texture is created.
        /// </summary>
        private RenderTexture renderTexture;
        private bool isExecuting = false;
        private Vector3 sourcePos = Vector3.zero;
        private Vector3 sourceRot = Vector3.zero;
        private Vector3 sourceSca = Vector3.zero;

        /// <summary>
        /// The subscription follows the enabled state, so a disabled controller ignores
        /// CloseVideoEvent.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CloseVideoEvent>(OnCloseVideoEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CloseVideoEvent>(OnCloseVideoEvent);
        }

        protected override bool IsExecuting()
        {
            return isExecuting;
        }

        /// <summary>
        /// Example: while playing 42.0 seconds in, this returns 42.0; when stopped or never played,
        /// it returns 0.
        /// </summary>
        protected override double GetPlayingTime()
        {
            if (videoPlayer != null)
            {
                if (isExecuting)
                {
                    return videoPlayer.time;
                }
            }

            return 0;
        }

        private void OnCloseVideoEvent(CloseVideoEvent evt)
        {
            Debug.Log("[SpaceInteractVideoController]:[OnCloseVideoEvent]");
            StopVideo();
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string sourceName, Vector3 pos, Vector3 ro, Vector3 sca)
        {
            Debug.Log("[SpaceInteractVideoController]:[SetSource]: " + sourceName);

            // There is no plain execute action, so OnExecute falls back to OnPlayVideo(0), while
            // remote sync passes the master's time.
            SetControllerActions(nId.ToString(), null, OnPlayVideo, StopVideo);

            SetBtnClickListener(goBtn);

            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);

            videoName = sourceName;
            sourcePos = pos;
            sourceRot = ro;
            sourceSca = sca;
        }

        public void OnPlayVideo(double time = 0)
        {
            Debug.Log("[SpaceInteractVideoController]:[OnPlayVideo]: " + videoName);

            // The replay path restarts from the given time without reading the source clip again.
            if (interactObj != null)
            {
                Debug.Log("[SpaceInteractVideoController]:[OnPlayVideo] Play video again");
                interactObj.SetActive(true);
                PlayVideo(time);
                return;
            }

            if (CloneObject())
            {
                SetVideoClip();

                Debug.Log("[SpaceInteractVideoController]:[OnPlayVideo]: Play Video");
                PlayVideo(time);
            }
        }

        /// <summary>
        /// Loads the prefab from Resources and creates the copy as a child of this controller,
        /// using the stored local placement. It returns false only when the prefab is missing.
        /// </summary>
        private bool CloneObject()
        {
            Debug.Log("[SpaceInteractVideoController]:[CloneObject]");

            Object templateObj = Resources.Load("SpaceInteractPrefabs/SpaceInteractVideo");

            if (templateObj == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[CloneObject]: Can't find prefab template");
                return false;
            }

            if (interactObj != null)
            {
                Destroy(interactObj);
                interactObj = null;
            }

            interactObj = Instantiate(templateObj) as GameObject;
            interactObj.transform.SetParent(this.transform);
            interactObj.transform.localPosition = this.sourcePos;
            interactObj.transform.localEulerAngles = this.sourceRot;
            interactObj.transform.localScale = this.sourceSca;

            return true;
        }

        private void SetVideoClip()
        {
            Debug.Log("[SpaceInteractVideoController]:[SetVideoClip]");

            if (interactObj == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[SetVideoClip]: Can't find video object");
                return;
            }

            Transform childTrans = interactObj.transform.Find("Canvas/VideoPlayer");
            videoPlayer = childTrans.GetComponent<VideoPlayer>();

            if (videoPlayer == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[SetVideoClip]: Can't find video player");
                return;
            }

            // GameObject.Find matches only active objects. Each failed step below logs an error
            // and returns before any texture is created.
            GameObject goSource = GameObject.Find(videoName);

            if (goSource == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[SetVideoClip]: Can't find source object");
                return;
            }

            VideoPlayer sourceVideoPlayer = goSource.GetComponent<VideoPlayer>();
            if (sourceVideoPlayer == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[SetVideoClip]: Can't find source video player");
                return;
            }

            if (sourceVideoPlayer.clip == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[SetVideoClip]: Can't find source video clip");
                return;
            }

            // The clip reference is shared with the source player.
            videoPlayer.clip = sourceVideoPlayer.clip;

            // The RawImage on the same child displays the texture that the player renders into.
            RawImage image = childTrans.GetComponent<RawImage>();
            image.texture = CreateVideoRenderTexture();
        }

        /// <summary>
        /// The texture size follows the clip. For example, a 1920x1080 clip gives a 1920x1080
        /// ARGB32 texture with a 16-bit depth buffer. Release frees the previous texture's
        /// resources before the field is replaced.
        /// </summary>
        private RenderTexture CreateVideoRenderTexture()
        {
            Debug.Log("[SpaceInteractVideoController]:[CreateVideoRenderTexture]");

            if (renderTexture != null)
            {
                renderTexture.Release();
            }

            renderTexture = new RenderTexture((int)videoPlayer.clip.width, (int)videoPlayer.clip.height, 16, RenderTextureFormat.ARGB32);

            renderTexture.Create();

            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            videoPlayer.targetTexture = renderTexture;

            return renderTexture;
        }

        /// <summary>
        /// Stops a running clip, seeks to the given time and plays, so each call restarts at the
        /// requested position. isExecuting is set only after playback is started.
        /// </summary>
        private void PlayVideo(double time)
        {
            Debug.Log("[SpaceInteractVideoController]:[PlayVideo]: " + videoName + " : time : " + time);

            if (videoPlayer == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[PlayVideo]: Video player is null");
                return;
            }

            if (videoPlayer.clip == null)
            {
                Debug.LogError("[SpaceInteractVideoController]:[PlayVideo]: Can't find video clip");
                return;
            }

            if (videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }

            // A local press passes 0; join sync passes the master's position, for example 42.0, so
            // the joiner starts 42 seconds in.
            videoPlayer.time = time;

            videoPlayer.Play();

            isExecuting = true;
        }

        /// <summary>
        /// Clears the flag first, so players who join afterwards are not synced. The copy and the
        /// render texture are kept for the next play.
        /// </summary>
        private void StopVideo()
        {
            Debug.Log("[SpaceInteractVideoController]:[StopVideo]");
            isExecuting = false;

            if (videoPlayer != null)
            {
                videoPlayer.Stop();
            }

            if (interactObj != null)
            {
                interactObj.SetActive(false);
            }
        }
    }
}
