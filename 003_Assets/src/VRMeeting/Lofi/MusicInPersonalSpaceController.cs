/*
 * Plays background music from a list of Music entries, routing each command to a per-source
 * handler picked by the entry's Type. Init builds one handler for each source: two web-view
 * handlers sharing the component's WebView (one per action handler), a media-player handler around
 * a child MovieTexture, an audio-source handler and a null handler. SetMusics binds each entry to
 * its handler. Playback, volume and mute calls then go to the entry at nowPlayIdx. Handler events
 * are re-raised as this controller's events, and start/stop telemetry is published on the
 * EventBus.
 */
using UnityEngine;
using SelteRen;
using JalveVik;
using System.Collections;
using System.Collections.Generic;
using static JalveVik.IMediaPlayer;
using System;
using BRARIBEX.UnityPlugin.PoseTracker;
using VRMeeting.Events.TelemetryEvents;
using CommonComponent;
using SmartLocalization;

namespace VRMeeting.Lofi
{
    /// <summary>
    /// A WebView is guaranteed on this GameObject; Init fetches it and gives it to both web-view
    /// handlers.
    /// </summary>
    [RequireComponent(typeof(WebView))]
    public class MusicInPersonalSpaceController : MonoBehaviour
    {
        /// <summary>
        /// Handlers report these values and they are forwarded through OnMusicStatusChanged; Play()
        /// and Pause() also raise Play and Pause directly.
        /// </summary>
        public enum Status
        {
            Play,
            Pause,
            Loading,
            None
        }

        /// <summary>
        /// Stored level used when a track starts and when mute is lifted; SetVolume with
        /// isChangeValue false applies a level without overwriting it.
        /// </summary>
        [SerializeField] int volume = 25;

        private MovieTexture movieTexture;
        private WebView webView;
        private YoutubeWebViewActionHandler youtubeActionHandler;

        private QQVideoWebViewActionHandler qqActionHandler;

        /// <summary>
        /// Records what the user asked for (play or pause), which can differ from what the handler
        /// is actually doing.
        /// </summary>
        bool isPlay = true;
        public bool IsUserPlaying { get { return isPlay; } }

        [SerializeField] bool isRandomSeek = true;
        [SerializeField] bool isLoop = true;

        /// <summary>
        /// When false, any Play status a handler reports is answered at once with Pause(); Play,
        /// Pause, Next and Previous copy isPlay into it, and OnApplicationPause sets it from the
        /// handler's real state.
        /// </summary>
        bool isPlayBeforePause = true;

        /// <summary>
        /// Each entry carries its own handler reference; nowPlayIdx indexes into this list.
        /// </summary>
        public List<Music> musics;

        /// <summary>
        /// One handler per MusicType, created in Init; every entry of the same type shares that
        /// handler instance.
        /// </summary>
        public Dictionary<Music.MusicType, IMusicHandler> musicHandlers;

        /// <summary>
        /// The dictionary must exist before Init adds to it; the quit hook registered here is
        /// removed in OnDestroy.
        /// </summary>
        private void Awake()
        {
            musicHandlers = new Dictionary<Music.MusicType, IMusicHandler>();
            Init();
            Application.wantsToQuit += WantsToQuit;
        }

