/*
 * Drives the movie content window's menu: play and pause swaps, mute swaps, the volume and seek
 * sliders, the current-time and duration labels, and the error panel over the movie plane.
 * SetDuration sets the seek slider's range and decides from the duration whether times include
 * hours. SetCurrentPlayTime and the seek hint requested by the slider handler reuse that choice,
 * so SetDuration should run before them.
 */
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.Panel;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using SelteRen;
using VRMeeting.SyncUiObj;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowMovMenuView : PDSContentWindowBaseMenuView
    {
        [SerializeField] private InteractButton playBtn;
        [SerializeField] private InteractButton pauseBtn;
        [SerializeField] private InteractButton audioBtn;
        [SerializeField] private InteractButton audioMuteBtn;
        [SerializeField] private Slider slider;
        [SerializeField] private Slider playTimeSlider;

        [SerializeField] private GameObject moviePlane;
        [SerializeField] private Renderer moviePlaneRenderer;
        [SerializeField] private Texture2D blackTexture;

        [SerializeField] private GameObject videoErrorObj;
        [SerializeField] private TextMeshProUGUI videoErrorTitleText;
        [SerializeField] private TextMeshProUGUI videoErrorMsgText;

        private TextMeshProUGUI durationText;
        [SerializeField] private TextMeshProUGUI textDuration;
        [SerializeField] private TextMeshProUGUI textCurrentTime;

        [SerializeField] private VRMeetingUGUICurvedSliderColliderHandler playTimeSliderHandler;
        private const string noHourformat = "mm':'ss";
        private const string hourFormat = "hh':'mm':'ss";
        private bool isShowHours = false;

        private void Awake()
        {
            // Subscribed once in Awake so hints shown by the seek slider handler use the same time
            // format as the labels.
            playTimeSliderHandler.HintValueChanged += OnHintValueChanged;
        }

        public GameObject MoviePlane { get { return moviePlane; } }

        public bool IsMoviePlaneMaterialNoTexture()
        {
            return (moviePlaneRenderer.material.mainTexture == null);
        }

        /// <summary>
        /// Only State.Start shows the pause button; every other state shows the play button.
        /// </summary>
        public void SetBtnState(JalveVik.MovieTexture.State state)
        {
            if (state == JalveVik.MovieTexture.State.Start)
            {
                playBtn.gameObject.SetActive(false);
                pauseBtn.gameObject.SetActive(true);
            }
            else
            {
                playBtn.gameObject.SetActive(true);
                pauseBtn.gameObject.SetActive(false);
            }
        }

        public void SetPlayPauseBtnStateEnable(JalveVik.MovieTexture.State state)
        {
            playBtn.SetBtnEnable(true);
            pauseBtn.SetBtnEnable(true);
            SetBtnState(state);
        }

        /// <summary>
        /// Disables both buttons but leaves which one is visible unchanged.
        /// </summary>
        public void SetPlayPauseBtnStateDisable()
        {
            playBtn.SetBtnEnable(false);
            pauseBtn.SetBtnEnable(false);

        }

        public void SetBlackTextureToMovieObj()
        {
            moviePlaneRenderer.material.mainTexture = blackTexture;
        }

        public void ShowVideoStopped(bool bShow)
        {
            Debug.Log("ShowVideoStopped:" + bShow.ToString());
            videoErrorObj.SetActive(bShow);
        }

        public void ShowVideoErrorPanel(bool bShow)
        {
            videoErrorObj.SetActive(bShow);
        }

        /// <summary>
        /// Each label is hidden, given its text, rebuilt and shown again, so the new text is laid
        /// out before the panel appears; the labels are reactivated even when bShow is false, since
        /// only the panel object follows bShow.
        /// </summary>
        public void ShowVideoErrorPanel(bool bShow, string errorTitle, string errorMsg)
        {
            Debug.Log("ShowVideoStopped:" + bShow.ToString());
            videoErrorTitleText.gameObject.SetActive(false);
            videoErrorTitleText.text = errorTitle;
            videoErrorTitleText.ForceMeshUpdate();
            videoErrorTitleText.gameObject.SetActive(true);

            videoErrorMsgText.gameObject.SetActive(false);
            videoErrorMsgText.text = errorMsg;
            videoErrorMsgText.ForceMeshUpdate();
            videoErrorMsgText.gameObject.SetActive(true);

            videoErrorObj.SetActive(bShow);
        }

        /// <summary>
        /// Uses a fixed minutes-and-seconds pattern and does not consult isShowHours, unlike
        /// SetCurrentPlayTime.
        /// </summary>
        public void SetDurationText(System.TimeSpan currentTime, System.TimeSpan duration)
        {
            textCurrentTime.text = currentTime.ToString(@"mm\:ss");
            textDuration.text = duration.ToString(@"mm\:ss");
        }

        /// <summary>
        /// Sets the seek slider's range and picks the time format from the duration's hours
        /// component. Example: 3725 s is 1:02:05, so hours are shown and the label reads 01:02:05;
        /// 600 s reads 10:00. The int cast drops any fractional second.
        /// </summary>
        public void SetDuration(float durationInSec)
        {
            playTimeSlider.maxValue = durationInSec;

            TimeSpan ts = TimeSpan.FromSeconds(durationInSec);

            isShowHours = false;
            if (ts.Hours >= 1)
            {
                isShowHours = true;
            }
            textDuration.text = SecToTimeFormat((int)durationInSec, isShowHours);
        }

        /// <summary>
        /// Reuses the format chosen by the last SetDuration call; passing updateTimeSlider as false
        /// updates only the label and leaves the slider where it is.
        /// </summary>
        public void SetCurrentPlayTime(float playTimeInSec, bool updateTimeSlider = true)
        {
            if (updateTimeSlider)
                playTimeSlider.value = playTimeInSec;
            textCurrentTime.text = SecToTimeFormat((int)playTimeInSec, isShowHours);
        }

        public float GetCurrentPlayTime()
        {
            return playTimeSlider.value;
        }

        public void SetMute(bool isMute)
        {
            audioBtn.gameObject.SetActive(!isMute);
            audioMuteBtn.gameObject.SetActive(isMute);
        }

        public void SetAudioVolume(float volume)
        {
            slider.value = volume;
        }

        private void OnHintValueChanged(object obj, VRMeetingUGUICurvedSliderColliderHandler.HintValueChangedEventArgs args)
        {
            // Hints are formatted only while the seek slider is active in the hierarchy.
            if (!playTimeSlider.gameObject.activeInHierarchy)
                return;

            // Truncates to whole seconds; for example 65.9 becomes 65 and shows as 01:05.
            var sec = (int)args.sliderValue;
            args.HitText.text = SecToTimeFormat(sec, isShowHours);
        }

        /// <summary>
        /// Both formats are TimeSpan custom patterns in which hh is the hours component and the
        /// quoted colons are literal.
        /// </summary>
        private string SecToTimeFormat(int sec, bool showHour)
        {
            TimeSpan ts = TimeSpan.FromSeconds(sec);
            if (showHour)
            {
                return ts.ToString(hourFormat);
            }
            else
            {
                return ts.ToString(noHourformat);
            }
        }
    }
}
