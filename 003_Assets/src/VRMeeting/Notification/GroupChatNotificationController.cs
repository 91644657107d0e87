/*
 * Shows a new-message notification for a group chat. The chat's member list fills the view's user
 * items and the localized text names the chat. Only after the items are filled does it run the
 * loaded callback, fade in and start the inherited delayed removal.
 */
using FriendGraph;
using System;
using UnityEngine;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.Notification
{
    public class GroupChatNotificationController : ParticipantInfoNotificationController
    {
        [SerializeField]
        private GroupChatNotificationView view;
        protected override  void Awake()
        {
            base.Awake();
            // This replaces any reference set in the inspector. If the component is absent, the
            // field becomes null and the setup call below does nothing.
            view = GetComponent<GroupChatNotificationView>();
            if (null != view)
            {
                view.SetAlpha(0f);
            }
        }
        public void SetFriendGraphFriendNoteChangedGroupChatNotification(IChat chat, float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            if (null != view)
            {
                // The lambda runs synchronously at the end of ShowNotificationIcon. It never runs
                // if chat.Member.Data is null: the notification then stays at alpha 0 and
                // onDestroyedCallback is never called.
                view.ShowNotificationIcon(chat.Member.Data, () => 
                {
                    if (onNotificationLoadedCallback != null)
                    {
                        onNotificationLoadedCallback();
                    }

                    FadeIn();
                    StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
                }); 

                // Falls back to an English format when the lookup returns null. Placeholder {0}
                // receives chat.Name.
                var showMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_AddressBook_NewMessage") ?? "New message from {0}";
                view.SetFormatMessage(showMsg, chat.Name);
            }
        }
    }



}
