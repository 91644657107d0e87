/*
 * Drives a video page inside a web view through an injected HTML player, using JavaScript calls
 * one way and string messages the other. OnUrlChanged decides for each URL: in freedom mode it
 * only runs a subclass hook and stops the background coroutines, a provider URL is reopened as the
 * own player, and any other URL gets normal interaction back. The page reports back through
 * OnMessage: a ready keyword marks the player usable, and state messages update isPlaying and
 * isBuffering and restart a play-time poll that runs once a second. When playback is forced, a
 * watchdog coroutine compares the wanted state with the reported one, clicking and reloading the
 * page until they agree or it gives up. Subclasses supply the keywords, URL matching and player
 * paths, and events let other components follow each stage.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.WebView;

namespace SelteRen
{


    public class IVVideoWebViewActionHandler : IWebViewActionHandler
    {
        /// <summary>
        /// Raised before the web view navigates to the own player. It carries the provider URL data
        /// that is about to be reopened.
        /// </summary>
        public class ChangedToOwnHtmlPlayerEventArgs : System.EventArgs
        {
            public WebView webView;
            public WebViewContentHandler.WebViewData urlData;
        }
        /// <summary>
        /// Raised one frame after the player reports ready, once the wanted play or pause has been
        /// sent.
        /// </summary>
        public class AfterChangedToOwnHtmlPlayerEventArgs : System.EventArgs
        {
            public WebView webView;
        }

        /// <summary>
        /// Carries a page state message as it arrived, or a synthetic status "0" with an empty type
        /// when the watchdog gives up.
        /// </summary>
        public class VideoStatusChangedEventArgs : System.EventArgs
        {
            public WebView webView;
            public string type;
            public string status;
        }

        /// <summary>
        /// Seconds the watchdog waits before its first pass, so the freshly loaded player has time
        /// to report a state.
        /// </summary>
        private const float waitTimeForStart = 5f;
        /// <summary>
        /// The watchdog reloads on every sixth unfitted pass. timesNotFitted counts from 0, so
        /// passes 5, 11 and 17 reload.
        /// </summary>
        private const int times_to_relaod = 6;
        /// <summary>
        /// Seconds between watchdog passes after the first.
        /// </summary>
        private const float waitTimeForUnfittedRetry = 3f;

        /// <summary>
        /// Starts true, so until SetFreedomMode(false) is called, every URL change skips the
        /// own-player redirect and state messages are dropped.
        /// </summary>
        private bool isFreedomMode = true;
        private bool isPreviewMode = false;
        private Coroutine checkVideoStatusCoroutine = null;
        private bool isVideoStatusFitted = false;
        private Coroutine getVideoPlayTimeCoroutine = null;
        /// <summary>
        /// isForce means the watchdog should enforce a state. isForcePlayOrPause is that wanted
        /// state: true for playing, false for paused.
        /// </summary>
        private bool isForce = false;
        private bool isForcePlayOrPause = false;
        /// <summary>
        /// Set only by the ready message and cleared whenever a new URL is opened. SetAutoPlay
        /// starts the watchdog only while this is true.
        /// </summary>
        private bool isHtmlPlayerReady = false;
        private bool isPlaying = false;
        private bool isBuffering = false;
        private bool isFirstTimeToPlay = true;
        protected float playTime = 0;
        /// <summary>
        /// Worked example: if no pass fits and reloadTimes starts at 0, the third reload comes on
        /// the 18th unfitted pass. With the 5 s start delay and 3 s between passes, that is about
        /// 56 s after the watchdog starts.
        /// </summary>
        private int maxReloadTimes = 3;
        /// <summary>
        /// Matched as substrings of message types in OnMessage. Subclasses replace these in
        /// InitCotentType.
        /// </summary>
        protected string strVideoStateChagnedKeyword = "NOT ASSIGN";
        protected string strVideoReadyKeyword = "NOT ASSIGN";

        public System.EventHandler<ChangedToOwnHtmlPlayerEventArgs> OnChangedToOwnHtmlPlayer;
        public System.EventHandler<AfterChangedToOwnHtmlPlayerEventArgs> OnAfterChangedToOwnHtmlPlayer;
        public System.EventHandler<VideoStatusChangedEventArgs> OnVideoStatusChanged;
        public System.EventHandler OnVideoReload;

        /// <summary>
        /// Raised only when a polled play time differs from the stored one.
        /// </summary>
        public System.EventHandler<float> OnPlayTimeChanged;

        public float PlayTime
        {
            get { return playTime; }
        }
        protected string videoIdentify;

        /// <summary>
        /// Awake runs before the base class's Start assigns webView, so InitCotentType cannot use
        /// the web view.
        /// </summary>
        private void Awake()
        {
            InitCotentType();
        }

        protected virtual void InitCotentType()
        {
        }

        /// <summary>
        /// Sets the provider name used in logs and returned by GetContentType, and the substrings
        /// OnMessage looks for in message types.
        /// </summary>
        protected void SetCotentType(string contentProviderType, string strVideoStateChagnedKeyword, string strVideoReadyKeyword)
        {
            this.contentProviderType = contentProviderType;
            this.strVideoStateChagnedKeyword = strVideoStateChagnedKeyword;
            this.strVideoReadyKeyword = strVideoReadyKeyword;
        }

        /// <summary>
        /// Keeps own-player URLs out of the navigation history.
        /// </summary>
        public override bool IsSkipUrlToHistory(string url)
        {
            if (IsHandledUrl(url))
            {
                return true;
            }
            return false;
        }

        public virtual void SetVideoidentify(string identify)
        {
            videoIdentify = identify;
        }

        public virtual string GetStreamingHtmlPathByIdentify(string identify, float playTime = 0)
        {
            return string.Empty;
        }
        public virtual string GetStreamingHtmlPath(float playTime = 0)
        {
            return string.Empty;
        }

        public virtual string GetHandledUrl(WebViewContentHandler.WebViewData data)
        {
            return string.Empty;
        }

        public virtual void SetPreviewMode(bool isPreviewMode)
        {
            Debug.Log("[IVVideoWebViewActionHandler::SetPreviewMode] " + this.contentProviderType + " isPreviewMode:" + isPreviewMode.ToString());
            this.isPreviewMode = isPreviewMode;
        }

        public virtual void SetFreedomMode(bool isFreedomMode)
        {
            Debug.Log("[IVVideoWebViewActionHandler::SetFreedomMode] " + this.contentProviderType + " isFreedomMode:" + isFreedomMode.ToString());
            this.isFreedomMode = isFreedomMode;
            // Entering freedom mode stops the watchdog, so it no longer clicks or reloads a page
            // the user browses freely.
            if (isFreedomMode)
            {
                StopCheckVoideoStatus();
            }
        }

        public virtual bool IsFreedomMode()
        {
            return isFreedomMode;
        }

        private int reloadTimes = 0;

        /// <summary>
        /// Gives the watchdog a fresh budget of maxReloadTimes reloads before it gives up.
        /// </summary>
        public void ResetReloadFlag()
        {
            this.reloadTimes = 0;
        }

        public virtual void SetAutoPlay(bool isAuto)
        {
            // Turning auto play on also sets the wanted state to playing. Turning it off keeps the
            // wanted state as it was, and a running watchdog ends at its next pass.
            this.isForce = isAuto;
            if (isForce)
            {
                isForcePlayOrPause = true;
            }

            // A null webView skips this test. Otherwise a page outside this provider ends the call
            // without starting the watchdog.
            if (webView != null)
            {
                if (!IsFitContentProvider(webView.GetNowUrl()))
                {
                    return;
                }
            }

            // Before the ready message nothing starts here. OnVideoReady starts the watchdog
            // later, using the stored isForce.
            if (isHtmlPlayerReady)
            {
                if (isAuto)
                {
                    StartCheckVideoStatus();
                }
            }
        }

        /// <summary>
        /// The time is stored before seeking, so PlayTime reflects it at once. Invariant culture
        /// keeps a dot as the decimal separator, so 12.5 becomes seekTo(12.5); on any locale.
        /// webView must already be assigned.
        /// </summary>
        public virtual void SetPlayTime(float playTime)
        {
            this.playTime = playTime;
            string evalJS = string.Format(System.Globalization.CultureInfo.InvariantCulture, "seekTo({0});", playTime);
            Debug.Log("[IVVideoWebViewActionHandler::SetPlayTime] SetPlayTime, evalJS: " + evalJS);
            webView.EvalJS(evalJS);
        }

        public virtual void Play(bool force = false)
        {
            // Clearing isVideoStatusFitted and setting the wanted state lets a forced call make
            // the watchdog enforce playing. Without force, the play command is sent once and any
            // running watchdog ends at its next pass.
            isForce = force;
            isForcePlayOrPause = true;
            isVideoStatusFitted = false;
            DoPlay();
            if (isForce)
            {
                StartCheckVideoStatus();
            }
        }

        public virtual void Pause(bool force = false)
        {
            isForce = force;
            isForcePlayOrPause = false;
            isVideoStatusFitted = false;
            DoPause();
            // If the page already reports not playing, a forced pause starts no watchdog, because
            // the wanted state already holds.
            if (!isPlaying)
            {
                return;
            }

            if (isForce)
            {
                StartCheckVideoStatus();
            }
        }

        public virtual void SetVolume(int volume)
        {
            string evalJS = string.Format("setVolume({0});", volume);
            Debug.Log("[IVVideoWebViewActionHandler::SetVolume] evalJS: " + evalJS);
            webView.EvalJS(evalJS);
        }

        /// <summary>
        /// These getters are asynchronous: the result or the failure arrives through the callbacks
        /// run by ExecuteEvalJS.
        /// </summary>
        public virtual void GetVolume(System.Action<string> resultCallback, System.Action failCallback = null)
        {
            string evalJS = string.Format("getVolume();");
            StartCoroutine(this.ExecuteEvalJS(evalJS, resultCallback, failCallback));
        }

        public virtual void GetCurrentVideoTime(System.Action<string> resultCallback, System.Action failCallback = null)
        {
            string evalJS = string.Format("getCurrentTime();");
            StartCoroutine(this.ExecuteEvalJS(evalJS, resultCallback, failCallback));
        }

        public virtual void GetVideoDuration(System.Action<string> resultCallback, System.Action failCallback = null)
        {
            string evalJS = string.Format("player.getDuration();");
            StartCoroutine(this.ExecuteEvalJS(evalJS, resultCallback, failCallback));
        }

        public virtual void DoPlay()
        {
            string evalJS = string.Format("playVideo();");
            Debug.Log("[IVVideoWebViewActionHandler::Play] evalJS: " + evalJS);
            webView.EvalJS(evalJS);
        }

        public virtual void DoPause()
        {
            string evalJS = string.Format("pauseVideo();");
            Debug.Log("[IVVideoWebViewActionHandler::Pause] evalJS: " + evalJS);
            webView.EvalJS(evalJS);
        }

        /// <summary>
        /// Sends the script, then polls once a second for a flag that the result callback sets.
        /// </summary>
        protected IEnumerator ExecuteEvalJS(string evalJS, System.Action<string> resultCallback, System.Action failCallback)
        {
            bool isGetResultCallback = false;
            webView.EvalJS(evalJS, (string result) =>
            {
                isGetResultCallback = true;
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });

            int tryCount = 0;
            int maxTryCount = 2;
            // The flag is checked at about 0, 1 and 2 s. After the third one-second wait, tryCount
            // is 3 and the loop ends, so failure is reported about 3 s after the call. A result
            // that arrives later still runs resultCallback, so both callbacks can run.
            while (tryCount <= maxTryCount)
            {
                if(isGetResultCallback)
                {
                    yield break;
                }
                yield return new WaitForSeconds(1f);
                tryCount++;
            }
            Debug.Log("[IVVideoWebViewActionHandler::ExecuteEvalJS]" + evalJS + " fail get result callback fail");
            if (failCallback != null)
            {
                failCallback();
            }
        }

        public virtual void GetCurrentVideoTimeByNativeSite(System.Action<string> resultCallback, System.Action failCallback)
        {

        }

        public virtual void DoUrlChangedOnFreedomMode(string url, string title)
        {

        }

        public override void OnUrlChanged(string url, string title)
        {
            // In freedom mode the subclass hook runs first, and then both coroutines stop, so no
            // watchdog or poll outlives the navigation.
            if (isFreedomMode)
            {
                DoUrlChangedOnFreedomMode(url, title);
                StopCheckVoideoStatus();
                StopGetVideoPlayTime();
                Debug.Log("IVVideoWebViewActionHandler::OnUrlChanged is isFreedomMode return");
                return;
            }

            // Without this return, loading the own player page would be treated as a provider page
            // and reopened. In preview mode the return is skipped.
            if (IsHandledUrl(url) && !isPreviewMode)
            {
                Debug.Log("IVVideoWebViewActionHandler::OnUrlChanged is our own html player return");
                return;
            }

            WebViewContentHandler.WebViewData urlData = new WebViewContentHandler.WebViewData(url);
            bool shouldSeelfHandled = IsFitContentProvider(urlData.Url);
            Debug.Log("IVVideoWebViewActionHandler::OnUrlChanged isFitContentProvider " + shouldSeelfHandled.ToString());
            if (shouldSeelfHandled)
            {
                Debug.Log("IVVideoWebViewActionHandler::OnUrlChanged ContentProvider is equal");
                // Interaction stays off while the own player is shown. The watchdog turns it on
                // only for its click.
                webView.SetInteractive(false);

                ChangeToOwnHtmlPlayer(urlData);
            }
            else
            {
                Debug.Log("IVVideoWebViewActionHandler::OnUrlChanged ContentProvider not equal, " + this.contentProviderType + ", just stop check playing courtine");
                StopCheckVoideoStatus();
                StopGetVideoPlayTime();
                // Clearing readiness keeps SetAutoPlay from starting the watchdog on a page that
                // is not the own player.
                isHtmlPlayerReady = false;
                webView.SetInteractive(true);
            }
        }

        /// <summary>
        /// The event fires before navigation, so listeners get the web view and URL data first. The
        /// state is reset afterwards, so the new page starts unready and not playing, with a fresh
        /// reload budget.
        /// </summary>
        protected virtual void ChangeToOwnHtmlPlayer(WebViewContentHandler.WebViewData urlData)
        {
            ChangedToOwnHtmlPlayerEventArgs datas = new ChangedToOwnHtmlPlayerEventArgs();
            datas.webView = webView;
            datas.urlData = urlData;
            StopGetVideoPlayTime();
            OnChangedToOwnHtmlPlayer?.Invoke(this, datas);
            WebViewActionsUtil.OpenUrlByAction(webView, urlData, null);
            reloadTimes = 0;
            isVideoStatusFitted = false;
            isPlaying = false;
            isFirstTimeToPlay = true;
            isHtmlPlayerReady = false;
        }

        public override void OnMessage(string type, string value)
        {
            // The ready keyword is tested first and is handled in every mode. State messages are
            // dropped in freedom and preview modes. A type containing both keywords counts as
            // ready.
            if (type.Contains(this.strVideoReadyKeyword))
            {
                OnVideoReady();
            }
            else if (type.Contains(strVideoStateChagnedKeyword))
            {
                if (isFreedomMode)
                {
                    return;
                }
                Debug.Log(string.Format("[IVVideoWebViewActionHandler::OnMessage] {0} isPreviewMode: {1} value:{2}", contentProviderType, isPreviewMode, value));
                if (isPreviewMode)
                {
                    return;
                }
                VideoMessageAction(type, value);
            }
        }

        protected virtual void OnVideoReady()
        {
            Debug.Log("IVVideoWebViewActionHandler::OnVideoReady");
            isHtmlPlayerReady = true;
            isPlaying = false;
            isFirstTimeToPlay = true;
            // A forced state set before the player was ready is enforced from here.
            if (isForce)
            {
                StartCheckVideoStatus();
            }
            // The coroutine waits one frame before sending the wanted play or pause and raising
            // OnAfterChangedToOwnHtmlPlayer.
            StartCoroutine(OnVideoReadyCoroutine());
        }

        private IEnumerator OnVideoReadyCoroutine()
        {
            yield return null;
            SetVideoPlayPauseByNowStatus();
            AfterChangedToOwnHtmlPlayerEventArgs args = new AfterChangedToOwnHtmlPlayerEventArgs();
            args.webView = webView;
            OnAfterChangedToOwnHtmlPlayer?.Invoke(this, args);
        }

        private void SetVideoPlayPauseByNowStatus()
        {
            // Without force, the player keeps whatever state the page gave it.
            if (!isForce)
            {
                Debug.Log("[IVVideoWebViewActionHandler::SetVideoPlayPauseByNowStatus] isForce false return");
                return;
            }

            if (isForcePlayOrPause)
            {
                Debug.Log("[IVVideoWebViewActionHandler::SetVideoPlayPauseByNowStatus] do play");
                DoPlay();
            }
            else
            {
                Debug.Log("[IVVideoWebViewActionHandler::SetVideoPlayPauseByNowStatus] do pause");
                DoPause();
            }
        }

        private void VideoMessageAction(string type, string value)
        {
            // The bus event and OnVideoStatusChanged see the raw message before the playing flags
            // are updated from it.
            EventBus.TriggerEvent(new ReceivedVideoWebViewMessageEvent());
            VideoStatusChangedEventArgs args = new VideoStatusChangedEventArgs();
            args.type = type;
            args.status = value;
            args.webView = webView;
            OnVideoStatusChanged?.Invoke(this, args);

            CheckVideoPlayStatusByMessage(type, value);
        }

        /// <summary>
        /// Handles the page's state codes as the logs label them: "-1" unstarted, "1" playing, "2"
        /// paused, "3" buffering. Any other value changes nothing. Buffering leaves isPlaying as it
        /// was. Playing, paused and buffering each restart the play-time poll.
        /// </summary>
        private void CheckVideoPlayStatusByMessage(string type, string value)
        {
            if (value.Equals("-1"))
            {
                Debug.Log("[IVVideoWebViewActionHandler::CheckVideoPlayStatusByMessage] status: unstart, isVideoPlaying false");
                isBuffering = false;
                isPlaying = false;
            }
            else if (value.Equals("1"))
            {
                isBuffering = false;
                isPlaying = true;
                isFirstTimeToPlay = false;
                // Zeroing playTime means any non-zero time from the next poll differs from it, so
                // OnPlayTimeChanged reports the time once playback starts.
                playTime = 0;
                Debug.Log("[IVVideoWebViewActionHandler::CheckVideoPlayStatusByMessage] status: play, isVideoPlaying true");
                StartGetVideoPlayTime();
            }
            else if (value.Equals("2"))
            {
                isBuffering = false;
                isPlaying = false;
                Debug.Log("[IVVideoWebViewActionHandler::CheckVideoPlayStatusByMessage] status: pause, isVideoPlaying false");
                StartGetVideoPlayTime();
            }
            else if (value.Equals("3"))
            {
                isBuffering = true;
                Debug.Log("[IVVideoWebViewActionHandler::CheckVideoPlayStatusByMessage] status: buffering, isVideoPlaying false, isBuffering true");
                StartGetVideoPlayTime();
            }
        }

        private void StartGetVideoPlayTime()
        {
            Debug.Log("[IVVideoWebViewActionHandler::StartGetVideoPlayTime]");
            // Stopping first keeps only one poll running, however many state messages arrive.
            StopGetVideoPlayTime();
            getVideoPlayTimeCoroutine = StartCoroutine(GetVideoPlayTimeCoroutine());
        }

        private void StopGetVideoPlayTime()
        {
            if (getVideoPlayTimeCoroutine != null)
            {
                Debug.Log("[IVVideoWebViewActionHandler::StopGetVideoPlayTime]");
                StopCoroutine(getVideoPlayTimeCoroutine);
                getVideoPlayTimeCoroutine = null;
            }
        }

        /// <summary>
        /// Each second it issues a getCurrentTime call, and each call runs its own ExecuteEvalJS
        /// coroutine. No failure callback is passed, so a missed result is simply skipped.
        /// </summary>
        private IEnumerator GetVideoPlayTimeCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                GetCurrentVideoTime((string strCurrentPlayTime) =>
                {
                    float newPlayTime = 0;
                    if(float.TryParse(strCurrentPlayTime, 
                            System.Globalization.NumberStyles.Any,
                            System.Globalization.CultureInfo.InvariantCulture,
                            out newPlayTime) == false)
                    {
                        // An unparsable result keeps the old value, so the comparison below raises
                        // no event.
                        newPlayTime = playTime;
                        Debug.LogError(string.Format("[IVVideoWebViewActionHandler][GetVideoPlayTimeCoroutine] parse erro, don't set newPlayTime strCurrentPlayTime:{0}, newPlayTime:{1}", strCurrentPlayTime, newPlayTime));
                    }

                    if (playTime != newPlayTime)
                    {
                        playTime = newPlayTime;
                        OnPlayTimeChanged?.Invoke(this, playTime);
                    }
                });
            }
        }

        private void StartCheckVideoStatus()
        {
            Debug.Log("[IVVideoWebViewActionHandler::StartCheckVideoStatus]");
            // Restarting, rather than starting a second copy, keeps a single watchdog running.
            StopCheckVoideoStatus();
            checkVideoStatusCoroutine = StartCoroutine(CheckVideoStatusIsFitted());
        }

        private void StopCheckVoideoStatus()
        {
            if (checkVideoStatusCoroutine != null)
            {
                Debug.Log("[IVVideoWebViewActionHandler::StopCheckVoideoStatus]");
                StopCoroutine(checkVideoStatusCoroutine);
                checkVideoStatusCoroutine = null;
            }
        }

        /// <summary>
        /// timesNotFitted resets only when the watchdog starts, so unfitted passes keep counting
        /// across fitted ones. fitCount resets on every unfitted pass.
        /// </summary>
        private int timesNotFitted = 0;
        private int fitCount = 0;

        /// <summary>
        /// 用來確認 flow 是否進行下去 主要有兩個情境
        /// 1.若 flow 被中斷且永遠不結束
        /// 2.flow 用另一個網址開啟，舊的網址內容會留下來，需要一個機制判斷是否已將舊的網址播放停止
        /// 
        /// 實際運作邏輯為 ： 使用者會強制播放 且不會被 video status 影響
        /// 在不同的狀況下，不定期的開啟另一個網址進行播放，video status 將依媒體網站不同而不會被觸發或觸發。
        /// 但在切換到我們自己的 html player 後，他會觸發定時同步目前 player 播放的狀態並會持續，直到 html player 觸發 ready 事件
        /// 所以若是在 video status 不會被觸發的情況下，我們可以依據其網站預設的行為進行播放與停止的判斷，如不會自動播放的網站就會 pause()
        /// 反之，若 video status 在設定 0 秒後可以被觸發，則直接就進行播放。
        /// 為了區別的原因， video status 若無任何回應，則需要一個機制可以知道前一個行為是否有成功執行
        /// 所以使用 isPlaying 且 isforceplayorpause 0.1.2.3 執行三次 用以區別說明 video status 都無回應
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckVideoStatusIsFitted()
        {
            yield return new WaitForSeconds(waitTimeForStart);
            Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] start");
            timesNotFitted = 0;
            fitCount = 0;
            while (true)
            {
                // Clearing isForce ends the watchdog at its next pass and restores the reload
                // budget.
                if (!this.isForce)
                {
                    Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] isForce is false, no need to check break");
                    reloadTimes = 0;
                    fitCount = 0;
                    yield break;
                }

                Debug.Log(string.Format("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] isForcePlayOrPause:{0}, isPlaying:{1}", isForcePlayOrPause, isPlaying));
                // A pass fits when the reported isPlaying equals the wanted state.
                if (isPlaying && isForcePlayOrPause)
                {
                    isVideoStatusFitted = true;
                    fitCount++;
                    Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] isPlaying set isVideoStatusFitted true, fitCount++");
                }
                else if (!isPlaying && !isForcePlayOrPause)
                {
                    isVideoStatusFitted = true;
                    fitCount++;
                    Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] not isPlaying set isVideoStatusFitted true, fitCount++");
                }
                else
                {
                    isVideoStatusFitted = false;
                    fitCount = 0;
                    Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] set isVideoStatusFitted false");
                }

                if (!isVideoStatusFitted)
                {
                    if (webView != null)
                    {
                        Debug.Log(string.Format("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] isBuffering:{0}", isBuffering));
                        // While the page is buffering, no click is sent, so a loading video is not
                        // toggled.
                        if (!isBuffering)
                        {
                            Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] isBuffering false, isVideoPlaying is false, click it");
                            // Interaction is enabled only for the click, at point (0.5, 0.5), and
                            // the earlier setting is restored afterwards.
                            bool isInteractiveBeforeCheck = webView.GetInteractive();
                            if (!isInteractiveBeforeCheck)
                            {
                                webView.SetInteractive(true);
                            }
                            webView.Click(new Vector2(0.5f, 0.5f));
                            if (!isInteractiveBeforeCheck)
                            {
                                webView.SetInteractive(false);
                            }
                        }
                    }

                    // Fires when timesNotFitted % 6 == 5, which is the 6th, 12th and 18th unfitted
                    // pass. isFirstTimeToPlay is raised, and listeners hear OnVideoReload before
                    // the reload.
                    if (timesNotFitted % times_to_relaod == times_to_relaod - 1)
                    {
                        Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] still not fitted = true;, reload it");
                        isFirstTimeToPlay = true;
                        OnVideoReload?.Invoke(this, System.EventArgs.Empty);
                        webView.Reload();
                        reloadTimes++;
                    }

                    // Checked right after a reload, so when reloadTimes starts at 0, the third
                    // reload ends the watchdog on that same pass. Listeners receive status "0"
                    // with an empty type, and the budget resets.
                    if (reloadTimes >= maxReloadTimes)
                    {
                        Debug.Log("[IVVideoWebViewActionHandler::CheckVideoStatusIsFitted] after retry 4 times still not play, call video is ended and break");
                        reloadTimes = 0;
                        VideoStatusChangedEventArgs args = new VideoStatusChangedEventArgs();
                        args.type = string.Empty;
                        args.status = "0";
                        args.webView = webView;
                        OnVideoStatusChanged?.Invoke(this, args);
                        yield break;
                    }

                    timesNotFitted++;
                }
                else
                {
                    Debug.Log(string.Format("[IVVideoWebViewActionHandler::CheckVideoIsPlaying] is isVideoStatusFitted = true; fitCount is {0}", fitCount));
                    // fitCount was already raised once above and is raised again here, so the
                    // first fitted pass leaves it at 2. The next fitted pass in a row reaches 3
                    // and ends the loop, so two consecutive fitted passes are needed.
                    if (fitCount >= 2)
                    {
                        Debug.Log("[IVVideoWebViewActionHandler::CheckVideoIsPlaying] is isVideoStatusFitted = true; break it");
                        reloadTimes = 0;
                        fitCount = 0;
                        yield break;
                    }
                    else
                    {
                        fitCount++;
                    }
                }

                yield return new WaitForSeconds(waitTimeForUnfittedRetry);
            }
        }

        public override void Pause()
        {
            // The parameterless Pause, which is separate from Pause(bool), stops only the
            // play-time poll. A running watchdog continues.
            base.Pause();
            StopGetVideoPlayTime();
        }

        public override void Resume()
        {
            base.Resume();
        }

        protected void ForceToDesktopViewMode(string url)
        {
            // Does nothing unless the static WebView.IsMobileView is set.
            if (!WebView.IsMobileView)
            {
                return;
            }

            Debug.Log("[IVideoWebViewActionHandler::ForceToDesktopViewMode] SetUserAgent to false " + url);
            // The user agent changes before ResetUrl, so the reopened page loads with it.
            // IsAutoChangeUserAgentToDesktop is static and therefore shared by every WebView.
            webView.SetUserAgent(false);
            WebView.IsAutoChangeUserAgentToDesktop = true;
            webView.ResetUrl(url);
        }



    }
}