        /// <summary>
        /// Init can run more than once (SetMusics calls it), so each block is guarded by its field
        /// or a key check, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private void Init()
        {
            if(webView == null)
            {
                webView = GetComponent<WebView>();
            }

            // YouTube and QQ get separate WebViewMusicHandler instances that differ only in the
            // action handler set as core; both drive the same WebView.
            if (youtubeActionHandler == null)
            {
                youtubeActionHandler = GetComponent<YoutubeWebViewActionHandler>();
                WebViewMusicHandler webViewMusicHandler = new WebViewMusicHandler();
                webViewMusicHandler.SetCore(youtubeActionHandler);
                webViewMusicHandler.SetWebView(webView);
                webViewMusicHandler.OnMusicStatusChanged += OnHandlerStatusChanged;
                webViewMusicHandler.OnMusicVolumeChanged += OnHandlerVolumeChanged;
                webViewMusicHandler.OnMusicTitleChanged += OnHandlerTitleChanged;
                webViewMusicHandler.OnMusicEnded += OnHandlerMusicEnded;
                musicHandlers.Add(Music.MusicType.YouTube, webViewMusicHandler);
                
            }

            if (qqActionHandler == null)
            {
                qqActionHandler = GetComponent<QQVideoWebViewActionHandler>();
                WebViewMusicHandler webViewMusicHandler = new WebViewMusicHandler();
                webViewMusicHandler.SetCore(qqActionHandler);
                webViewMusicHandler.SetWebView(webView);
                webViewMusicHandler.OnMusicStatusChanged += OnHandlerStatusChanged;
                webViewMusicHandler.OnMusicVolumeChanged += OnHandlerVolumeChanged;
                webViewMusicHandler.OnMusicTitleChanged += OnHandlerTitleChanged;
                webViewMusicHandler.OnMusicEnded += OnHandlerMusicEnded;
                musicHandlers.Add(Music.MusicType.QQ, webViewMusicHandler);
            }

            // The media-player source wraps a MovieTexture created on its own child object.
            if(movieTexture == null)
            {
                movieTexture = CreateMediaPlayer();
                MediaPlayerMusicHandler mediaPlayerMusicHandler = new MediaPlayerMusicHandler();
                mediaPlayerMusicHandler.SetCore(movieTexture);
                mediaPlayerMusicHandler.OnMusicStatusChanged += OnHandlerStatusChanged;
                mediaPlayerMusicHandler.OnMusicVolumeChanged += OnHandlerVolumeChanged;
                mediaPlayerMusicHandler.OnMusicTitleChanged += OnHandlerTitleChanged;
                mediaPlayerMusicHandler.OnMusicEnded += OnHandlerMusicEnded;
                musicHandlers.Add(Music.MusicType.MediaPlayer, mediaPlayerMusicHandler);
            }

            if(musicHandlers.ContainsKey(Music.MusicType.AudioSource) == false)
            {
                AudioSourceMusicController audioSourceMusicController = GetComponent<AudioSourceMusicController>();
                
                AudioSourceMusicHandler audioSourceMusicHandler = new AudioSourceMusicHandler();
                audioSourceMusicHandler.SetCore(audioSourceMusicController);
                audioSourceMusicHandler.OnMusicStatusChanged += OnHandlerStatusChanged;
                audioSourceMusicHandler.OnMusicVolumeChanged += OnHandlerVolumeChanged;
                audioSourceMusicHandler.OnMusicTitleChanged += OnHandlerTitleChanged;
                audioSourceMusicHandler.OnMusicEnded += OnHandlerMusicEnded;
                musicHandlers.Add(Music.MusicType.AudioSource, audioSourceMusicHandler);
            }

            // The None key maps to a NullMusicHandler, used as the fallback for entries with no
            // handler.
            if(musicHandlers.ContainsKey(Music.MusicType.None) == false)
            {
                NullMusicHandler nullMusicHandler = new NullMusicHandler();
                musicHandlers.Add(Music.MusicType.None, nullMusicHandler);
            }

            // Entries without a handler get the null handler, so later calls through
            // GetMusicHandler() have an object to call.
            foreach (var music in musics)
            {
                if (music.GetMusicHandler() == null)
                {
                    music.SetMusicHandler(musicHandlers[Music.MusicType.None]);
                }
            }
        }

        /// <summary>
        /// 建立音樂播放器
        /// </summary>
        private MovieTexture CreateMediaPlayer()
        {
            // Parenting to this transform ties the player object's lifetime to this component's
            // GameObject.
            GameObject obj = new GameObject();
            obj.transform.SetParent(transform);
            MovieTexture movieTexture = obj.AddComponent<MovieTexture>();
            movieTexture.Init(StreamProtocol.LocalAndHLS);
            return movieTexture;
        }

        /// <summary>
        /// Unlike Init's loop, this overwrites every entry's handler with the one registered for
        /// its Type; an unregistered Type throws KeyNotFoundException. nowPlayIdx is left as it
        /// was.
        /// </summary>
        public void SetMusics(List<Music> musics)
        {
            // ListView作droplist滑動時，空白OBJNewPlayer會因為Rebuild layout而重新執行Awake方法,所以需強制呼叫初始化(避免NullReferenceException)
            Init();

            this.musics = musics;
            foreach (var music in musics)
            {
                music.SetMusicHandler(musicHandlers[music.Type]);
            }
        }

        public List<Music> GetMusics()
        {
            return musics;
        }

        /// <summary>
        /// Next and Previous wrap this into range; SetPlayIdx, PlayMusic and FadeInMusic store
        /// their value without checking it.
        /// </summary>
        int nowPlayIdx;

