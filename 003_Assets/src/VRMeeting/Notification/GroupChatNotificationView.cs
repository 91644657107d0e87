/*
 * Fills a fixed row of user items from a user list. Items are shown for as many users as there are
 * slots and the rest are hidden, then the completion callback runs.
 */
using FriendGraph;
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.Notification
{
    public class GroupChatNotificationView : ParticipantInfoNotificationView
    {
        [SerializeField]
        private VRMeeting.PDS.UI.Panel.AddressBookUserItemController[] userListViewTitleUserItems;
        public void ShowNotificationIcon(List<IUserRelationship> users, Action onComplete)
        {
            // A null list returns before onComplete, so a caller waiting on it gets no signal.
            if (users == null)
            {
                return;
            }

            // Example: with 5 slots and 3 users, validCount is 3. Slots 0 to 2 show users 0 to 2,
            // and slots 3 and 4 are hidden. Users beyond the slot count are dropped.
            int validCount = Math.Min(userListViewTitleUserItems.Length, users.Count); 
            for (int i = 0; i < userListViewTitleUserItems.Length; i++)
            {
                if (i < validCount)
                {
                    userListViewTitleUserItems[i].gameObject.SetActive(true);
                    // Every visible item receives the number of visible items, not its own index.
                    userListViewTitleUserItems[i].SetPreferredWidth(validCount);
                    userListViewTitleUserItems[i].SetUser(users[i]);
                }
                else
                {
                    userListViewTitleUserItems[i].gameObject.SetActive(false);
                }
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

}
