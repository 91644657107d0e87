/*
 * Drives one row of the address book's pending-invitation list and pushes all display changes
 * through AddressBookInviteItemView. SetInvitation is the entry point: it stores the invitation,
 * resolves the user relationship, and fills the name fields. It then picks the button and status
 * layout from the invitation state, and an inviting state starts a countdown that Update advances
 * every frame. While enabled, the row listens on EventBus for online-status changes and applies
 * only those for its own user while the pending-request tab is active. Presses forward the stored
 * invitation or relationship to public callbacks that the owner assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using VRMeeting.Menu;
using CommonComponent;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using FriendGraph;
using VRMeeting.Users;
using VRMeeting.AgoraRtm;
using VRMeeting.TimeUtils;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookInviteItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Optional collider toggled by EnableCollider; a null reference is allowed and simply
        /// makes EnableCollider do nothing.
        /// </summary>
        [SerializeField] private Collider inviteItemCollider = null;
        /// <summary>
        /// Starts true so the first DisplayHeadIcon call loads the URL icon; DisplayHeadIcon and
        /// DisplayDefaultHeadIcon flip it so each only touches the view when the state actually
        /// changes.
        /// </summary>
        private bool isDefaultHeadIcon = true;

        /// <summary>
        /// Assigned by whoever owns the row; unassigned callbacks are skipped because every press
        /// handler calls them with ?.Invoke.
        /// </summary>
        public Action<InvitationData> resendCallback = null;
        public Action<InvitationData> cancelCallback = null;
        public Action<IUserRelationship> selectedCallback = null;
        public Action<IUserRelationship> hoverInCallback = null;

        IEnumerator updateInviteStatusUICoroutine = null;
        /// <summary>
        /// Stays null until an invitation in the inviting state with a future expiry is set; Update
        /// only advances it when it is non-null.
        /// </summary>
        private CountdownTimer countdownTimer;
        
        private bool isHoverOnButton;
        private bool isHoverOnUserItem;
        public InvitationData thisInvitation;

        /// <summary>
        /// Casts the base view field on every access, so the prefab's view must be an
        /// AddressBookInviteItemView or the cast throws InvalidCastException.
        /// </summary>
        private AddressBookInviteItemView inviteItemView
        {
            get { return (AddressBookInviteItemView)addressBookUserItemView; }
        }

        /// <summary>
        /// Subscriptions here are paired with the unsubscriptions in OnDisable, so a hidden row
        /// receives no events; language text is refreshed each time the row is shown.
        /// </summary>
        void OnEnable()
        {
            inviteItemView.ChangeLanguage();
            EventBus.StartListeningEvent<FriendInviteCallbackEvent>(OnFriendInviteCallback);
            EventBus.StartListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<FriendInviteCallbackEvent>(OnFriendInviteCallback);
            EventBus.StopListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            // Cancels any DisableButtons call that was scheduled by name with Invoke on this
            // component, so it cannot fire after the row is disabled.
            CancelInvoke("DisableButtons");
        }


        private void OnFriendGraphOtherUserOnlineStatusChanged(FriendGraphOtherUserOnlineStatusChanged arg1)
        {
            // Status events are ignored unless the pending-request tab is the active one.
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                // Every link in the chain is null-checked before the IRI comparison, so events for
                // other users or rows without a relationship do nothing.
                if (arg1 != null && userRelationship != null && userRelationship.Iri != null && arg1.userIri == userRelationship.Iri)
                {
                    UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                }

            }
        }


        /// <summary>
        /// Maps the enum status pushed by events to a view icon; any UserStatus value outside these
        /// five cases is logged and shown through SetStatusUnknown.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType)
        {
            switch (onlineStatusType)
            {
                case UserStatus.Online: 
                {
                    inviteItemView.SetStatusOnline();
                    break;
                }
                case UserStatus.Busy: 
                {
                    inviteItemView.SetStatusBusy();
                    break;
                }
                case UserStatus.Offline: 
                {
                    inviteItemView.SetStatusOffline();
                    break;
                }
                case UserStatus.BeRightBack: 
                {
                    inviteItemView.SetStatusBeRightBack();
                    break;
                }
                case UserStatus.DoNotDisturb: 
                {
                    inviteItemView.SetStatusDoNotDistrub();
                    break;
                }
                default:
                    Debug.LogWarning(string.Format("[AddressBookInviteItemController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {0}",
                                       onlineStatusType));
                    inviteItemView.SetStatusUnknown();
                    break;
            }
        }
        
        /// <summary>
        /// Requests the status and location of this single user from the data manager. On success
        /// with exactly one entry it applies that entry. Otherwise, and on failure, it passes empty
        /// strings: "" is not null, so it shows the unknown icon, and SetLocationInfo("") hides the
        /// location row.
        /// </summary>
        private void UpdateUserOnlineAndLocation()
        {
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { this.userRelationship }, "vvh",
                 DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                 delegate (List<UserOnLineLocationInfo> infos, long reqTime)
                 {
                     // One user was requested, so any count other than one is treated as missing
                     // data.
                     if (infos != null && infos.Count == 1)
                     {
                         UserOnLineLocationInfo info = infos[0];
                         Debug.Log("[AddressBookInviteItemController][UpdateUserOnlineAndLocation] id:" + this.userRelationship.PreferredUsername + " info.OnlineStatus:" + info.OnlineStatus + " info.OnlineLocation:" + info.OnlineLocation);
                         UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                     }
                     else
                     {
                         Debug.LogError("[AddressBookInviteItemController][UpdateUserOnlineAndLocation][OnSuccess] info is null");
                         UpdateCurrentOnlineStautsAndLocationUI("", "");
                     }
                 },
                 delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                 {
                     Debug.LogError("[AddressBookInviteItemController][UpdateUserOnlineAndLocation][OnFailed] " + errorResponse.Msg);
                     UpdateCurrentOnlineStautsAndLocationUI("", "");
                 });

        }

        /// <summary>
        /// Maps the backend's status text to an icon with exact, case-sensitive matches. Location
        /// is hidden for "offline" and otherwise passed through, for example "busy" with
        /// "inspace|Room" gives the busy icon plus the localized space text. A null status is
        /// treated as offline with no location.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    inviteItemView.SetStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    inviteItemView.SetStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    inviteItemView.SetStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    inviteItemView.SetStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    inviteItemView.SetStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    inviteItemView.SetStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning("[AddressBookInviteItemController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == " + OnlineStatus);
                    inviteItemView.SetStatusUnknown();
                }
                if (OnlineStatus.Equals("offline"))
                {
                    inviteItemView.SetLocationInfo("");
                }
                else
                {
                    inviteItemView.SetLocationInfo(OnlineLocation);
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookInviteItemController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null " +
                    " from BE");
                inviteItemView.SetStatusOffline();
                inviteItemView.SetLocationInfo("");
            }
        }

        /// <summary>
        /// Wraps the first case-insensitive match of the keyword in a TextMeshPro mark tag while
        /// keeping the name's original casing. For example, "JohnSmith" with "smith" gives index 4,
        /// removeStr "John" and searchStr "Smith", and returns
        /// "John&lt;mark=#FAAF3F6A&gt;Smith&lt;/mark&gt;". An empty name, an empty keyword or no
        /// match returns the name unchanged.
        /// </summary>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            var str = name;
            if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(searchKeyword) && str.Length >= searchKeyword.Length && str.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
            {
                var index = str.ToLower().IndexOf(searchKeyword.ToLower());

                string removeStr = str.Remove(index, searchKeyword.Length);

                string searchStr = str.Substring(index, searchKeyword.Length);

                string playFabIDStr = $"<mark=#FAAF3F6A>{searchStr}</mark>";


                return removeStr.Insert(index, playFabIDStr);
            }
            return name;
        }

        private void OnFriendInviteCallback(FriendInviteCallbackEvent theEvent)
        {
            PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest);
        }

        /// <summary>
        /// The invitation is stored first because the countdown reads
        /// thisInvitation.expireTimestamp. If no relationship can be built, the method logs and
        /// returns with the invitation stored but the view untouched.
        /// </summary>
        public void SetInvitation(InvitationData invitation)
        {
            thisInvitation = invitation;
            userRelationship = AddressBookCommonUtils.GetUserRelationshipData(invitation);
            if (userRelationship == null)
            {
                Debug.LogError($"[AddressBookInviteItemController][SetInvitation] userRelationship is null.");
                return;
            }
            Debug.Log($"[AddressBookInviteItemController][SetInvitation] {SyncStringUtils.GetHideString(userRelationship.Name, 3)}");
            inviteItemView.EnableName();
            // Only an empty-string nickname falls back to Name.
            inviteItemView.SetDisplayName(userRelationship.NickName == "" ? userRelationship.Name : userRelationship.NickName);
            inviteItemView.SetPreferredName(userRelationship.PreferredUsername);
            UpdateInviteStatusUI(invitation);
            // Sets the icon through the base view directly, without changing isDefaultHeadIcon.
            addressBookUserItemView.SetHeadIcon(userRelationship.HeadIconDataUrl);
        }

        /// <summary>
        /// Inviting shows Cancel and a live countdown, while completed shows Resend and the
        /// no-response text. Any other state only logs and leaves the current layout as it was.
        /// </summary>
        private void UpdateInviteStatusUI(InvitationData invitation)
        {
            
            if (invitation.invitationState == InvitationData.InvitationState.inviting)
            {
                inviteItemView.ShowResendButton(false);
                inviteItemView.ShowCancelButton(true);
                inviteItemView.ShowStatus(true);
                EnableInviteStatusCountdown(() =>
                {
                    Debug.Log(string.Format("[AddressBookInviteItemController][SetInvitation] OnCountDownComplete  inviteeAccount={0}   Result={1}",
                                               invitation.inviteeAccount, invitation.invitationResult));
                });
            }
            else if (invitation.invitationState == InvitationData.InvitationState.completed)
            {
                inviteItemView.ShowResendButton(true);
                inviteItemView.ShowCancelButton(false);
                inviteItemView.ShowStatus(true);
                inviteItemView.UpdateStatusText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_No_Response"));
            }
            else
            {
                Debug.Log(string.Format("[AddressBookInviteItemController][SetInvitation] No support this state = {0}", invitation.invitationState));
            }
        }
        /// <summary>
        /// Remaining time is the expiry timestamp minus TimeUtility's current timestamp, used
        /// directly as the timer length. For example, expiry 1000 and now 970 give 30, so the text
        /// shows 30 and the timer runs 30.9. If the difference is zero or negative, the completion
        /// callback runs at once and the status text is not changed here.
        /// </summary>
        private void EnableInviteStatusCountdown(Action completedCallback)
        {
            long ExpageTime = thisInvitation.expireTimestamp;
            long curTime = TimeUtility.GetCurTimeStamp();
            long timePast = ExpageTime - curTime;

            float timeRemaining = 0f;
            if (timePast > 0)
            {
                inviteItemView.UpdateStatusText(string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Waiting_CountDown_Sec"), (int)timePast));
                timeRemaining = timePast;
                // The extra 0.9 keeps the truncated (int) display on the starting count for most
                // of the first tick. The completion callback passed from UpdateInviteStatusUI only
                // logs.
                countdownTimer = new CountdownTimer(timeRemaining + 0.9f);
                countdownTimer.OnTimerTick += HandleTimerTick;
                countdownTimer.OnTimerFinished += completedCallback;
                countdownTimer.StartTimer();
            }
            else
            {
                completedCallback();
            }
        }
        
        /// <summary>
        /// The timer advances only from this per-frame call, so it pauses whenever the component is
        /// disabled.
        /// </summary>
        void Update()
        {
            if(countdownTimer != null)
            {
                countdownTimer.UpdateTimer();
            }
        }
        /// <summary>
        /// Below one remaining unit the text switches to no-response; otherwise the value is
        /// truncated, so 12.7 displays as 12.
        /// </summary>
        private void HandleTimerTick(float timeRemaining)
        {
            if(timeRemaining < 1.0f)
            {
                inviteItemView.UpdateStatusText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_No_Response"));
            }
            else
            {
                inviteItemView.UpdateStatusText(string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Waiting_CountDown_Sec"), (int)timeRemaining));
            }

        }

        public void ShowSelectedBackground(bool show)
        {
            inviteItemView.ShowSelectedBackground(show);
        }

        /// <summary>
        /// Press handlers forward the stored invitation or relationship and log the username in
        /// masked form.
        /// </summary>
        public void OnResendButtonPress()
        {
            Debug.Log($"[AddressBookInviteItemController][OnResendButtonPress] Resend {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            resendCallback?.Invoke(thisInvitation);
        }

        public void OnCancelButtonPress()
        {
            Debug.Log($"[AddressBookInviteItemController][OnCancelButtonPress] Cancel {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            cancelCallback?.Invoke(thisInvitation);
        }

        public void OnUserPressed()
        {
            Debug.Log($"[AddressBookInviteItemController][OnUserPressed] Select {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            selectedCallback?.Invoke(userRelationship);
        }

        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
        }

        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
        }

        public void OnFirstHandHoverEnterButton(Hand hand, InputInfo info)
        {
        }

        public void OnLastHandHoverExitButton(Hand hand, InputInfo info)
        {
        }

        public void DisableButtons()
        {
        }

        /// <summary>
        /// Always enables the status object first, then reduces the status to a plain
        /// online/offline icon.
        /// </summary>
        public void SetOnlineStatus(bool online)
        {
            inviteItemView.EnableOnlineStatus(true);
            if (online)
                inviteItemView.SetStatusOnline();
            else
                inviteItemView.SetStatusOffline();
        }

        /// <summary>
        /// Loads the URL icon only when the flag says the default icon is showing, so repeated
        /// calls do not reload it.
        /// </summary>
        public void DisplayHeadIcon(bool bShow)
        {
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                inviteItemView.SetHeadIcon(userRelationship.HeadIconDataUrl);
            }
        }

        /// <summary>
        /// Resets to the default icon only if the URL icon is currently marked as shown.
        /// </summary>
        public void DisplayDefaultHeadIcon(bool bShow)
        {
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                inviteItemView.SetHeadIconToDefault();
            }
        }

        public void EnableCollider(bool enable)
        {
            if (inviteItemCollider != null)
            {
                inviteItemCollider.enabled = enable;
            }
        }
        
    }
}
