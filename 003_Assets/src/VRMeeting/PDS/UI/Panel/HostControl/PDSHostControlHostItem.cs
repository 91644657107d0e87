/*
 * Draws one participant row of the host-control list for a host viewer, the host's own row
 * included, and turns clicks on its lock buttons and user icon into host-control commands. Awake
 * gathers the child lock buttons and routes their clicks to OnLockBtnClick. That handler flips the
 * lock look for the clicked command, then reports the user id, the command and the new value
 * through the one callback given to AddEventListener. SetupData has to run before any click or
 * name update, because those read the stored user. While enabled, the row follows voice-chat
 * events and shows its speaking icon only when the event's id matches its own user.
 */
using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.VoiceChat;
using VRMeeting.HostControl;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI.Panel.HostControl
{
    /// <summary>
    /// 和PDSHostControlItem相比 這個是給host在用的 有比較多的interact btn
    /// host control可互動的item會包含自己 所以會需要傳入自己的id
    /// </summary>
    public class PDSHostControlHostItem : ScrollableItem
    {
        [SerializeField] private TextMeshProUGUI nameText;
        
        /// <summary>
        /// Set by SetupData; SetUserSpeak returns early while it is still null.
        /// </summary>
        private User user;
        /// <summary>
        /// True for an enterprise host or a personal-office owner; fixed when SetupData runs and
        /// read by OnUserIconClick.
        /// </summary>
        private bool isHost;
        /// <summary>
        /// Changed only by SetLockEnable; while false, SetLockBtnEnable and visibility changes
        /// leave the buttons as they are.
        /// </summary>
        private bool isLockable;

        [SerializeField] private InteractButton userBtn;
        private PDSPanelHostControlLockBtn[] lockBtnArray;

        /// <summary>
        /// Holds a single listener; AddEventListener replaces any earlier one.
        /// </summary>
        private Action<string, HostControlCommand, bool> onTriggerCmdEvent;
        
        [SerializeField] private Image speakIcon;
        
        /// <summary>
        /// Voice-chat listeners exist only while the row is enabled, so a disabled row ignores
        /// speaking events.
        /// </summary>
        void OnEnable() 
        {
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
        }
        
        void OnDisable() 
        {		
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
        }

        private void Awake()
        {
            // Uses Unity's default lookup, so only lock buttons on children active at Awake are
            // collected.
            lockBtnArray = GetComponentsInChildren<PDSPanelHostControlLockBtn>();
            foreach (var lockBtn in lockBtnArray)
            {
                lockBtn.AddEventListener(OnLockBtnClick);
            }
        }

        public void SetupData(User inUser)
        {
            user = inUser;
            var isEnterpriseUser = HostControlHelper.IsEnterpriseUser(inUser);
            isHost = HostControlHelper.IsEnterpriseHost(inUser) || HostControlHelper.IsPersonalOfficeOwner(inUser);
            if (userBtn != null)
            {
                // The user icon button is shown for enterprise users only, and UpdateBtnEnable
                // skips it while hidden.
                userBtn.gameObject.SetActive(isEnterpriseUser);
            }

            // Resets the speaking icon to hidden for the newly set user.
            SetUserSpeak(user.Profile.Id, false);
            nameText.text = user.Profile.Name;
        }
        public void AddEventListener(Action<string, HostControlCommand, bool> clickEvent)
        {
            onTriggerCmdEvent = clickEvent;
        }

        public void OnUserIconClick()
        {
            var id = user.Profile.Id;
            // The flag is the inverse of isHost: a current host's row sends false and any other
            // user's row sends true; isHost itself is not changed here.
            onTriggerCmdEvent.Invoke(id, HostControlCommand.AssignCoHost, !isHost);
        }

        private void OnLockBtnClick(HostControlCommand command)
        {
            // Example: a button that is now Locked gives isLock false, so it is redrawn unlocked
            // before the callback is asked to unlock.
            var isLock = !IsLocked(command);
            SetLockBtnLocked(command, isLock);
            
            var id = user.Profile.Id;
            onTriggerCmdEvent.Invoke(id, command, isLock);
        }
        
        
        public void SetLockBtnLocked(HostControlCommand command, bool isLock)
        {
            foreach (var lockBtn in lockBtnArray)
            {
                // Only the first button with a matching command is changed.
                if (lockBtn.TriggerCommand != command) continue;
                
                lockBtn.SetLocked(isLock);
                return;
            }
        }

        public void SetLockBtnEnable(bool isEnable)
        {
            // Ignored for rows that are not lockable or not currently visible.
            if (!isLockable || !isVisible)
            {
                return;
            }
            UpdateBtnEnable(isEnable);
        }

        private void UpdateBtnEnable(bool isEnable)
        {
            foreach (var lockBtn in lockBtnArray)
            {
                lockBtn.SetEnable(isEnable);
            }

            // The activeSelf test leaves the hidden icon button of non-enterprise users untouched.
            if (userBtn != null && userBtn.gameObject.activeSelf)
            {
                userBtn.SetBtnEnable(isEnable);
                userBtn.SetColliderEnable(isEnable);
            }
        }

        public bool IsHost => isHost;

        public bool IsLocked(HostControlCommand command)
        {
            foreach (var lockBtn in lockBtnArray)
            {
                if (lockBtn.TriggerCommand != command) continue;

                return lockBtn.IsLocked;
            }

            // A command with no matching button reads as unlocked.
            return false;
        }

        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            SetUserSpeak(theEvent.playerId, true);
        }

        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            SetUserSpeak(theEvent.playerId, false);
        }

        private void SetUserSpeak(string userId, bool isSpeaking)
        {
            if (user == null || speakIcon == null)
            {
                return;
            }
            
            // Events for other players, and events that match the icon's current state, change
            // nothing.
            if (userId == user.Profile.Id && speakIcon.gameObject.activeSelf != isSpeaking )
            {
                speakIcon.gameObject.SetActive(isSpeaking);
            }
        }

        public void SetLockEnable(bool isLockable)
        {
            this.isLockable = isLockable;
            // Applies at once with no visibility check, unlike SetLockBtnEnable.
            UpdateBtnEnable(isLockable);
        }
        
        protected override void SetItemVisible(bool isVisible)
        {
            // Non-lockable rows keep their buttons as SetLockEnable(false) left them when scrolled
            // in or out.
            if (!isLockable)
            {
                return;
            }
            UpdateBtnEnable(isVisible);
        }

        /// <summary>
        /// 初始不會更新 靠其他可注入資料的method來更新
        /// </summary>
        public void UpdateNameText(string content = "")
        {
            var str = user.Profile.Name;
            // content is a format string with the name as {0}: "{0} (me)" with the name Sam gives
            // "Sam (me)"; null or empty content shows the bare name.
            nameText.text = string.IsNullOrEmpty(content) ? str : string.Format(content, str);
        }
    }
}
