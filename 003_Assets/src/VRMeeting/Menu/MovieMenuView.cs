/*
 * Drives the shared big-screen movie player, which MovieTextureManager keys as
 * MovieTextureDefRestricted.BigScreen, and shows a buffering indicator while it loads. The RTSP
 * and replay handlers only look up an existing player and do nothing when none exists. The HLS
 * handlers own the player's lifetime: ShowMovieHls creates it on demand, binds it to the display
 * screen, plays it and seeks to catch up with a session already in progress. StopMovieHls stops
 * it, detaches it and destroys it, so the next ShowMovieHls starts from a fresh player. The
 * monitor ready and not-ready handlers toggle the display screen component and rebind the video
 * texture when the screen comes back.
 */
using CommonComponent;
using JalveVik;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    /// <summary>
    ///     電影播放選單介面用view.
    /// </summary>
    public class MovieMenuView : DisplayScreenMenuView
    {
        [SerializeField]
        private GameObject bufferingCircle = null;
        [SerializeField]
        private TMPro.TextMeshPro bufferingTextMsg = null;

        #region 電影播放事件
        /// <summary>    
        /// 事件通知播放狀態
        /// 如果值 = true, 表示開始緩衝中
        /// </summary>
        public void OnIsBuffering(bool isBuffering)
        {
            // The circle and the label are updated only when the circle is assigned. The label
            // text is fetched from the localization manager on every call, so it follows the
            // current language even if the language changed since the last buffering event.
            if(bufferingCircle != null)
            {
                bufferingCircle.SetActive(isBuffering);
                this.bufferingTextMsg.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MediaPlayer_Buffering");
                this.bufferingTextMsg.fontSize = 0.3f;
            }
        }
        
        /// <summary>
        ///  Rtsp播放電影串流事件
        /// </summary>
        /// <param name="inUrl">Rtsp url</param>
        public void ShowMovieRtsp(string inUrl)
        {
            Debug.Log("[Enter][ShowMovieRtsp] RTSP URL : " + inUrl);            
            // The RTSP path never creates a player, so if no BigScreen entry exists yet, this call
            // only logs.
            var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);            
            if (_movieTexture != null)
            {
                _movieTexture.SetVideoUrl(inUrl , true , "" , false);
                _movieTexture.Play();
            }            
            Debug.Log("[Leave][ShowMovieRtsp]");                        
        }

        /// <summary>
        /// RTSP停止電影串流事件
        /// </summary>
        public void StopMovieRtsp()
        {
            var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            if (_movieTexture != null)
            {
                _movieTexture.Stop();
            }
        }

        /// <summary>
        ///  Hls播放電影串流事件
        /// </summary>
        /// <param name="inData">Hls播放資訊</param>
        public void ShowMovieHls(MovieHlsData inData)
        {
            Debug.Log("[Enter][ShowMovieHls] HLS URL : " + inData.GetHlsFullUrl() + ", duration : " + inData.totalVideoDuration);
            var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            if (_movieTexture == null)
            {
                // The player is created here with the combined local and HLS protocol. If creation
                // also returns null, every later step that needs the player is skipped, and the
                // seek is skipped too.
                var _movieTemp = ManagerComponent<MovieTextureManager>.Instance.Create(MovieTextureDefRestricted.BigScreen, 
                    IMediaPlayer.StreamProtocol.LocalAndHLS, true);
                if(_movieTemp != null)
                {
                    _movieTexture = _movieTemp;
                }                
            }
            if (null != displayScreen && _movieTexture != null)
            {
                // The video output is bound to the display screen before the URL is set and
                // playback starts.
                _movieTexture.SetTextureToVideoTexture(displayScreen.gameObject);
            }
            if (_movieTexture != null)
            {
                _movieTexture.SetVideoUrl(inData.GetHlsFullUrl(), true, inData.assetInfoId, false);
            }
            setMovieTextureDebugText();
            if (_movieTexture != null)
            {
                _movieTexture.Play();
            }

            // The offset into the video is the time elapsed since the movie started, plus one
            // second. For example, currentTime 100 and movieStartTime 40 give 61. Results of total
            // duration or more are clamped to the end. Results under 3 seconds become 0, so no
            // seek is made and playback starts from the beginning.
            float _seekTime = (inData.currentTime - inData.movieStartTime) + 1;
            if (_seekTime >= inData.totalVideoDuration)
            {
                _seekTime = inData.totalVideoDuration;
            }
            else if (_seekTime < 3.0f)
            {
                _seekTime = 0;
            }
            Debug.Log("[Enter][ShowMovieHls] Seek to : " + _seekTime + " secs");
            if (_seekTime > 0 && _movieTexture != null)
            {                
                // The offset is multiplied by 1000, so 61 seconds is passed to Seek as 61000.
                _movieTexture.Seek(_seekTime * 1000, false);
            }
            
            Debug.Log("[Leave][ShowMovieHls]");            
        }

        /// <summary>
        /// HLS停止電影串流事件
        /// </summary>
        public void StopMovieHls()
        {
            // Destory runs even when Get finds nothing. That way the BigScreen entry is always
            // removed, and the next ShowMovieHls goes through the create branch.
            var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            if(_movieTexture != null)
            {
                _movieTexture.Stop();
                if(displayScreen.gameObject != null)
                {
                    // The texture is detached from the screen only after playback has stopped.
                    _movieTexture.RemoveVideoTexture(displayScreen.gameObject);
                }                
            }
            ManagerComponent<MovieTextureManager>.Instance.Destory(MovieTextureDefRestricted.BigScreen);
        }

        /// <summary>
        ///  HLS重新播放
        /// </summary>
        public void ReplayMovieHls()
        {
            Debug.Log("[Enter][ReplayMovieHls] HLS Replay");
            var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            if (_movieTexture != null)
            {
                // This seeks back to the start without calling Play.
                _movieTexture.Seek(0, false);
            }          
            Debug.Log("[Leave][ReplayMovieHls]");
        }
        #endregion

        #region screen no ready 事件
        /// <summary>
        /// 當螢幕不顯示事件通知
        /// </summary>
        public void OnMonitorNotReady()
        {
            Debug.Log("[MovieMenuView][OnMonitorNotReady]");
            if (null != this.displayScreen)
            {
                // Only the screen component is disabled; the movie player is neither stopped nor
                // destroyed.
                this.displayScreen.enabled = false;                
            }
        }

        /// <summary>
        /// 當螢幕顯示事件通知
        /// </summary>
        public void OnMonitorReady()
        {            
            if (null != this.displayScreen)
            {
                Debug.Log("[MovieMenuView][OnMonitorReady]");
                this.displayScreen.enabled = true;
                var _movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                if (_movieTexture != null)
                {
                    // When the screen comes back, the existing player is bound to it again so the
                    // video shows on it.
                    _movieTexture.SetTextureToVideoTexture(displayScreen.gameObject);
                }
            }
        }
        #endregion
    }
}
