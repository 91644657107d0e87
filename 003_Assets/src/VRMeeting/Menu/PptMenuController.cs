using CommonComponent;
using JalveVik;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Shows a shared PPT on the big screen: a slide image, or the slides video played by RTSP or HLS
    /// on the big screen movie texture.
    /// </summary>
    public class PptMenuController : DisplayScreenMenuController
    {
        private PptMenuModel pptMenuModel;
        private MovieMenuView movieMenuView;
        private VRMeetingPptHlsPlayer pptHlsPlayer;
        /// <summary>
        /// True while an RTSP or HLS stream drives the big screen. GetTexture then returns the
        /// movie texture instead of the slide image.
        /// </summary>
        private bool isStreamMode = false;

        protected override void CreateMenuModel()
        {
            pptMenuModel = new PptMenuModel();
        }

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            movieMenuView = view as MovieMenuView;
        }

        public override Texture GetTexture()
        {
            if (isStreamMode)
            {
                MovieTexture movieTexture = GetBigScreenMovieTexture(false, IMediaPlayer.StreamProtocol.RTSP);
                // Returns null when the big screen has no movie texture.
                return null != movieTexture ? movieTexture.GetTexture() : null;
            }
            return base.GetTexture();
        }

        public override bool GetRTSPMode()
        {
            return isStreamMode;
        }

        /// <summary> Shows one slide of the PPT as an image. </summary>
        public void ShowPpt(string filename, int pageIndex)
        {
            // Any running stream is stopped first so the downloaded slide, not the stream, is
            // shown.
            StopStream();
            pptMenuModel.ShowPpt(filename, pageIndex, OnPptPageDownloaded);
        }

        /// <summary> Plays the PPT stream from the given RTSP url. </summary>
        public void ShowPptRtspUrlDirect(string rtspUrl)
        {
            // Only HLS is stopped here. The RTSP url is stored even when playback cannot start for
            // lack of a movie texture or view, and isStreamMode then stays as it was.
            StopPptHls();
            pptMenuModel.CurrentRtspUrl = rtspUrl;
            if (null == GetBigScreenMovieTexture(true, IMediaPlayer.StreamProtocol.RTSP) || null == movieMenuView)
            {
                return;
            }
            isStreamMode = true;
            movieMenuView.OnMonitorReady();
            movieMenuView.ShowMovieRtsp(rtspUrl);
        }

        /// <summary> Plays the PPT slides video by HLS from its current page. </summary>
        public void ShowPptHlsUrlDirect(SharePptHlsEvent inEvent)
        {
            PptHlsData hlsData = inEvent.PptHlsDetailData;
            if (null == hlsData)
            {
                Debug.LogError("[PptMenuController][ShowPptHlsUrlDirect] no hls data");
                return;
            }
            pptMenuModel.PptHlsDetailData = hlsData;
            // The page count comes from the HLS data of the share event.
            pptMenuModel.TotalPageNum = hlsData.totalPage;
            PlayPptHls();
        }

        /// <summary> Moves the HLS slides video to the page that the presenter changed to. </summary>
        public void ShowPptHlsPage(ChangePagePptHlsEvent inEvent)
        {
            PptHlsData hlsData = pptMenuModel.PptHlsDetailData;
            if (null == hlsData)
            {
                Debug.LogError("[PptMenuController][ShowPptHlsPage] no hls data");
                return;
            }
            // The stored HLS data is changed in place, and both time stamps are reset to zero
            // before replaying.
            hlsData.pageIndex = inEvent.PageIndex;
            hlsData.playerSeekPosition = inEvent.PlayerSeekPosition;
            hlsData.currentAndChangePageDuration = inEvent.CurrentAndChangePageDuration;
            hlsData.changePageTimeStamp = 0d;
            hlsData.currentTimeStamp = 0d;
            // Every page change destroys the current HLS player component and adds a new one.
            PlayPptHls();
        }

        public void StopPptHls()
        {
            if (null != pptHlsPlayer)
            {
                // Unity's Destroy takes effect at the end of the frame. The field is cleared now
                // so the dying component is never reused.
                Destroy(pptHlsPlayer);
                pptHlsPlayer = null;
                pptMenuModel.CurrentHlsUrl = string.Empty;
                if (null != movieMenuView)
                {
                    movieMenuView.StopMovieHls();
                }
                isStreamMode = false;
            }
        }

        /// <summary>
        /// Precondition: PptHlsDetailData is set, which both callers check. The old stream stops
        /// before the texture is fetched, and the mode is set before the player is added.
        /// </summary>
        private void PlayPptHls()
        {
            StopStream();
            MovieTexture movieTexture = GetBigScreenMovieTexture(true, IMediaPlayer.StreamProtocol.LocalAndHLS);
            if (null == movieTexture)
            {
                Debug.LogError("[PptMenuController][PlayPptHls] no movie texture for the big screen");
                return;
            }
            isStreamMode = true;
            pptMenuModel.CurrentHlsUrl = pptMenuModel.PptHlsDetailData.GetHlsFullUrl();
            if (null != movieMenuView)
            {
                movieMenuView.OnMonitorReady();
            }
            pptHlsPlayer = gameObject.AddComponent<VRMeetingPptHlsPlayer>();
            pptHlsPlayer.SetData(movieTexture, pptMenuModel.PptHlsDetailData);
            pptHlsPlayer.ShowPptHls();
        }

        /// <summary>
        /// StopPptHls already resets isStreamMode when an HLS player existed. The RTSP branch
        /// therefore runs only for a stream without an HLS player.
        /// </summary>
        private void StopStream()
        {
            StopPptHls();
            if (isStreamMode)
            {
                pptMenuModel.CurrentRtspUrl = string.Empty;
                if (null != movieMenuView)
                {
                    movieMenuView.StopMovieRtsp();
                }
                isStreamMode = false;
            }
        }

        private void OnPptPageDownloaded(byte[] data, string landingPath)
        {
            // The page download may finish after this controller was destroyed. Unity's == then
            // reports it as null.
            if (this == null)
            {
                return;
            }
            ShowImageData(data);
        }

        protected override void OnDestroy()
        {
            // Streams are stopped before the base teardown so no player or stream outlives the
            // controller.
            StopStream();
            base.OnDestroy();
        }
    }
}
