/*
 * Plays a music track inside a WebView page whose player is driven through an action handler.
 * SetCore subscribes to the handler's status, player-ready and reload events, and SetWebView
 * supplies the view; both must be set before any playback call. InitMusicAndPlay stores the track,
 * initialises the view if needed and loads a streaming page for the track's YouTube or QQ id.
 * Player status strings become Loading, Play, Pause or ended events, and a first play can be muted
 * and seeked to a random point. Application pause, quit and destroy blank and uninitialise the
 * view, and Play rebuilds it from the stored track.
 */
namespace VRMeeting.Lofi
{
    using SelteRen;
    using UnityEngine;

    public class WebViewMusicHandler : IMusicHandler
    {
        private string nowTitle = string.Empty;
        /// <summary>
        /// A value of 0 means no length has been read since the last URL load; for QQ tracks this
        /// gates the one-time random seek.
        /// </summary>
        private float duration = 0f;
        private WebView webView;
        private Music nowMusic;
        private IVVideoWebViewActionHandler actionHandler;

        public override void SetCore(object obj)
        {
            if (obj is IVVideoWebViewActionHandler)
            {
                IVVideoWebViewActionHandler actionHandler = (IVVideoWebViewActionHandler)obj;
                this.actionHandler = actionHandler;
                actionHandler.OnVideoStatusChanged += OnVideoStatusChanged;
                actionHandler.OnAfterChangedToOwnHtmlPlayer += OnAfterChangedToOwnHtmlPlayer;
                actionHandler.OnVideoReload += OnVideoReload;
            }
            else
            {
                Debug.LogError("[WebViewMusicHandler][SetCore] core is not IVVideoWebViewActionHandler");
            }
        }

        public void SetWebView(WebView webView)
        {
            this.webView = webView;
            webView.SetUserAgent(true);
        }

