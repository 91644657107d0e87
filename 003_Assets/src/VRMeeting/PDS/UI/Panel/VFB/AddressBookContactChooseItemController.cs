/*
 * Fills one address-book contact row from a business user: a highlighted name and email, head
 * icon, online status and location. It also tracks hover and chosen state and turns short checkbox
 * presses into selected or deselected callbacks. SetUser must run first, because the press
 * handlers read the stored businessUser. OnCheckBoxPressDown records a time that the two press-up
 * handlers compare against clickDeltaTime, so a longer hold changes nothing. OnDisable resets
 * hover state, hides the buttons and cancels any pending DisableButtons call so a reused row
 * starts clean.
 */
using UnityEngine;
using TMPro;
using Cysharp.Threading.Tasks;
using EasyWebSocket;
using System.Linq;
using System;
using WebSocketSharp;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookContactChooseItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Invoked with the stored user by OnUserPressed and by a short press on an unchecked
        /// checkbox; deselectedCallback is invoked by a short press on a checked one.
        /// </summary>
        public Action<FriendGraph.Business.IBusinessUser> selectedCallback;
        public Action<FriendGraph.Business.IBusinessUser> deselectedCallback;
        public Action<FriendGraph.Business.IBusinessUser> hoverInCallback;

        private bool isHoverOnButton;
        private bool isHoverOnUserItem;
        private bool isChosen;
        /// <summary>
        /// Written by OnCheckBoxPressDown and compared by both press-up handlers; it is not reset
        /// afterwards, so each press-up measures from the latest press-down.
        /// </summary>
        private float downClickTime; // for checkbox clicking.
        private float upClickTime;
        /// <summary>
        /// In seconds, strictly less than: down at 10.00 and up at 10.15 gives 0.15 and counts as a
        /// click, while up at 10.30 gives 0.30 and is ignored.
        /// </summary>
        private const float clickDeltaTime = 0.2f;

        /// <summary>
        /// Casts the base class's view on every access, so the row's view must be an
        /// AddressBookContactItemView or the cast throws.
        /// </summary>
        private AddressBookContactItemView AddressBookContactItemView => (AddressBookContactItemView)addressBookUserItemView;

        private void OnEnable()
        {
            AddressBookContactItemView.ChangeLanguage();
        }
        private void OnDisable()
        {
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            AddressBookContactItemView.DisplayButtons(false); // trick to avoid display issue when leaving.
            // Stops any DisableButtons call this component has queued by name with Invoke, so it
            // cannot run after the row is disabled.
            CancelInvoke("DisableButtons");
        }

        /// <summary>
        /// Finds the keyword case-insensitively and wraps the first match in a TextMesh Pro mark
        /// tag, keeping the name's own casing. For example, "Alice Smith" with "SMI" matches at 6,
        /// "Smi" is cut out and reinserted wrapped, giving "Alice
        /// &lt;mark=#FAAF3F6A&gt;Smi&lt;/mark&gt;th". A null or empty name or keyword, a keyword
        /// longer than the name, or no match returns the name unchanged.
        /// </summary>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            if(!name.IsNullOrEmpty() && !searchKeyword.IsNullOrEmpty() && name.Length >= searchKeyword.Length && name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0) {
                int startIndex = name.ToLower().IndexOf(searchKeyword.ToLower());
                string newName = name.Remove(startIndex, searchKeyword.Length);
                string subSearchKeyWord = name.Substring(startIndex, searchKeyword.Length);
                string insertedKeyWord = "<mark=#FAAF3F6A>" + subSearchKeyWord + "</mark>";
                return newName.Insert(startIndex, insertedKeyWord);
            } else {
                return name;
            }
        }

        /// <summary>
        /// A null user is logged and ignored, so the previously stored user and view stay as they
        /// were.
        /// </summary>
        public void SetUser(FriendGraph.Business.IBusinessUser businessUser, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null)
        {
            if (businessUser == null)
            {
                Debug.LogError("[AddressBookContactChooseItemController][SetUser] businessUser is null.");
                return;
            }
            Debug.Log("[AddressBookContactChooseItemController][SetUser] " + SyncStringUtils.GetHideString(businessUser.Name, 3));

            this.businessUser = businessUser;
            if (showName)
            {
                AddressBookContactItemView.EnableName();
                // Falls back to PreferredUsername when Name is null or empty; both name and email
                // go through the same keyword highlight.
                AddressBookContactItemView.SetDisplayName(GenerateHighlightText(businessUser.Name.IsNullOrEmpty() ? businessUser.PreferredUsername : businessUser.Name, searchKeyword));
                AddressBookContactItemView.SetEmail(GenerateHighlightText(businessUser.Email, searchKeyword));
                AddressBookContactItemView.SetHeadIcon(businessUser.HeadIconDataUrl);
            }
            else
            {
                AddressBookContactItemView.DisableName();
                AddressBookContactItemView.SetHeadIcon(businessUser.HeadIconDataUrl);
            }

            // Maps the backend status string to a view state; a null or unrecognised string is
            // logged as a warning and shown as offline.
            if (businessUser.OnlineStatus != null)
            {
                switch (businessUser.OnlineStatus)
                {
                    case "offline":
                        AddressBookContactItemView.SetStatusOffline();
                        break;

                    case "online":
                        AddressBookContactItemView.SetStatusOnline();
                        break;

                    case "busy":
                        AddressBookContactItemView.SetStatusBusy();
                        break;

                    case "idle":
                        AddressBookContactItemView.SetStatusIdle();
                        break;

                    case "be-right-back":
                        AddressBookContactItemView.SetStatusBeRightBack();
                        break;

                    case "do-not-disturb":
                        AddressBookContactItemView.SetStatusDoNotDistrub();
                        break;

                    default:
                        Debug.LogWarning("[AddressBookContactChooseItemController][SetUser] unknown OnlineStatus == " + businessUser.OnlineStatus);
                        AddressBookContactItemView.SetStatusOffline();
                        break;
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookContactChooseItemController][SetUser] user.OnlineStatus == null from BE");
                AddressBookContactItemView.SetStatusOffline();
            }
            // Runs whatever the status was and whether or not the name is shown.
            AddressBookContactItemView.SetLocationInfo(businessUser.OnlineLocation);
        }

        /// <summary>
        /// Also sets isChosen, so isUserChosen matches what the row displays.
        /// </summary>
        public void ShowSelectedBackground(bool show)
        {
            AddressBookContactItemView.ShowSelectedBackground(show);
            AddressBookContactItemView.SetContactSelectedIcon(show);
            isChosen = show;
        }

        public bool isUserChosen()
        {
            return isChosen;
        }
        /// <summary>
        /// The plus button is only touched on the Search tab while the add-friend UI is showing: it
        /// is hidden for friends and shown otherwise; on other tabs only the relationship icon
        /// changes.
        /// </summary>
        private void ShowFriendIconOrAddFriendButton(bool friend)
        {
            if (friend)
            {
                AddressBookContactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Friend);
            }
            else
            {
                AddressBookContactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
            }
            if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Search && PDSPanelAddressBookController.showingAddFriendUI)
            {
                if (friend)
                {
                    AddressBookContactItemView.ShowPlusButton(false);
                }
                else
                {
                    AddressBookContactItemView.ShowPlusButton(true);
                }
            }
        }

        public void UpdateUserData(FriendGraph.Business.IBusinessUser businessUser)
        {
        }

        /// <summary>
        /// Notifies selection without changing isChosen or the checkbox; the receiver decides what
        /// to show.
        /// </summary>
        public void OnUserPressed()
        {
            Debug.Log("[AddressBookContactChooseItemController][OnUserPressed] Select " + SyncStringUtils.GetHideString(businessUser.PreferredUsername, 3));
            selectedCallback?.Invoke(businessUser);
        }

        /// <summary>
        /// Hides the buttons only when the pointer is over neither the buttons nor the row;
        /// otherwise it does nothing.
        /// </summary>
        public void DisableButtons()
        {
            if (!isHoverOnButton && !isHoverOnUserItem)
            {
                AddressBookContactItemView.DisplayButtons(false);
            }
        }

        public void SetOnlineStatus(bool online)
        {
            // Makes the status indicator visible before choosing online or offline, since this
            // path supports only those two states.
            AddressBookContactItemView.EnableOnlineStatus(true);
            if (online)
            {
                AddressBookContactItemView.SetStatusOnline();
            }
            else
            {
                AddressBookContactItemView.SetStatusOffline();
            }
        }

        public void setCheckedButton()
        {
            AddressBookContactItemView.setCheckedButton();
        }
        public void setUncheckedButton()
        {
            AddressBookContactItemView.setUncheckedButton();
        }

        public void OnCheckBoxPressDown() {
            downClickTime = Time.time;
        }
        /// <summary>
        /// Press-up on an unchecked box: a short press checks it, marks the row chosen and then
        /// notifies selectedCallback.
        /// </summary>
        public void OnCheckBoxOffPressUp() {
            upClickTime = Time.time;
            if (upClickTime - downClickTime < clickDeltaTime) {
                Debug.Log("[AddressBookContactChooseItemController][OnCheckBoxOffPressUp] Select " + SyncStringUtils.GetHideString(businessUser.Name, 3));
                setCheckedButton();
                isChosen = true;
                selectedCallback?.Invoke(businessUser);
            }
        }
        /// <summary>
        /// Mirror of the unchecked case: a short press unchecks the box, clears isChosen and
        /// notifies deselectedCallback.
        /// </summary>
        public void OnCheckBoxOnPressUp() {
            upClickTime = Time.time;
            if(upClickTime - downClickTime < clickDeltaTime) {
                Debug.Log("[AddressBookContactChooseItemController][OnCheckBoxOnPressUp] Unselect " + SyncStringUtils.GetHideString(businessUser.Name, 3));
                setUncheckedButton();
                isChosen = false;
                deselectedCallback?.Invoke(businessUser);
            }
        }
    }
}