        public EventHandler<Status> OnMusicStatusChanged;
        public EventHandler<int> OnMusicVolumeChanged;
        public EventHandler<string> OnMusicTitleChanged;

        /// <summary>
        /// Only records the index; nothing starts until Play or another call uses it.
        /// </summary>
        public void SetPlayIdx(int idx)
        {
            Debug.Log(string.Format("[MusicInPersonalSpaceController][SetPlayIdx] nowPlayIdx:{0}", idx));
            nowPlayIdx = idx;
        }

        /// <summary>
        /// Loads entry idx from the start through SetMusicByIdx at the stored volume, unlike Play,
        /// which resumes the current entry.
        /// </summary>
        public void PlayMusic(int idx = 0)
        {
            if(musics.Count == 0)
            {
                Debug.LogWarning("[MusicInPersonalSpaceController][PlayMusic] music is zero");
                return;
            }

            nowPlayIdx = idx;
            SetMusicByIdx(nowPlayIdx, volume);
        }

        public void DelayToPlayMusicAndFadeIn()
        {
            StartCoroutine(DelayToPlayMusicAndFadeInAsync());
        }
        /// <summary>
        /// Waits 1.5 seconds before starting the fade-in coroutine.
        /// </summary>
        IEnumerator DelayToPlayMusicAndFadeInAsync()
        {
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(FadeInMusic());
        }

        /// <summary>
        /// Picks a random entry (Random.Range with ints excludes the upper bound, so 0 to Count-1),
        /// drops volume to 1, starts the track, then raises volume by 1 per frame. Example: stored
        /// 25 goes 1, 2, … 25 over 24 frames, then the loop ends. Because SetVolume(1) uses the
        /// default isChangeValue, the stored volume changes during the fade.
        /// </summary>
        IEnumerator FadeInMusic()
        {
            yield return null;

            int nOriginalVolume = GetVolume();
            SetVolume(1);

            nowPlayIdx = UnityEngine.Random.Range(0, musics.Count);
            Music music = musics[nowPlayIdx];
            music.GetMusicHandler().InitMusicAndPlay(music);

            while (GetVolume() < nOriginalVolume)
            {
                yield return null;
                SetVolume(GetVolume() + 1);
                if (GetVolume() >= nOriginalVolume)
                {
                    SetVolume(nOriginalVolume);
                    yield break;
                }
            }
        }

        private void OnHandlerTitleChanged(object sender, string title)
        {
            OnMusicTitleChanged?.Invoke(this, title);
        }

        /// <summary>
        /// After forwarding, this enforces a paused intent: if the user had paused, a Play report
        /// from the handler is turned back into a pause.
        /// </summary>
        private void OnHandlerStatusChanged(object sender, Status nowStatus)
        {
            OnMusicStatusChanged?.Invoke(this, nowStatus);

            if (isPlayBeforePause == false && nowStatus == Status.Play)
            {
                Pause();
                return;
            }
        }

        /// <summary>
        /// Tells OnCheckAndApplyMusicChanged listeners which button caused a track change; Next and
        /// Previous raise it after stopping the current track and before moving the index.
        /// </summary>
        public enum ApplyMusicType
        {
            NextBtnClick,
            PreviousBtnClick
        }

        public EventHandler<ApplyMusicType> OnCheckAndApplyMusicChanged;

        private void OnHandlerVolumeChanged(object sender, int nowVolume)
        {
            OnMusicVolumeChanged?.Invoke(this, nowVolume);
        }

        /// <summary>
        /// When looping is off, the list advances; otherwise the same entry restarts from the
        /// beginning.
        /// </summary>
        private void OnHandlerMusicEnded(object sender, EventArgs args)
        {
            Debug.Log(string.Format("[MusicInPersonalSpaceController][OnHandlerMusicEnded]"));

            if(isLoop == false)
            {
                Next();
                return;
            }

            musics[nowPlayIdx].GetMusicHandler().PlayToBeginning();
        }

        public void SetIsRandomSeek(bool isRandomSeek)
        {
            this.isRandomSeek = isRandomSeek;
        }

        public void SetIsLoop(bool isLoop)
        {
            this.isLoop = isLoop;
        }