        private void OnVideoStatusChanged(object sender, IVVideoWebViewActionHandler.VideoStatusChangedEventArgs nowArgs)
        {
            Debug.Log("[WebViewMusicHandler][OnVideoStatusChanged]" + nowArgs.status);
            // Status codes arrive as strings: -1 and 3 map to Loading, 1 to Play, 2 to Pause and 0
            // to ended. Any other value is ignored.
            if (nowArgs.status.Equals("-1"))
            {
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
            }
            else if (nowArgs.status.Equals("1"))
            {
                isPlay = true;
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Play);
                OnMusicVolumeChanged?.Invoke(this, volume);
                // nowMusic is read here, so status events must arrive only after InitMusicAndPlay
                // has stored a track.
                if (nowMusic.Type == Music.MusicType.YOUTUBE)
                {
                    WebViewActionsUtil.SetWebViewVideoVolume(webView, volume);
                }
                else if (nowMusic.Type == Music.MusicType.QQ)
                {
                    // For QQ, the random seek happens on the first play after a URL load. Duration
                    // is still 0 then, so GetDurationAndRandomSeek runs; once a length has been
                    // parsed, later plays only reapply the volume.
                    if (duration != 0)
                    {
                        WebViewActionsUtil.SetWebViewVideoVolume(webView, volume);
                    }
                    else
                    {
                        GetDurationAndRandomSeek();
                    }
                }
            }
            else if (nowArgs.status.Equals("2"))
            {
                isPlay = false;
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Pause);
            }
            else if (nowArgs.status.Equals("3"))
            {
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
            }
            else if (nowArgs.status.Equals("0"))
            {
                OnMusicEnded?.Invoke(this, System.EventArgs.Empty);
            }
        }


        private void GetDurationAndRandomSeek()
        {
            Debug.Log(string.Format("[WebViewMusicHandler][OnVideoStatusChanged][GetDurationAndRandomSeek] isRandomSeek {0}", isRandomSeek));
            // Without random seek, the player is only given the stored volume.
            if (!isRandomSeek)
            {
                WebViewActionsUtil.SetWebViewVideoVolume(webView, volume);
                return;
            }
            // Muting first keeps the jump inaudible; the duration reply arrives later through the
            // callback.
            WebViewActionsUtil.SetWebViewVideoVolume(webView, 0);
            Debug.Log("[WebViewMusicHandler][OnVideoStatusChanged][GetDurationAndRandomSeek] GetWebViewVideoDuration start");
            WebViewActionsUtil.GetWebViewVideoDuration(webView, strDuration =>
            {
                Debug.Log("[WebViewMusicHandler][OnVideoStatusChanged][GetWebViewVideoDuration] strDuration:" + strDuration);
                // An empty or unparsable reply abandons the seek and restores the volume. A failed
                // TryParse also leaves duration at 0, so a QQ track tries again on its next play
                // status.
                if (string.IsNullOrEmpty(strDuration))
                {
                    Debug.Log("[WebViewMusicHandler][OnVideoStatusChanged][GetWebViewVideoDuration] strDuration is null");
                    WebViewActionsUtil.SetWebViewVideoVolume(webView, volume);
                    return;
                }
                // The invariant culture lets a reply such as "180.5" parse the same under locales
                // that use a decimal comma.
                if (!float.TryParse(strDuration, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out duration))
                {
                    Debug.LogError("[WebViewMusicHandler][OnVideoStatusChanged][GetWebViewVideoDuration] TryParse faill strDuration:" + strDuration);
                    WebViewActionsUtil.SetWebViewVideoVolume(webView, volume);
                    return;
                }
                // With "180.5", the playback time is set to a random value between 0 and 180.5;
                // the volume stays muted until a later "1" status reapplies it.
                WebViewActionsUtil.SetWebViewVideoPlayTime(webView, Random.Range(0, duration));
            }, null);

        }

        private void OnAfterChangedToOwnHtmlPlayer(object sender, IVVideoWebViewActionHandler.AfterChangedToOwnHtmlPlayerEventArgs nowArg)
        {
            Debug.Log("[WebViewMusicHandler][OnAfterChangedToOwnHtmlPlayer]");
            // The page is muted before Play, so a YouTube track that is about to be randomly
            // seeked starts silent. For QQ, the seek waits for the first play status instead.
            WebViewActionsUtil.SetWebViewVideoVolume(webView, 0);
            Play();
            if (nowMusic.Type == Music.MusicType.YOUTUBE)
            {
                GetDurationAndRandomSeek();
            }
        }

        private void OnVideoReload(object sender, System.EventArgs nowArgs)
        {
            Debug.Log("[WebViewMusicHandler][OnVideoReload]");
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
        }

        public override void Pause()
        {
            Debug.Log("[WebViewMusicHandler][Pause]");
            base.Pause();
            WebViewActionsUtil.SetWebViewVideoPlayOrPause(webView, false, true);
        }

        public override void Play()
        {
            Debug.Log("[WebViewMusicHandler][Play]");
            base.Play();
            // Once OnApplicationPaused, OnApplicationQuit or OnDestroy has uninitialised the view,
            // Play reloads the stored track instead of resuming.
            if (webView.IsInitialized())
            {
                WebViewActionsUtil.SetWebViewVideoPlayOrPause(webView, true, true);
            }
            else
            {
                InitWebViewAndPlayOnNowMusic();
            }
        }

        public override void Stop()
        {
            Debug.Log("[WebViewMusicHandler][Stop]");
            base.Stop();
            // Loading the blank page ends playback. The reload flag is reset with this URL change,
            // as it is in GetVideoUrlByMusicAndSetUrl.
            webView.SetUrl(WebView.blankURL, true, null);
            actionHandler.ResetReloadFlag();
        }

        public override void SetVolume(int newVolume)
        {
            base.SetVolume(newVolume);
            Debug.Log(string.Format("[WebViewMusicHandler][SetVolume] newVolume:{0}", newVolume));
            WebViewActionsUtil.SetWebViewVideoVolume(webView, newVolume);
        }

        public override string GetTitle()
        {
            return nowTitle;
        }

        public override void InitMusicAndPlay(Music music)
        {
            Debug.Log("[WebViewMusicHandler][SetInitMusicAndPlayMusic]");
            nowMusic = music;
            InitWebViewAndPlayOnNowMusic();
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
        }

        public override void PlayToBeginning()
        {
            WebViewActionsUtil.SetWebViewVideoPlayTime(webView, 0);
        }

        private void InitWebViewAndPlayOnNowMusic()
        {
            // Freedom mode and autoplay are switched off before every load, whether or not the
            // view is already initialised.
            WebViewActionsUtil.SetWebViewToFreedomMode(webView, false);
            WebViewActionsUtil.SetWebViewVideoAutoPlay(webView, false);
            if (webView.IsInitialized())
            {
                Debug.Log("[WebViewMusicHandler][InitWebViewAndPlayOnNowMusic] already initialized");
                webView.Show(true);
                GetVideoUrlByMusicAndSetUrl(nowMusic);
            }
            else
            {
                Debug.Log("[WebViewMusicHandler][InitWebViewAndPlayOnNowMusic] call webivew init");
                // When the view is not ready, loading waits for its initialized event. nowMusic is
                // read when the event fires, so the track stored at that moment is the one loaded.
                webView.initialized += (object sender, System.EventArgs e) =>
                {
                    Debug.Log("[WebViewMusicHandler][InitWebViewAndPlayOnNowMusic] initialized");
                    webView.Show(true);
                    GetVideoUrlByMusicAndSetUrl(nowMusic);
                };
                webView.Init(null);
            }
        }

        private void GetVideoUrlByMusicAndSetUrl(Music music)
        {
            Debug.Log("[WebViewMusicHandler][GetVideoUrlByMusicAndSetUrl]");
            // Resetting duration marks the new URL as not yet seeked, which the QQ branch of the
            // status handling depends on.
            duration = 0;
            nowTitle = music.title;
            string nowUrl = GetOwnVideoUrlByMusic(music);
            Debug.Log("[WebViewMusicHandler][GetVideoUrlByMusicAndSetUrl] url:" + nowUrl);
            // An empty streaming path falls back to the blank page; the title and listeners are
            // still updated below.
            if (string.IsNullOrEmpty(nowUrl))
            {
                Debug.Log("[WebViewMusicHandler][GetVideoUrlByMusicAndSetUrl] SetUrl--blank");
                webView.SetUrl(WebView.blankURL, true, null);
            }
            else
            {
                webView.SetUrl(nowUrl, true, null);
            }
            actionHandler.ResetReloadFlag();
            OnMusicTitleChanged?.Invoke(this, nowTitle);
        }

        private string GetOwnVideoUrlByMusic(Music music)
        {
            // The YouTube id is the default, and only QQ tracks use QQVId.
            string nowUrl = music.YouTubeVId;
            if (music.Type == Music.MusicType.QQ)
            {
                nowUrl = music.QQVId;
            }
            Debug.Log(string.Format("[WebViewMusicHandler][GetOwnVideoUrlByMusic] type: {0}, url:{1}", music.Type, nowUrl));
            actionHandler.SetVideoidentify(nowUrl);
            // SetVideoidentify is called before GetStreamingHtmlPath, and the path returned here
            // is what the view loads.
            string iownStreamingUrl = actionHandler.GetStreamingHtmlPath(0);
            Debug.Log("[WebViewMusicHandler][GetOwnVideoUrlByMusic] iownStreamingUrl: " + iownStreamingUrl);
            return iownStreamingUrl;
        }

        private void SetUrlBlankAndUnInit()
        {
            // The call does nothing if the view is already uninitialised, for example when destroy
            // follows pause.
            if (!webView.IsInitialized())
            {
                Debug.Log("[WebViewMusicHandler][SetUrlBlankAndUnInit] webview IsInitialized is false return");
                return;
            }
            Debug.Log("[WebViewMusicHandler][SetUrlBlankAndUnInit] webview is IsInitialized");
            // Muting first silences the page before it is blanked and torn down.
            WebViewActionsUtil.SetWebViewVideoVolume(webView, 0);
            webView.SetUrl(WebView.blankURL, true, null);
            webView.UnInit();
        }

        public override void OnApplicationPaused()
        {
            Debug.Log("[WebViewMusicHandler][OnApplicationPaused]");
            SetUrlBlankAndUnInit();
        }

        public override void OnApplicationQuit()
        {
            Debug.Log("[WebViewMusicHandler][OnApplicationQuit]");
            SetUrlBlankAndUnInit();
        }

        public override void OnDestroy()
        {
            Debug.Log("[WebViewMusicHandler][OnDestroy]");
            SetUrlBlankAndUnInit();
        }
    }
}
