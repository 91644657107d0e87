/*
 * Displays one invitation row, holding the serialized references to its name texts, buttons,
 * status text, status icons, relationship icons and location area. The controller calls its
 * setters. Status icons are mutually exclusive because UpdateStatusIcon hides all seven before
 * showing one. Location arrives as a pipe-separated string and is remembered, so ChangeLanguage
 * can rebuild the localized text. Name, online-status and location setters check their references
 * for null, but the button and status-text setters use theirs directly.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Menu;
using CommonComponent;
using WebSocketSharp;
using Caress;
using VRMeeting.DataCollection;
using UniRx;
using VRMeeting;
using FriendGraph;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookInviteItemView : AddressBookUserItemView
    {
        [SerializeField] TextMeshProUGUI displayNameTextMeshPro = null;
        [SerializeField] TextMeshProUGUI preferredNameTextMeshPro = null;
        [SerializeField] GameObject onlineStatusObj = null;
        [SerializeField] GameObject buttonsRoot = null;
        [SerializeField] GameObject cancelBtn = null;
        [SerializeField] GameObject resendBtn = null;
        [SerializeField] GameObject resendBtnHoverHint = null;
        [SerializeField] GameObject cancelBtnHoverHint = null;
        [SerializeField] GameObject nameRoot = null;
        [SerializeField] TextMeshProUGUI InviteStatusText = null;
        [SerializeField] GameObject relationshipIconRoot = null;
        [SerializeField] GameObject relationshipIconFavorite = null;
        [SerializeField] GameObject relationshipIconFriend = null;
        [SerializeField] GameObject relationshipIconBlock = null;
        [SerializeField] GameObject locationRoot = null;
        [SerializeField] TextMeshProUGUI locationText = null;


        [SerializeField] GameObject selectedBackground = null;

        [SerializeField] GameObject itemStatusOnlineIcon = null;
        [SerializeField] GameObject itemStatusIdleIcon = null;
        [SerializeField] GameObject itemStatusAwayIcon = null;
        [SerializeField] GameObject itemStatusBusyIcon = null;
        [SerializeField] GameObject itemStatusBRBIcon = null;
        [SerializeField] GameObject itemStatusDNDIcon = null;
        [SerializeField] GameObject itemStatusOfflineIcon = null;

        AddressBookUserItemViewStyle itemViewStyle = AddressBookUserItemViewStyle.Default;
        /// <summary>
        /// Last value given to SetLocationInfo, kept even when it was hidden, so ChangeLanguage can
        /// re-render it; the initial null makes that re-render hide the location row.
        /// </summary>
        string locationString = null;

        public enum AddressBookUserItemViewStyle
        {
            Default = 0,
            GlobalSearch_AddFriend,
            PendingRequest_SentInvitations,
            PendingRequest_ReceivedFriendRequests,
            PendingRequest_SentFriendRequests,
        }


        public AddressBookUserItemViewStyle ItemViewStyle
        {
            get { return itemViewStyle; }

        }

     

        /// <summary>
        /// The base class refreshes its own text first; location is then rebuilt because its
        /// wording comes from localized format strings.
        /// </summary>
        public override void ChangeLanguage()
        {
            base.ChangeLanguage();
            SetLocationInfo(locationString);
        }


        public void EnableRelationshipIcon(bool enabled)
        {
            SetGameObjectActive(relationshipIconRoot, enabled);
        }

        /// <summary>
        /// Clears all three icons and then enables the root only for a concrete icon. None hides
        /// the root, and an unlisted value leaves the three icons hidden and the root unchanged.
        /// </summary>
        public void SetRelationshipIcon(RelationshipIcon icon)
        {
            SetGameObjectActive(relationshipIconFavorite, false);
            SetGameObjectActive(relationshipIconFriend, false);
            SetGameObjectActive(relationshipIconBlock, false);

            switch (icon)
            {
                case RelationshipIcon.None:
                    EnableRelationshipIcon(false);
                    break;

                case RelationshipIcon.Favorite:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconFavorite, true);
                    break;

                case RelationshipIcon.Friend:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconFriend, true);
                    break;

                case RelationshipIcon.Block:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconBlock, true);
                    break;
                default:
                    break;
            }
        }

        public enum RelationshipIcon
        {
            None,
            Favorite,
            Friend,
            Block
        }



        public void EnableName()
        {
            if (nameRoot != null)
                nameRoot.SetActive(true);
        }

        public void DisableName()
        {
            if (nameRoot != null)
                nameRoot.SetActive(false);
        }

        public void SetDisplayName(string displayName)
        {
            if(displayNameTextMeshPro != null)
                displayNameTextMeshPro.text = displayName;
        }

        public void SetPreferredName(string preferredName)
        {
            if (preferredNameTextMeshPro != null)
                preferredNameTextMeshPro.text = preferredName;
        }

        public void EnableOnlineStatus(bool enable)
        {
            if (onlineStatusObj != null)
                onlineStatusObj.SetActive(enable);
        }

        public void ShowSelectedBackground(bool show)
        {
            SetGameObjectActive(selectedBackground, show);
        }

        public void ShowResendButton(bool display)
        {
            resendBtn.SetActive(display);
        }

        public void ShowCancelButton(bool display)
        {
            cancelBtn.SetActive(display);
        }

        public void ShowStatus(bool display)
        {
            InviteStatusText.gameObject.SetActive(display);
        }

        public void UpdateStatusText(string status)
        {
            InviteStatusText.text = status;
        }

        /// <summary>
        /// Hides all seven status icons and then shows exactly one. Unknown and any unlisted status
        /// fall to the default case, so SetStatusUnknown displays the offline icon.
        /// </summary>
        private void UpdateStatusIcon(ProfileStatus status)
        {
            Debug.Log($"[AddressBookInviteItemView][UpdateStatusIcon] {status}");
            SetGameObjectActive(itemStatusOnlineIcon, false);
            SetGameObjectActive(itemStatusIdleIcon, false);
            SetGameObjectActive(itemStatusAwayIcon, false);
            SetGameObjectActive(itemStatusBRBIcon, false);
            SetGameObjectActive(itemStatusBusyIcon, false);
            SetGameObjectActive(itemStatusDNDIcon, false);
            SetGameObjectActive(itemStatusOfflineIcon, false);
            switch (status)
            {
                case ProfileStatus.Online:
                    SetGameObjectActive(itemStatusOnlineIcon, true);
                    break;
                case ProfileStatus.Idle:
                    SetGameObjectActive(itemStatusIdleIcon, true);
                    break;
                case ProfileStatus.Away:
                    SetGameObjectActive(itemStatusAwayIcon, true);
                    break;
                case ProfileStatus.BRB:
                    SetGameObjectActive(itemStatusBRBIcon, true);
                    break;
                case ProfileStatus.Busy:
                    SetGameObjectActive(itemStatusBusyIcon, true);
                    break;
                case ProfileStatus.DND:
                    SetGameObjectActive(itemStatusDNDIcon, true);
                    break;
                case ProfileStatus.Offline:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
                default:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
            }
        }

        public void EnableLocationInfo(bool enable)
        {
            SetGameObjectActive(locationRoot, enable);
            
        }

        /// <summary>
        /// Expects "prefix|name". For example, "inspace|Team Room" splits into two parts and shows
        /// the localized someone's-space text with "Team Room". Text starting with "athome_" shows
        /// the localized at-home text, and anything else is shown raw. Null, empty, "unknown|" or a
        /// missing text reference hide the row, but the value is stored first in every case.
        /// </summary>
        public void SetLocationInfo(string locationInfo)
        {
            locationString = locationInfo;
            if (locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|") || locationText == null)
            {
                EnableLocationInfo(false);
                return;
            }
            EnableLocationInfo(true);

            string spaceName = null;
            string[] spaceInfo = locationInfo.Split('|');
            if (spaceInfo.Length > 1)
            {
                spaceName = spaceInfo[1];
            }
            // When "inspace" has no pipe, spaceName stays null and the string falls through to the
            // raw-text branch.
            if (locationInfo.StartsWith("inspace") && !spaceName.IsNullOrEmpty())
            {
                locationText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), spaceName);
            }
            else if (locationInfo.StartsWith("athome_"))
            {
                locationText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
            }
            else
            {
                locationText.text = locationInfo;
            }
        }

        /// <summary>
        /// Each status setter maps one view-level status onto its ProfileStatus icon through
        /// UpdateStatusIcon.
        /// </summary>
        public void SetStatusOnline()
        {
            UpdateStatusIcon(ProfileStatus.Online);
        }

        public void SetStatusOffline()
        {
            UpdateStatusIcon(ProfileStatus.Offline);
        }

        public void SetStatusAway()
        {
            UpdateStatusIcon(ProfileStatus.Away);
        }

        public void SetStatusBusy()
        {
            UpdateStatusIcon(ProfileStatus.Busy);
        }

        public void SetStatusIdle()
        {
            UpdateStatusIcon(ProfileStatus.Idle);
        }

        public void SetStatusBeRightBack()
        {
            UpdateStatusIcon(ProfileStatus.BRB);
        }

        public void SetStatusDoNotDistrub()
        {
            UpdateStatusIcon(ProfileStatus.DND);
        }

        public void SetStatusUnknown()
        {
            UpdateStatusIcon(ProfileStatus.Unknown);
        }

    }
}
