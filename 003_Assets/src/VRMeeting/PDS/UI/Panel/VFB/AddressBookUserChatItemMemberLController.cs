/*
 * Controller for one member row in a group chat's member list. SetUser copies the user's name,
 * preferred name, head icon and online status into the row's view, and hides the remove button on
 * the signed-in user's own row. Clicks on the label or the profile icon report the user through
 * profileIconCallback. The remove icon reports through removeMemberIconCallback, but only for
 * short presses, timed between its press-down and press-up handlers.
 */
using FriendGraph.Business;
using System;
using UnityEngine;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookUserChatItemMemberLController : AddressBookUserItemController
    {
        public IBusinessUser BusinessUser { get => businessUser; }

        public Action<IBusinessUser> profileIconCallback;

        public Action<IBusinessUser> removeMemberIconCallback;

        private bool isMine;

        /// <summary>
        /// The inherited view must be an AddressBookUserChatItemMemberLView, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void SetUser( IBusinessUser businessUser )
        {
            var addressBookUserItemView = (AddressBookUserChatItemMemberLView)base.addressBookUserItemView;
            this.businessUser = businessUser;
            addressBookUserItemView.SetDisplayName(this.businessUser.Name);
            addressBookUserItemView.SetPreferredName(this.businessUser.PreferredUsername);
            addressBookUserItemView.SetHeadIcon(this.businessUser.HeadIconDataUrl);
            // A null status is logged and shown as offline; an unrecognised string is logged and
            // shown as unknown. Matching is exact and case-sensitive.
            if (this.businessUser.OnlineStatus != null)
            {
                switch (this.businessUser.OnlineStatus)
                {
                    case "offline":
                        addressBookUserItemView.SetStatusOffline();
                        break;
                    case "online":
                        addressBookUserItemView.SetStatusOnline();
                        break;
                    case "busy":
                        addressBookUserItemView.SetStatusBusy();
                        break;
                    case "idle":
                        addressBookUserItemView.SetStatusIdle();
                        break;
                    case "be-right-back":
                        addressBookUserItemView.SetStatusBeRightBack();
                        break;
                    case "do-not-disturb":
                        addressBookUserItemView.SetStatusDoNotDistrub();
                        break;
                    default:
                        Debug.LogWarning("[AddressBookUserChatItemMemberLController][SetUser] unknown OnlineStatus == " + this.businessUser.OnlineStatus);
                        addressBookUserItemView.SetStatusUnknown();
                        break;
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookUserChatItemMemberLController][SetUser] user.OnlineStatus == null from BE");
                addressBookUserItemView.SetStatusOffline();
            }
            // Compares against the community manager's current user. The view's hideRemoveButton
            // treats its argument as "allowed", so the button shows for other members and stays
            // hidden on the user's own row.
            isMine = businessUser.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri ? true : false;
            addressBookUserItemView.hideRemoveButton(!isMine);
        }

        public void OnLabelItemClick()
        {
            profileIconCallback?.Invoke(businessUser);
        }
        

        /// <summary>
        /// Uses the same callback as the label click, so both report the same user to the same
        /// handler.
        /// </summary>
        public void OnProfileIconClick()
        {
            profileIconCallback?.Invoke(businessUser);
        }

        private float downClickTime;

        private float upClickTime;

        /// <summary>
        /// In seconds; a press held this long or longer does not count as a click.
        /// </summary>
        private const float clickDeltaTime = 0.2f;

        public void OnRemoveMemberIconPressDown()
        {
            downClickTime = Time.time;
        }

        /// <summary>
        /// Example: down at 10.00 s and up at 10.15 s gives 0.15 &lt; 0.2 and fires the callback;
        /// up at 10.25 s does not. Time.time is scaled game time, so a change of time scale changes
        /// the effective threshold.
        /// </summary>
        public void OnRemoveMemberIconPressUp()
        {
            upClickTime = Time.time;
            if (upClickTime - downClickTime < clickDeltaTime) { 
                Debug.Log("[AddressBookUserChatItemMemberLController][OnRemoveMemberIconPressUp] Select " + SyncStringUtils.GetHideString(this.businessUser.Name, 3));
                removeMemberIconCallback?.Invoke(this.businessUser);
            }
        }
    }
}
