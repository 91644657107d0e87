/*
 * Shows and hides the in-room toast dialogs, one for each ToastNotificationController.ToastNotify
 * value, and fills their labels with localized text. ChangeLanguage loads every message into
 * string fields. UpdateNotifyText and UpdateSelfMuteText copy the right one into a label, choosing
 * between a pair of messages by a flag. SetNotifyVisible moves a newly shown dialog to the front
 * of its sibling order, activates it and widens it to fit its label, so a label's text should be
 * set before its dialog is shown. IsNotifyVisible reports a dialog's own active flag.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ToastNotificationView : VRMeeting.Menu.MenuView
    {
        /// <summary>
        /// Root object of each toast; every ToastNotify case in SetNotifyVisible and
        /// IsNotifyVisible maps to exactly one of these fields.
        /// </summary>
        [SerializeField] private GameObject selfMuteDialog;
        [SerializeField] private GameObject hostMicrophoneLockDialog;
        [SerializeField] private GameObject hostTeleportLockDialog;
        [SerializeField] private GameObject hostLockToSeatDialog;
        [SerializeField] private GameObject hostMeetingMinutesDialog;
        [SerializeField] private GameObject hostLockShareDialog;
        [SerializeField] private GameObject hostLockEmojiDialog;

        /// <summary>
        /// Label inside each matching dialog; UpdateRectToFitText gives a label and its dialog the
        /// same size.
        /// </summary>
        [SerializeField] private TextMeshProUGUI selfMuteTextUGUI;
        [SerializeField] private TextMeshProUGUI hostMicrophoneLockTextUGUI;
        [SerializeField] private TextMeshProUGUI hostTeleportLockTextUGUI;
        [SerializeField] private TextMeshProUGUI hostLockToSeatTextUGUI;
        [SerializeField] private TextMeshProUGUI hostMeetingMinutesTextUGUI;
        [SerializeField] private TextMeshProUGUI hostLockShareTextUGUI;
        [SerializeField] private TextMeshProUGUI hostLockEmojiTextUGUI;

        // Localized Text
        private string selfMuteText = "";
        /// <summary>
        /// Each host toast has a pair of strings, the first used when UpdateNotifyText gets true
        /// and the second when it gets false; all of them stay empty until ChangeLanguage runs.
        /// </summary>
        private string microphoneLockText = "";
        private string microphoneUnlockText = "";
        private string teleportLockText = "";
        private string teleportUnlockText = "";
        private string seatLockText = "";
        private string seatUnlockText = "";
        private string startMeetingMinutesText = "";
        private string stopMeetingMinutesText = "";
        private string shareLockText = "";
        private string shareUnlockText = "";
        private string emojiLockText = "";
        private string emojiUnlockText = "";

        /// <summary>
        /// Reloads every message for the current language but writes only the self-mute label; the
        /// other labels keep their previous text until UpdateNotifyText is called for them again.
        /// </summary>
        public void ChangeLanguage()
        {
            selfMuteText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_Mute");
            microphoneLockText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_MicrophoneLock");
            microphoneUnlockText = LanguageManager.Instance.GetTextValue($"");
            teleportLockText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_TeleportLock");
            teleportUnlockText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_TeleportUnLock");
            seatLockText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_HostLockToSeat");
            seatUnlockText = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_ToastNotification_HostUnlockToSeat");
            startMeetingMinutesText = LanguageManager.Instance.GetTextValue("STRING_Notification_MeetingMinutesStartRecording");
            stopMeetingMinutesText = LanguageManager.Instance.GetTextValue("STRING_Notification_MeetingMinutesStopRecording");
            shareLockText = LanguageManager.Instance.GetTextValue("STRING_Notification_LockSharing");
            shareUnlockText = LanguageManager.Instance.GetTextValue("STRING_Notification_UnlockSharing");
            emojiLockText = LanguageManager.Instance.GetTextValue("STRING_Notification_LockEmoji");
            emojiUnlockText = LanguageManager.Instance.GetTextValue("STRING_Notification_UnlockEmoji");
            selfMuteTextUGUI.text = selfMuteText;
        }

        /// <summary>
        /// Lets the self-mute toast carry the host microphone-lock message instead: true shows
        /// microphoneLockText, while false or no argument shows the plain self-mute text.
        /// </summary>
        public void UpdateSelfMuteText(bool isHostLockMic = false)
        {
            selfMuteTextUGUI.text = isHostLockMic ? microphoneLockText : selfMuteText;
        }

        /// <summary>
        /// Writes one toast label without changing its visibility. For host toasts the flag picks
        /// the lock or start text when true and the unlock or stop text when false. For selfMute
        /// the flag is ignored and the label is reset to the self-mute text, undoing
        /// UpdateSelfMuteText(true). Enum values without a case change nothing.
        /// </summary>
        public void UpdateNotifyText(ToastNotificationController.ToastNotify notify, bool value)
        {
            switch (notify)
            {
                case ToastNotificationController.ToastNotify.selfMute:
                    selfMuteTextUGUI.text = selfMuteText;
                    break;
                case ToastNotificationController.ToastNotify.HostMicrophoneLock:
                    hostMicrophoneLockTextUGUI.text = value ? microphoneLockText : microphoneUnlockText;
                    break;
                case ToastNotificationController.ToastNotify.HostTeleportLock:
                    hostTeleportLockTextUGUI.text = value ? teleportLockText : teleportUnlockText;
                    break;
                case ToastNotificationController.ToastNotify.HostLockToSeat:
                    hostLockToSeatTextUGUI.text = value ? seatLockText : seatUnlockText;
                    break;
                case ToastNotificationController.ToastNotify.HostMeetingMinutes:
                    hostMeetingMinutesTextUGUI.text = value ? startMeetingMinutesText : stopMeetingMinutesText;
                    break;
                case ToastNotificationController.ToastNotify.HostLockShare:
                    hostLockShareTextUGUI.text = value ? shareLockText : shareUnlockText;
                    break;
                case ToastNotificationController.ToastNotify.HostLockEmoji:
                    hostLockEmojiTextUGUI.text = value ? emojiLockText : emojiUnlockText;
                    break;
            }
        }

        /// <summary>
        /// Shows or hides one toast. Showing runs three steps in order: move the dialog to first
        /// sibling while it is still inactive, activate it, then resize it to the label's current
        /// preferred width. Hiding only deactivates, leaving sibling order and size as they were.
        /// </summary>
        public void SetNotifyVisible(ToastNotificationController.ToastNotify notify, bool isVisible)
        {
            switch (notify)
            {
                case ToastNotificationController.ToastNotify.selfMute:

                    if (isVisible)
                    {
                        // SetAsFirstChild only moves inactive objects, so it must come before
                        // activation; a toast that is already showing keeps its place, while a
                        // newly shown one goes first.
                        SetAsFirstChild(selfMuteDialog);
                        SetGameObjectActive(selfMuteDialog, true);
                        // Resizing reads the label's text as it is now, so a later text change
                        // leaves the width stale until SetNotifyVisible(true) is called again.
                        UpdateRectToFitText(selfMuteDialog, selfMuteTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(selfMuteDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostMicrophoneLock:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostMicrophoneLockDialog);
                        SetGameObjectActive(hostMicrophoneLockDialog, true);
                        UpdateRectToFitText(hostMicrophoneLockDialog, hostMicrophoneLockTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostMicrophoneLockDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostTeleportLock:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostTeleportLockDialog);
                        SetGameObjectActive(hostTeleportLockDialog, true);
                        UpdateRectToFitText(hostTeleportLockDialog, hostTeleportLockTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostTeleportLockDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostLockToSeat:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostLockToSeatDialog);
                        SetGameObjectActive(hostLockToSeatDialog, true);
                        UpdateRectToFitText(hostLockToSeatDialog, hostLockToSeatTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostLockToSeatDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostMeetingMinutes:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostMeetingMinutesDialog);
                        SetGameObjectActive(hostMeetingMinutesDialog, true);
                        UpdateRectToFitText(hostMeetingMinutesDialog, hostMeetingMinutesTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostMeetingMinutesDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostLockShare:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostLockShareDialog);
                        SetGameObjectActive(hostLockShareDialog, true);
                        UpdateRectToFitText(hostLockShareDialog, hostLockShareTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostLockShareDialog, false);
                    }
                    break;
                case ToastNotificationController.ToastNotify.HostLockEmoji:
                    if (isVisible)
                    {
                        SetAsFirstChild(hostLockEmojiDialog);
                        SetGameObjectActive(hostLockEmojiDialog, true);
                        UpdateRectToFitText(hostLockEmojiDialog, hostLockEmojiTextUGUI);
                    }
                    else
                    {
                        SetGameObjectActive(hostLockEmojiDialog, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the matching dialog's activeSelf; each line overwrites the result only when its
        /// enum case matches, so an unmatched value returns false. activeSelf is read directly
        /// here, so the matching dialog field must be assigned.
        /// </summary>
        public bool IsNotifyVisible(ToastNotificationController.ToastNotify notify)
        {
            bool isVisible = false;
            isVisible = notify == ToastNotificationController.ToastNotify.selfMute ? selfMuteDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostMicrophoneLock ? hostMicrophoneLockDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostTeleportLock ? hostTeleportLockDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostLockToSeat ? hostLockToSeatDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostMeetingMinutes ? hostMeetingMinutesDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostLockShare ? hostLockShareDialog.activeSelf : isVisible;
            isVisible = notify == ToastNotificationController.ToastNotify.HostLockEmoji ? hostLockEmojiDialog.activeSelf : isVisible;
            return isVisible;
        }

        /// <summary>
        /// Gives both the dialog and its label the label's preferred width plus 40 and the label's
        /// current height. For example, a preferred width of 200 and a height of 30 give both rects
        /// 240 by 30. Does nothing if either argument is null.
        /// </summary>
        private void UpdateRectToFitText(UnityEngine.GameObject obj, TextMeshProUGUI textUgui)
        {
            if (obj != null && textUgui != null)
            {
                Vector2 sizeDelta = new Vector2(textUgui.preferredWidth + 40, textUgui.GetComponent<RectTransform>().sizeDelta.y);
                obj.GetComponent<RectTransform>().sizeDelta = sizeDelta;
                textUgui.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// Moves the object to index 0 among its siblings only while it is inactive; null or
        /// already active objects are left in place.
        /// </summary>
        private void SetAsFirstChild(GameObject obj)
        {
            if (obj != null)
            {
                if (!obj.activeSelf)
                {
                    obj.transform.SetAsFirstSibling();
                }
            }
        }

        /// <summary>
        /// Calls SetActive only when the requested state differs from activeSelf; a null object is
        /// ignored.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }
    }
}
