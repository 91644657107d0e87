/*
 * Switches the presentation content window's menu between video and image modes and mirrors mute
 * and volume state onto its buttons and slider. ShowVideo and ShowImage toggle the movie plane and
 * volume bar together, so the volume bar is visible only in video mode.
 */
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.Panel;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowPptMenuView : PDSContentWindowBaseMenuView
    {
        [SerializeField] private GameObject moviePlane;
        [SerializeField] private GameObject volumeBarObj;
        [SerializeField] private GameObject audioBtn;
        [SerializeField] private GameObject audioMuteBtn;
        [SerializeField] private Slider slider;

        public GameObject MoviePlane
        {
            get
            {
                return moviePlane;
            }
        }

        public void ShowVideo()
        {
            moviePlane?.SetActive(true);
            volumeBarObj?.SetActive(true);
        }

        public void ShowImage()
        {
            moviePlane?.SetActive(false);
            volumeBarObj?.SetActive(false);
        }

        public void SetMute(bool isMute)
        {
            audioBtn.gameObject.SetActive(!isMute);
            audioMuteBtn.gameObject.SetActive(isMute);
        }

        /// <summary>
        /// The int volume is assigned to the slider as a float, and Slider clamps it to its minimum
        /// and maximum.
        /// </summary>
        public void SetAudioVolume(int volume)
        {
            slider.value = volume;
        }
    }
}
