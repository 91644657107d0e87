/*
 * The controller for [AddressBookUserContactFriendItemL.prefab]
 */

using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using System;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.PDS
{
    namespace UI
    {
        namespace Panel
        {
            /// <summary>
            /// Controls one contact row. It keeps the relationship it was given, copies its fields
            /// into the view and sends the relationship to whoever set selectedItemCallback when
            /// the row is pressed. SetFriendItem must run before the other methods, because they
            /// dereference the stored relationship.
            /// </summary>
            public class AddressBookUserContactFriendItemLController : MonoBehaviour
            {
                /// <summary>
                /// Assigned from outside, since no method here looks it up. Every view call below
                /// assumes it is set.
                /// </summary>
                public AddressBookUserContactFriendItemLView addressBookUserContactFriendItemLView;
                private IUserRelationship iconFriend;

                private string unfriendUserPreferredName = "";
                /// <summary>
                /// The owning list sets this to learn which relationship was chosen. OnUserPressed
                /// invokes it null-safely, so leaving it unset only means the press is ignored.
                /// </summary>
                public Action<IUserRelationship> selectedItemCallback;

                public IUserRelationship UserRelationship
                {
                    get
                    {
                        return iconFriend;
                    }
                }

                /// <summary>
                /// Fills the row without a mutual count. The add button is hidden for the signed-in
                /// user's own entry and for status "FRIEND". The button stays clickable unless a
                /// request has already been sent, so a pending request appears as a disabled
                /// button.
                /// </summary>
                public void SetFriendItem(IUserRelationship friend)
                {
                    iconFriend = friend;

                    addressBookUserContactFriendItemLView.SetHeadIcon(friend.HeadIconDataUrl);
                    addressBookUserContactFriendItemLView.SetName(friend.Name);
                    addressBookUserContactFriendItemLView.SetPreferredName(friend.PreferredUsername);
                    addressBookUserContactFriendItemLView.ShowMutualCount(false);

                    if (iconFriend.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        addressBookUserContactFriendItemLView.ShowAddButton(friend.Status.Equals("FRIEND") ? false : true);
                    }
                    else
                    {
                        addressBookUserContactFriendItemLView.ShowAddButton(false);
                    }

                    addressBookUserContactFriendItemLView.SetAddButtonInteractable(iconFriend.Status != FriendshipStatus.SendRequest);
                }

                /// <summary>
                /// Same as the single-argument overload, except the mutual-friend count is shown
                /// and set, for example 4 for four shared friends.
                /// </summary>
                public void SetFriendItem(IUserRelationship friend, int mutualCount)
                {
                    iconFriend = friend;

                    addressBookUserContactFriendItemLView.SetHeadIcon(friend.HeadIconDataUrl);
                    addressBookUserContactFriendItemLView.SetName(friend.Name);
                    addressBookUserContactFriendItemLView.SetPreferredName(friend.PreferredUsername);
                    addressBookUserContactFriendItemLView.ShowMutualCount(true);
                    addressBookUserContactFriendItemLView.SetMutualCount(mutualCount);

                    if (iconFriend.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        addressBookUserContactFriendItemLView.ShowAddButton(friend.Status.Equals("FRIEND") ? false : true);
                    }
                    else
                    {
                        addressBookUserContactFriendItemLView.ShowAddButton(false);
                    }

                    addressBookUserContactFriendItemLView.SetAddButtonInteractable(iconFriend.Status != FriendshipStatus.SendRequest);
                }

                public void SetMutualCount(int mutualCount)
                {
                    addressBookUserContactFriendItemLView.ShowMutualCount(true);
                    addressBookUserContactFriendItemLView.SetMutualCount(mutualCount);
                }

                /// <summary>
                /// The caller decides whether to show the button, but the row for the signed-in
                /// user always keeps it hidden.
                /// </summary>
                public void ShowAddFriendButton(bool bShow)
                {
                    if (iconFriend.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        addressBookUserContactFriendItemLView.ShowAddButton(bShow);
                    }
                    else
                    {
                        Debug.Log("[AddressBookUserContactFriendItemLController][ShowAddFriendButton] filter yourself");
                        addressBookUserContactFriendItemLView.ShowAddButton(false);
                    }
                }


                /// <summary>
                /// Acts only when the stored status is None. The button is disabled straight away,
                /// before the request completes, and a telemetry event is raised with a fixed
                /// source label.
                /// </summary>
                public void OnSendFriendRequestButtonPress()
                {
                    if (iconFriend.Status == FriendshipStatus.None)
                    {                        
                        SendFriendRequest(this.iconFriend);
                        addressBookUserContactFriendItemLView.SetAddButtonInteractable(false);
                        EventBus.TriggerEvent(new TelemetryAddFriendEvent("Friends of friend"));
                    }
                }
                
                /// <summary>
                /// The current Unix time in milliseconds is passed as the request time and sent
                /// back to both callbacks. The local callbacks capture user, so success raises
                /// FriendRequestSentEvent for the same relationship. A failure is only logged.
                /// </summary>
                private void SendFriendRequest(IUserRelationship user)
                {
                    VRMeetingAddressBookDataManager.instance.SendFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                        OnSendFriendRequestCompleted/*OnCompleted*/, OnSendFriendRequestFailed/*OnFailed*/);

                    void OnSendFriendRequestCompleted(FriendGraphSession session, long requestTime)
                    {
                        Debug.Log($"[AddressBookUserContactFriendItemLController][OnSendFriendRequestCompleted] {requestTime}");
                        EventBus.TriggerEvent(new FriendRequestSentEvent(user));
                    }

                    void OnSendFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                    {
                        Debug.Log($"[AddressBookUserContactFriendItemLController][OnSendFriendRequestFailed] {requestTime}");
                    }
                }

                

                /// <summary>
                /// The log writes the username through SyncStringUtils.GetHideString rather than in
                /// full, and the stored relationship is then passed to the owner's callback.
                /// </summary>
                public void OnUserPressed()
                {
                    Debug.Log($"[AddressBookUserContactFriendItemLController][OnUserPressed] Select {SyncStringUtils.GetHideString(UserRelationship.PreferredUsername, 3)}");
                    selectedItemCallback?.Invoke(UserRelationship);
                }
            }
        }
    }
}
