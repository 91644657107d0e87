using JalveVik;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Plays a shared movie on the big screen of the hotspot, by RTSP or HLS, on the big screen movie texture.
    /// </summary>
    public class HotspotMovieMenuController : DisplayScreenMenuController
    {
        private MovieMenuModel movieMenuModel;
        private MovieMenuView movieMenuView;

        protected override void CreateMenuModel()
        {
            movieMenuModel = new MovieMenuModel();
        }

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            movieMenuView = view as MovieMenuView;
        }

        public override Texture GetTexture()
        {
            MovieTexture movieTexture = GetBigScreenMovieTexture(false, IMediaPlayer.StreamProtocol.RTSP);
            return null != movieTexture ? movieTexture.GetTexture() : null;
        }

        public override bool GetRTSPMode()
        {
            return true;
        }

        /// <summary> Plays the movie by RTSP: from the given url, or from the one the server gives when it is empty. </summary>
        public void ShowMovieRtsp(string filename, string underFolder, string rtspUrl)
        {
            // Clearing the HLS data first makes StopMovieTexture stop RTSP rather than HLS while
            // this movie plays.
            movieMenuModel.CurrentMovieHlsData = null;
            // A given url plays at once; when empty, the model finds one and calls PlayRtsp back.
            if (!string.IsNullOrEmpty(rtspUrl))
            {
                movieMenuModel.Filename = filename;
                movieMenuModel.UnderFolder = underFolder;
                PlayRtsp(rtspUrl);
            }
            else
            {
                movieMenuModel.ShowMovieRtsp(filename, underFolder, rtspUrl, PlayRtsp);
            }
        }

        /// <summary> Plays the movie by HLS; stays paused when it is paused for the monitor. </summary>
        public void ShowMovieHls(string filename, string underFolder, string hlsFilePath, string hlsUrl, bool pauseForMonitor)
        {
            movieMenuModel.ShowMovieHls(filename, underFolder, hlsUrl, pauseForMonitor, OnOpenMovieHlsComplete);
            // Relies on the model's ShowMovieHls having set CurrentMovieHlsData.
            movieMenuModel.CurrentMovieHlsData.hlsFilePath = hlsFilePath;
        }

        public void ReplayMovieHls()
        {
            if (null != movieMenuView)
            {
                movieMenuView.ReplayMovieHls();
            }
        }

        public void StopMovieTexture()
        {
            if (null == movieMenuView)
            {
                return;
            }
            // HLS data is only left set by the HLS path, so its presence picks the HLS stop.
            if (null != movieMenuModel.CurrentMovieHlsData)
            {
                movieMenuView.StopMovieHls();
            }
            else
            {
                movieMenuView.StopMovieRtsp();
            }
        }

        private void PlayRtsp(string rtspUrl)
        {
            // This runs as a callback from the model and may come after the controller or its view
            // is gone, so it stops quietly then.
            if (this == null || null == movieMenuView)
            {
                return;
            }
            movieMenuModel.CurrentRtspUrl = rtspUrl;
            // Without a big screen texture the view is never told to play.
            if (null == GetBigScreenMovieTexture(true, IMediaPlayer.StreamProtocol.RTSP))
            {
                Debug.LogError("[HotspotMovieMenuController][PlayRtsp] no movie texture for the big screen");
                return;
            }
            movieMenuView.OnMonitorReady();
            movieMenuView.ShowMovieRtsp(rtspUrl);
        }

        private void OnOpenMovieHlsComplete(string result)
        {
            if (this == null || null == movieMenuView || null == movieMenuModel.CurrentMovieHlsData)
            {
                return;
            }
            movieMenuView.ShowMovieHls(movieMenuModel.CurrentMovieHlsData);
            // The pause comes after the view starts HLS, so the movie opens but stays paused for
            // the monitor.
            if (movieMenuModel.PauseForMonitor)
            {
                MovieTexture movieTexture = GetBigScreenMovieTexture(false, IMediaPlayer.StreamProtocol.LocalAndHLS);
                if (null != movieTexture)
                {
                    movieTexture.Pause();
                }
            }
        }
    }
}
