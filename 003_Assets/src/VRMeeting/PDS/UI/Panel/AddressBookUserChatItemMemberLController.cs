/*
 * Controls one member row in a group chat member list. SetUser stores the relationship and pushes
 * its name, preferred name, head icon and online status into the view. It casts the inherited view
 * to AddressBookUserChatItemMemberLView, so the view must be of that type. Then it turns off the
 * row's hover collider when the row is the local user. The click handlers do nothing themselves;
 * they pass the stored relationship to callbacks that the owning panel assigns.
 */
using UnityEngine;
using FriendGraph;
using FriendGraph.Model;
using ReadyPlayerMe.Core;
using System;
using Unity.VisualScripting;
using VRMeeting.AddressBook;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookUserChatItemMemberLController : AddressBookUserItemController
    {
        /// <summary>
        /// Assigned by the owner. Both the label click and the profile icon click use
        /// profileIconCallback.
        /// </summary>
        public System.Action<IUserRelationship> profileIconCallback;
        public System.Action<IUserRelationship> removeMemberIconCallback;

        /// <summary>
        /// Recomputed on every SetUser call, so reusing a row for another user updates it.
        /// </summary>
        private bool isMine = false;
        /// <summary>
        /// Exposes the userRelationship field inherited from the base controller, which SetUser
        /// fills.
        /// </summary>
        public IUserRelationship UserRelationship { get { return userRelationship; } }
        public void SetUser(IUserRelationship userRelationship)
        {
            this.userRelationship = userRelationship;

            ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetDisplayName(this.userRelationship.Name);
            ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetPreferredName(this.userRelationship.PreferredUsername);
            ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetHeadIcon(this.userRelationship.HeadIconDataUrl);
            // Maps the backend status string to an icon. Example: "busy" calls SetStatusBusy. An
            // unlisted string such as "away" logs a warning and calls SetStatusUnknown, which the
            // view draws with the offline icon.
            if (userRelationship.OnlineStatus != null)
            {
                switch (userRelationship.OnlineStatus)
                {
                    case "offline":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusOffline();
                        break;
                    case "online":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusOnline();
                        break;
                    case "busy":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusBusy();
                        break;
                    case "idle":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusIdle();
                        break;
                    case "be-right-back":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusBeRightBack();
                        break;
                    case "do-not-disturb":
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusDoNotDistrub();
                        break;
                    default:
                        Debug.LogWarning("[AddressBookUserChatItemMemberLController][SetUser] unknown OnlineStatus == " + userRelationship.OnlineStatus);
                        ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusUnknown();
                        break;
                }
            }
            else
            {
                // Maybe it's a User(is not a UserRelationship) model
                Debug.LogWarning("[AddressBookUserChatItemMemberLController][SetUser] user.OnlineStatus == null from BE");
                ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetStatusOffline();
            }

            // Compares the IRI with the data manager's Me, so Me must be loaded before SetUser is
            // called.
            isMine = this.userRelationship.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri;
            // Collider
            ((AddressBookUserChatItemMemberLView)addressBookUserItemView).SetColliderEnable(isMine ? false : true);
        }

        /// <summary>
        /// Behaves the same as a profile icon click, so both parts of the row open the same target.
        /// </summary>
        public void OnLabelItemClick()
        {
            profileIconCallback?.Invoke(this.userRelationship);
        }

        public void OnProfileIconClick()
        {
            profileIconCallback?.Invoke(this.userRelationship);
        }

        public void OnRemoveMemberIconClick()
        {
            Debug.Log("[AddressBookUserChatItemMemberLController][OnRemoveMemberIconClick]");
            // The row does not remove anything itself; the callback's receiver decides what
            // removal means.
            removeMemberIconCallback?.Invoke(this.userRelationship);
        }
    }
}
