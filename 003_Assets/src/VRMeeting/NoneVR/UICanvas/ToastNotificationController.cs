/*
 * Manages toast notifications through a view. The self-mute toast is shown and hidden on request
 * with no timer. Each of the six host toasts has its own countdown, which is reset to five seconds
 * whenever that toast is shown. Update decrements each active countdown by the frame time and
 * hides its toast when it reaches zero. Lock and unlock variants share one toast slot, and the
 * text is chosen by a boolean flag. The self-mute and microphone-lock toasts are kept exclusive,
 * and text is re-localized on enable and whenever the language setting changes.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Events.PDS;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ToastNotificationController : MenuController
    {
        /// <summary>
        /// Identifies the toast slots in the view. selfMute is the only slot without a countdown
        /// timer.
        /// </summary>
        public enum ToastNotify
        {
            selfMute,
            HostMicrophoneLock,
            HostTeleportLock,
            HostLockToSeat,
            HostMeetingMinutes,
            HostLockShare,
            HostLockEmoji
        }

        /// <summary>
        /// Seconds each host toast stays up after being shown.
        /// </summary>
        private readonly float NOTIFY_DISPLAY_DURATION = 5f;

        /// <summary>
        /// A value above zero means the countdown is running. Zero or below means it is idle.
        /// </summary>
        private float hostMicrophoneLockTimer = 0f;
        private float hostTeleportLockTimer = 0f;
        private float hostLockSeatTimer = 0f;
        private float hostMeetingMinutesTimer = 0f;
        private float hostLockShareTimer = 0f;
        private float hostLockEmojiTimer = 0f;

        private ToastNotificationView toastNotificationView = null;

        protected override void SetMenuView(MenuView view)
        {
            toastNotificationView = view as ToastNotificationView;
        }

        protected override void CreateMenuModel()
        {
        }

        void OnEnable()
        {
            toastNotificationView.ChangeLanguage();
            // On enable the self-mute text is set to its true variant, before any host lock has
            // changed it.
            toastNotificationView.UpdateNotifyText(ToastNotify.selfMute, true);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        void Update()
        {
            HandleDialogTimer();
        }

        /// <summary>
        /// Each timer is checked for being positive before decrementing, so the hide fires once.
        /// For example, 0.01 minus a 0.016 frame gives -0.006, the toast hides, and the timer then
        /// stays idle until the next display resets it to 5.
        /// </summary>
        private void HandleDialogTimer()
        {
            if (hostMicrophoneLockTimer > 0)
            {
                hostMicrophoneLockTimer -= Time.deltaTime;
                if (hostMicrophoneLockTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostMicrophoneLock, false);
                }
            }
            if (hostTeleportLockTimer > 0)
            {
                hostTeleportLockTimer -= Time.deltaTime;
                if (hostTeleportLockTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostTeleportLock, false);
                }
            }
            if (hostLockSeatTimer > 0)
            {
                hostLockSeatTimer -= Time.deltaTime;
                if (hostLockSeatTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostLockToSeat, false);
                }
            }

            if (hostMeetingMinutesTimer > 0)
            {
                hostMeetingMinutesTimer -= Time.deltaTime;
                if (hostMeetingMinutesTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostMeetingMinutes, false);
                }
            }

            if (hostLockShareTimer > 0)
            {
                hostLockShareTimer -= Time.deltaTime;
                if (hostLockShareTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostLockShare, false);
                }
            }

            if (hostLockEmojiTimer > 0)
            {
                hostLockEmojiTimer -= Time.deltaTime;
                if (hostLockEmojiTimer <= 0)
                {
                    SetNotifyVisible(ToastNotify.HostLockEmoji, false);
                }
            }
        }

        public void DisplaySelfMuteNotification()
        {
            // Self-mute stays hidden while the host microphone-lock toast is showing.
            if (toastNotificationView.IsNotifyVisible(ToastNotify.HostMicrophoneLock))
            {
                return;
            }

            SetNotifyVisible(ToastNotify.selfMute, true);
        }

        public void HideSelfMuteNotification()
        {
            SetNotifyVisible(ToastNotify.selfMute, false);
        }

        public void DisplayHostMicrophoneLockNotification()
        {
            // The microphone-lock toast replaces any visible self-mute toast.
            if (toastNotificationView.IsNotifyVisible(ToastNotify.selfMute))
            {
                HideSelfMuteNotification();
            }

            hostMicrophoneLockTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostMicrophoneLock, true);
            // The self-mute wording follows the host lock state, so a later self-mute toast
            // reflects whether the microphone is locked.
            toastNotificationView.UpdateSelfMuteText(true);
            SetNotifyVisible(ToastNotify.HostMicrophoneLock, true);
        }

        public void DisplayHostMicrophoneUnlockNotification()
        {
            // Sets the unlock text and resets the self-mute wording, then hides the toast at once.
            // The reset timer only produces another hide when it expires.
            hostMicrophoneLockTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostMicrophoneLock, false);
            toastNotificationView.UpdateSelfMuteText(false);
            SetNotifyVisible(ToastNotify.HostMicrophoneLock, false);
        }

        public void DisplayHostTeleportLockNotification()
        {
            hostTeleportLockTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostTeleportLock, true);
            SetNotifyVisible(ToastNotify.HostTeleportLock, true);
        }
        public void DisplayHostTeleportUnlockNotification()
        {
            // Unlock reuses the teleport slot with unlock text and shows it for the full five
            // seconds, the same as lock.
            hostTeleportLockTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostTeleportLock, false);
            SetNotifyVisible(ToastNotify.HostTeleportLock, true);
        }

        public void DisplayHostLockToSeatNotification()
        {
            hostLockSeatTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockToSeat, true);
            SetNotifyVisible(ToastNotify.HostLockToSeat, true);
        }

        public void DisplayHostUnlockSeatNotification()
        {
            // Seat unlock shares the lock-to-seat slot and timer, differing only in the text flag.
            hostLockSeatTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockToSeat, false);
            SetNotifyVisible(ToastNotify.HostLockToSeat, true);
        }

        public void DisplayHostStartMeetingMinutesNotification()
        {
            hostMeetingMinutesTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostMeetingMinutes, true);
            SetNotifyVisible(ToastNotify.HostMeetingMinutes, true);
        }

        public void DisplayHostStopMeetingMinutesNotification()
        {
            // Stopping meeting minutes also shows the toast for five seconds, with the stop text.
            hostMeetingMinutesTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostMeetingMinutes, false);
            SetNotifyVisible(ToastNotify.HostMeetingMinutes, true);
        }

        public void DisplayHostLockShareNotification()
        {
            hostLockShareTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockShare, true);
            SetNotifyVisible(ToastNotify.HostLockShare, true);
        }

        public void DisplayHostUnlockShareNotification()
        {
            // Share unlock shows the share slot with unlock text and restarts its countdown.
            hostLockShareTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockShare, false);
            SetNotifyVisible(ToastNotify.HostLockShare, true);
        }

        public void DisplayHostLockEmojiNotification()
        {
            hostLockEmojiTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockEmoji, true);
            SetNotifyVisible(ToastNotify.HostLockEmoji, true);
        }

        public void DisplayHostUnlockEmojiNotification()
        {
            // Emoji unlock shows the emoji slot with unlock text and restarts its countdown.
            hostLockEmojiTimer = NOTIFY_DISPLAY_DURATION;
            toastNotificationView.UpdateNotifyText(ToastNotify.HostLockEmoji, false);
            SetNotifyVisible(ToastNotify.HostLockEmoji, true);
        }

        public void HideAllNotify()
        {
            // Only visibility is cleared. Running timers keep counting and issue another hide for
            // their slot when they expire.
            SetNotifyVisible(ToastNotify.selfMute, false);
            SetNotifyVisible(ToastNotify.HostMicrophoneLock, false);
            SetNotifyVisible(ToastNotify.HostTeleportLock, false);
            SetNotifyVisible(ToastNotify.HostLockToSeat, false);
            SetNotifyVisible(ToastNotify.HostMeetingMinutes, false);
            SetNotifyVisible(ToastNotify.HostLockShare, false);
            SetNotifyVisible(ToastNotify.HostLockEmoji, false); 
        }

        private void SetNotifyVisible(ToastNotify notify, bool isVisible)
        {
            // Every visibility change in this controller passes through here to the view.
            toastNotificationView.SetNotifyVisible(notify, isVisible);
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            // Reacts only to the language setting, and only while a view is attached.
            if (theEvent.settingItemId == SettingsItemId.Language &&
                toastNotificationView != null)
            {
                Debug.Log($"[ToastNotificationController::OnPDSSettingsChangedEvent] Language change:{(string)theEvent.newSettingValue}");
                toastNotificationView.ChangeLanguage();
            }
        }
    }
}