        /// <summary>
        /// Wraps forward. Example: with 3 entries, index 2 becomes 3, which resets to 0.
        /// </summary>
        public void Next()
        {
            Stop();
            OnCheckAndApplyMusicChanged?.Invoke(this, ApplyMusicType.NextBtnClick);

            if (musics.Count == 0)
            {
                return;
            }

            isPlay = true;
            isPlayBeforePause = isPlay;
            nowPlayIdx++;

            Debug.Log(string.Format("[MusicInPersonalSpaceController][Next] nowPlayIdx:{0}", nowPlayIdx));

            if (nowPlayIdx >= musics.Count)
            {
                nowPlayIdx = 0;
            }

            SetMusicByIdx(nowPlayIdx, volume);
        }

        /// <summary>
        /// Wraps backward. Example: index 0 becomes -1, which resets to Count - 1.
        /// </summary>
        public void Previous()
        {
            Stop();
            OnCheckAndApplyMusicChanged?.Invoke(this, ApplyMusicType.PreviousBtnClick);

            if (musics.Count == 0)
            {
                return;
            }

            isPlay = true;
            isPlayBeforePause = isPlay;
            nowPlayIdx--;

            Debug.Log(string.Format("[MusicInPersonalSpaceController][Previous] nowPlayIdx:{0}", nowPlayIdx));

            if (nowPlayIdx < 0)
            {
                nowPlayIdx = musics.Count - 1;
            }

            SetMusicByIdx(nowPlayIdx, volume);
        }

        /// <summary>
        /// Pause(false) pauses the handler but leaves isPlay unchanged, so the user's recorded
        /// intent survives, for example after a system-driven pause.
        /// </summary>
        public void Pause(bool isChangePlayStatus = true)
        {
            if (musics.Count == 0)
            {
                return;
            }

            if(isChangePlayStatus)
            {
                isPlay = false;
            }

            isPlayBeforePause = isPlay;
            musics[nowPlayIdx].GetMusicHandler().Pause();
            OnMusicStatusChanged?.Invoke(this, Status.Pause);
            EventBus.TriggerEvent(new TelemetryStopPlayBackgroundMusicEvent(musics[nowPlayIdx].title));
        }

        /// <summary>
        /// Resumes the current entry rather than reloading it; unless muted, it reapplies the
        /// stored volume without changing that stored value.
        /// </summary>
        public void Play(bool isChangePlayStatus = true)
        {
            if (musics.Count == 0)
            {
                return;
            }

            if(isChangePlayStatus)
            {
                isPlay = true;
            }

            isPlayBeforePause = isPlay;

            Debug.Log(string.Format("[MusicInPersonalSpaceController][Play] isChangePlayStatus:{0} nowPlayIdx:{1}", isChangePlayStatus, nowPlayIdx));

            musics[nowPlayIdx].GetMusicHandler().SetIsRandomSeek(isRandomSeek);
            musics[nowPlayIdx].GetMusicHandler().Play();

            if (isMute == false)
            {
                SetVolume(volume, false);
            }

            OnMusicStatusChanged?.Invoke(this, Status.Play);
            EventBus.TriggerEvent(new TelemetryStartPlayBackgroundMusicEvent(musics[nowPlayIdx].title));
        }

        /// <summary>
        /// While true, GetVolume reports 0; any SetVolume call with a non-zero value clears it.
        /// </summary>
        private bool isMute;

        /// <summary>
        /// Mute applies 0 with isChangeValue false, so the stored volume is kept and unmuting
        /// restores it.
        /// </summary>
        public void SetMute(bool isMute)
        {
            this.isMute = isMute;

            if (isMute)
            {
                SetVolume(0, false);
                OnMusicVolumeChanged?.Invoke(this, 0);
            }
            else
            {
                SetVolume(volume, false);
                OnMusicVolumeChanged?.Invoke(this, volume);
            }
        }

        /// <summary>
        /// Example: SetVolume(40) stores 40, clears mute and sets the current handler to 40.
        /// SetVolume(0, false) changes only the handler's level and leaves the stored value and
        /// mute flag alone.
        /// </summary>
        public void SetVolume(int newVolume, bool isChangeValue = true)
        {
            if (isChangeValue)
            {
                volume = newVolume;
            }

            if (newVolume != 0)
            {
                isMute = false;
            }

            // Skips the handler when the list is empty, but listeners are still notified.
            if (musics.Count != 0 && musics[nowPlayIdx].GetMusicHandler() != null)
            {
                musics[nowPlayIdx].GetMusicHandler().SetVolume(newVolume);
            }
            OnMusicVolumeChanged?.Invoke(this, newVolume);
        }

