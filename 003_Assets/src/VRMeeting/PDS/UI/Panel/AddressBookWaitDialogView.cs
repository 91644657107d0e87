/*
 * Holds the text and button references of the wait dialog and applies what
 * AddressBookWaitDialogController sends. Each setter skips its update when its serialized
 * reference is unassigned. An unassigned field therefore leaves that part of the dialog unchanged
 * instead of throwing.
 */
using UnityEngine;
using SmartLocalization;
using VRMeeting.Menu;
using TMPro;
using System;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookWaitDialogView: MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI messageText;
        [SerializeField] private TextMeshProUGUI confirmButtonText;
        [SerializeField] private TextMeshProUGUI cancelButtonText;
        [SerializeField] private TextMeshProUGUI countdownText;
        /// <summary>
        /// Shown or hidden as a whole GameObject, unlike the text fields, which only receive new
        /// text.
        /// </summary>
        [SerializeField] private GameObject cancelButton;

        public void ChangeLanguage()
        {

        }

        public void SetTitle(string title)
        {
            if (titleText != null)
            {
                titleText.text = title;
            }
        }

        public void SetMessage(string message)
        {
            if (messageText != null)
            {
                messageText.text = message;
            }
        }

        public void SetConfirmButtonText(string buttonText)
        {
            if (confirmButtonText != null)
            {
                confirmButtonText.text = buttonText;
            }
        }

        public void SetCancelButtonText(string buttonText)
        {
            if (cancelButtonText != null)
            {
                cancelButtonText.text = buttonText;
            }
        }

        public void EnableCancelButton(bool enable)
        {
            if (cancelButton != null)
            {
                cancelButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Toggles the countdown label's GameObject; SetCountdownTime still updates the label's
        /// text while it is hidden.
        /// </summary>
        public void EnableCountdown(bool enable)
        {
            if (countdownText != null)
            {
                countdownText.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Accepts 0 to 5999 seconds; anything outside that range is logged and leaves the text as
        /// it was. The value is shown as two-digit minutes and seconds taken from a TimeSpan, so
        /// 125 seconds gives 02:05 and 0 gives 00:00.
        /// </summary>
        public void SetCountdownTime(int seconds)
        {
            if (seconds > 5999 || seconds < 0)
            {
                Debug.LogError("[AddressBookWaitDialogView][SetCountdownTime] Invalid seconds.");
                return;
            }

            if (countdownText != null)
            {
                TimeSpan time = TimeSpan.FromSeconds(seconds);
                string format = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                countdownText.text = format;
            }
        }
    }
}
