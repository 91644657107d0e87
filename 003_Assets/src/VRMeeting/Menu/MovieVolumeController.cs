/*
 * Keeps the big-screen movie's volume, a volume slider and a mute/speaker button pair in step, and
 * shares the level with other players. Slider drags set the movie volume live, and the end of a
 * drag broadcasts a rounded level through the multiplayer manager. Volume messages from others
 * arrive as bus events and are applied only while the parent monitor is in an unfolded status.
 * nowVolume and isMute are the shared state, and nowVolume is reapplied when a movie texture is
 * created, when its first frame renders and when the monitor finishes opening. Each subscription
 * made in OnEnable is undone in OnDisable.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    public class MovieVolumeController : MenuController
    {
        [SerializeField] private VRMeetingSlider volumeSlider;
        /// <summary>
        /// Step size, in percent, that slider values snap to; OnEnable turns it into
        /// roundingFactor.
        /// </summary>
        [SerializeField] private float roundingInterval = 5;
        [SerializeField] private GameObject btnMute;
        [SerializeField] private GameObject btnSpeaker;
        [SerializeField] private ScreenControlMenuController screenControlMenuController;

        /// <summary>
        /// Number of steps in the 0–1 range. The initializer matches the default interval of 5 (20
        /// steps), and OnEnable recomputes it from roundingInterval, so an interval of 10 gives 10
        /// steps.
        /// </summary>
        private float roundingFactor = 100 / 5;

        /// <summary>
        /// Last chosen level on a 0–1 scale; movie textures receive it multiplied by 100.
        /// </summary>
        private float nowVolume = 0.75f;
        /// <summary>
        /// Only the mute button toggle changes this; slider handlers and network messages leave it
        /// unchanged.
        /// </summary>
        private bool isMute = false;

        private MonitorController monitorController;
        private MovieVolumeView movieVolumeView;
        
        protected override void SetMenuView(MenuView view)
        {
            movieVolumeView = view as MovieVolumeView;
        }

        protected override void CreateMenuModel()
        {
        }

        public void OnMuteBtnClicked()
        {
            Debug.Log("OnMuteBtnClicked");
            var movieTexture = ManagerComponent<JalveVik.MovieTextureManager>.Instance
                .Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            // Toggling keeps nowVolume, so unmuting restores the last level rather than zero.
            isMute = !isMute;
            var volume = isMute ? 0f : nowVolume;

            if (movieTexture != null)
            {
                movieTexture.SetMute(isMute);
                // The texture takes volume on a 0–100 scale, so 0.75 becomes 75.
                movieTexture.SetVolume(volume * 100f);
            }

            volumeSlider.Set01Value(volume);
            
            // Other players receive the effective level, which is 0 while muted.
            if (VRMeetingMultiplayerManager.instance != null)
                VRMeetingMultiplayerManager.instance.SendSetMovieVolumeMessage(volume);
        }


        private void OnEnable()
        {
            roundingFactor = 100 / roundingInterval;
            EventBus.StartListeningEvent<MovieTextureCreatedEvent>(OnMovieTextureCreated);
            EventBus.StartListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
            EventBus.StartListeningEvent<VRMeetingMultiplayerSetMovieVolumeEvent>(OnSetMovieVolume);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<MonitorOpenCompleteEvent>(OnMonitorOpenComplete);
            EventBus.StartListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);

            volumeSlider.OnEnableCallback += OnVolumeSliderEnabled;
            volumeSlider.ValueChangedCallback += OnVolumeSliderChanged;
            volumeSlider.ValueChangeEndCallback += OnVolumeSliderChangeEnd;
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MovieTextureCreatedEvent>(OnMovieTextureCreated);
            EventBus.StopListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSetMovieVolumeEvent>(OnSetMovieVolume);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<MonitorOpenCompleteEvent>(OnMonitorOpenComplete);
            EventBus.StopListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);

            volumeSlider.OnEnableCallback -= OnVolumeSliderEnabled;
            volumeSlider.ValueChangedCallback -= OnVolumeSliderChanged;
            volumeSlider.ValueChangeEndCallback -= OnVolumeSliderChangeEnd;
        }

        private void OnMovieTextureCreated(MovieTextureCreatedEvent theEvent)
        {
            if (theEvent.key != JalveVik.MovieTextureDefRestricted.BigScreen)
            {
                return;
            }

            if (theEvent.movieTexture != null)
            {
                theEvent.movieTexture.SetVolume(nowVolume * 100f);
                // A newly created texture gets the stored level at once, and after its first frame
                // OnRenderFirstFrame resyncs the slider and buttons.
                theEvent.movieTexture.addRenderFirstFrameEvent(OnRenderFirstFrame);
            }
        }

        private void OnMovieTextureDestroyed(MovieTextureDestoryedEvent theEvent)
        {
            if (theEvent.key != JalveVik.MovieTextureDefRestricted.BigScreen)
            {
                return;
            }

            if (theEvent.movieTexture != null)
            {
                // Removes the same handler that was added on creation, so a destroyed texture
                // keeps no callback into this menu.
                theEvent.movieTexture.removeRenderFirstFrameEvent(OnRenderFirstFrame);
            }
        }

        private void OnVolumeSliderEnabled()
        {
            Debug.Log("MovieVolumeController::OnVolumeSliderEnabled");
            // While muted the slider shows zero, even though nowVolume still holds the level to
            // restore.
            if (isMute)
            {
                volumeSlider.Set01Value(0f);
                UpdateMuteStatus(0f);
                return;
            }

            Debug.Log("Movie Volume on Slider Enabled: " + nowVolume);
            volumeSlider.Set01Value(nowVolume);
            UpdateMuteStatus(nowVolume);
        }

        private void OnVolumeSliderChanged(float volume01)
        {
            // Round to interval.
            var roundedVolume01 = Mathf.Round(volume01 * roundingFactor) / roundingFactor;
            // With a factor of 20, an input of 0.83 becomes 16.6, rounds to 17 and divides back to
            // 0.85, so the movie plays at 85.
            var movieTexture = ManagerComponent<JalveVik.MovieTextureManager>.Instance
                .Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            if (movieTexture != null)
            {
                movieTexture.SetVolume(roundedVolume01 * 100f);
            }

            UpdateMuteStatus(roundedVolume01);
            // nowVolume keeps the raw, unrounded slider value; the rounded value goes only to the
            // texture and the buttons.
            nowVolume = volume01;
        }

        private void OnVolumeSliderChangeEnd(float volume01)
        {
            // Uses the same rounding as OnVolumeSliderChanged, so the broadcast level equals what
            // this client plays.
            var roundedVolume01 = Mathf.Round(volume01 * roundingFactor) / roundingFactor;

            if (VRMeetingMultiplayerManager.instance != null)
                VRMeetingMultiplayerManager.instance.SendSetMovieVolumeMessage(roundedVolume01);

            // A rounded zero is still sent but not stored here, so nowVolume stays whatever the
            // last drag update wrote.
            if (roundedVolume01 > 0)
            {
                nowVolume = roundedVolume01;
            }
        }

        private void OnSetMovieVolume(VRMeetingMultiplayerSetMovieVolumeEvent theEvent)
        {
            // Stored before any status check, so a level received while the monitor is folded is
            // still used when it opens.
            nowVolume = theEvent.movie01Volume;
            Debug.Log($"VRMeetingMultiplayerSetMovieVolumeEvent {nowVolume}");
            if (monitorController == null)
            {
                // Looked up among the parents on the first message and cached for later calls.
                monitorController = GetComponentInParent<MonitorController>();
                if (monitorController == null)
                {
                    Debug.LogError("MonitorController not found");
                    return;
                }
            }

            var movieTexture = ManagerComponent<JalveVik.MovieTextureManager>.Instance
                .Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            
            // Only these three statuses count as the screen being out. Any other status silences
            // the texture and shows the mute button, while nowVolume keeps the received level.
            if (monitorController.CurStatus == MonitorController.Status.UnFold ||
                monitorController.CurStatus == MonitorController.Status.Arm_RC30_Raise ||
                monitorController.CurStatus == MonitorController.Status.Arm_Turn_RC30)
            {
                Debug.Log("UnFold SetVolume");
                if (movieTexture != null)
                {
                    movieTexture.SetVolume(nowVolume * 100f);
                }
                UpdateMuteStatus(nowVolume);
            }
            else
            {
                Debug.Log("Not UnFold SetVolume 0.0");
                if (movieTexture != null)
                {
                    movieTexture.SetVolume(0f);
                }
                UpdateMuteStatus(0f);
            }
        }

        private void OnMonitorOpenComplete(MonitorOpenCompleteEvent theEvent)
        {
            Debug.Log($"OnMonitorOpenComplete {nowVolume}");
            // Restores the slider and buttons to the stored level, and only the presenter
            // rebroadcasts it so all players match.
            volumeSlider.Set01Value(nowVolume);
            UpdateMuteStatus(nowVolume);
            if (screenControlMenuController.IsPresenterMe())
            {
                VRMeetingMultiplayerManager.instance.SendSetMovieVolumeMessage(nowVolume);
            }
        }

        private void OnMonitorCloseStart(MonitorCloseStartEvent theEvent)
        {
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            // Only the presenter sends, so a newcomer gets one volume message rather than one from
            // every player.
            if (screenControlMenuController.IsPresenterMe())
            {
                SendCurrentVolumeMsg();
            }
        }

        private void SendCurrentVolumeMsg()
        {
            if (VRMeetingMultiplayerManager.instance != null)
            {
                Debug.Log($"SendSetMovieVolumeMessage {nowVolume}");
                VRMeetingMultiplayerManager.instance.SendSetMovieVolumeMessage(nowVolume);
            }
        }

        private void UpdateMuteStatus(float volume01)
        {
            // Zero or below counts as muted; exactly one of the two buttons is active at a time.
            var mute = volume01 <= 0f;
            btnMute.SetActive(mute);
            btnSpeaker.SetActive(!mute);
        }

        private void OnRenderFirstFrame()
        {
            Debug.Log("MovieVolumeController::OnRenderFirstFrame");
            // Reuses the slider-enable path to refresh the slider and buttons from nowVolume or
            // the mute state; it does not set the texture volume.
            OnVolumeSliderEnabled();
        }
    }
}