        public bool GetMute()
        {
            return isMute;
        }

        /// <summary>
        /// Reports 0 while muted, even though the stored level is kept.
        /// </summary>
        public int GetVolume()
        {
            if (isMute)
            {
                return 0;
            }
            return volume;
        }

        /// <summary>
        /// Asks the current handler for its real state, unlike IsUserPlaying, which reports the
        /// recorded intent.
        /// </summary>
        public bool IsPlay()
        {
            if (musics.Count == 0)
            {
                return false;
            }

            Debug.Log(string.Format("[MusicInPersonalSpaceController][IsPlay] nowPlayIdx: {0}", nowPlayIdx));

            return musics[nowPlayIdx].GetMusicHandler().IsPlay();
        }

        /// <summary>
        /// With an empty list this returns localized text, and returns a key string when the lookup
        /// comes back empty; otherwise the title comes from the current handler.
        /// </summary>
        public string GetTitle()
        {
            if (musics.Count == 0)
            {
                string msg = LanguageManager.Instance.GetTextValue("STRING_Lofi_Music_NoBackgroundMusic");
                if (string.IsNullOrEmpty(msg))
                {
                    msg = "STRING_ContentWindow_WebPage_Search_Placeholder";
                }
                return msg;
            }

            return musics[nowPlayIdx].GetMusicHandler().GetTitle();
        }

        /// <summary>
        /// Random seek and volume are set on the handler before InitMusicAndPlay loads the entry
        /// from scratch.
        /// </summary>
        private void SetMusicByIdx(int idx, int nowVolume)
        {
            Debug.Log(string.Format("[MusicInPersonalSpaceController][SetMusicByIdx] idx:{0}", idx));

            Music music = musics[idx];
            musics[idx].GetMusicHandler().SetIsRandomSeek(isRandomSeek);
            musics[idx].GetMusicHandler().SetVolume(nowVolume);
            musics[idx].GetMusicHandler().InitMusicAndPlay(music);

            EventBus.TriggerEvent(new TelemetryStartPlayBackgroundMusicEvent(music.title));
        }

        /// <summary>
        /// Unlike the other methods, this checks the index against the list bounds, so Next and
        /// Previous can call it on an empty list without effect.
        /// </summary>
        private void Stop()
        {
            if (nowPlayIdx < 0 || nowPlayIdx >= musics.Count)
            {
                return;
            }

            musics[nowPlayIdx].GetMusicHandler().Stop();

            EventBus.TriggerEvent(new TelemetryStopPlayBackgroundMusicEvent(musics[nowPlayIdx].title));
        }

        /// <summary>
        /// Returning true lets the quit go ahead; first the web view's video volume (if
        /// initialized) and the current handler's volume are set to 0.
        /// </summary>
        public bool WantsToQuit()
        {
            if(webView.IsInitialized())
            {
                Debug.Log("[MusicInPersonalSpaceController][WantsToQuit] SetUrl--blank");
                WebViewActionsUtil.SetWebViewVideoVolume(webView, 0);
            }

            musics[nowPlayIdx].GetMusicHandler().SetVolume(0);
            return true;
        }

        /// <summary>
        /// If player pause the game, there is no sound.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                isPlayBeforePause = musics[nowPlayIdx].GetMusicHandler().IsPlay();
                musics[nowPlayIdx].GetMusicHandler().OnApplicationPaused();
            }
            else
            {
                if (isMute)
                {
                    SetMusicByIdx(nowPlayIdx, 0);
                }
                else
                {
                    SetMusicByIdx(nowPlayIdx, volume);
                }
                LofiMusicPlayerDataCenter.instance.ReGetAndCheckPlaylistInfo();
            }
        }

        /// <summary>
        /// Passes the quit notice only to the handler of the current entry.
        /// </summary>
        private void OnApplicationQuit()
        {
            Debug.Log(string.Format("[MusicInPersonalSpaceController][OnApplicationQuit]"));

            musics[nowPlayIdx].GetMusicHandler().OnApplicationQuit();
        }

        /// <summary>
        /// Removes the static wantsToQuit subscription so the destroyed component is not called at
        /// quit.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log(string.Format("[MusicInPersonalSpaceController][OnDestroy]"));

            musics[nowPlayIdx].GetMusicHandler().OnDestroy();
            Application.wantsToQuit -= WantsToQuit;
        }
    }
}
