/*
 * Turns friend-graph notifications and local app events into updates of the cached friend-graph
 * state and into EventBus events. Chat notifications are resolved with GetChat, or by a lookup in
 * chatsList, and published as FriendGraphChatsChanged or FriendGraphChatUpdateEvent. Friend-group
 * member changes are forwarded after a basic payload check. Local events such as avatar change,
 * room join, BRB mode and status change rewrite the cached `me` record's status and location. When
 * either show-setting is on, they also push those values to the server with
 * SetUserOnlineLocationAndStatus, start or stop the status heartbeat, and re-serialize the current
 * user into the network room data. Most handlers first require `isInit` and a non-null
 * `friendGraphSession`, and all of them expect `me` to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.BRB;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.Multiplayer;
using VRMeeting.NewLobby.Events;
using VRMeeting.Users;
using UserRelationship = FriendGraph.Model.UserRelationship;
using UserStatus = VRMeeting.Users.UserStatus;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate,
        IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate,
        ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate,
        IFriendGroupMemberUpdateDelegate
    {
        #region Notification handlers

        /// <summary>
        /// Dispatches on the notification's Operation. Join, Add and Remove fetch the chat from the
        /// server before publishing. Leave works only from the local chatsList and never calls the
        /// server. Any other operation is ignored. Fetch failures are only logged, so no event is
        /// raised when a fetch fails.
        /// </summary>
        private void ProcessChatNotification(INotificationEventArgs<IChatNotification> notification)
        {
            if (notification == null)
            {
                return;
            }
            switch (notification.Operation)
            {
                case Operation.Join:
                    {
                        Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][Join] Get chat by Iri:" + notification.EventArgs.TargetChatIri);
                        // The current Unix time in milliseconds is passed as the request time. The
                        // callbacks receive it back as `requestTime`, and the Add and Remove
                        // branches forward it in the update event.
                        GetChat(notification.EventArgs.TargetChatIri,
                            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                            (session, requestTime, response) =>
                            {
                                Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatJoinCompleted] targetIri:" + notification.EventArgs.TargetChatIri);
                                // A joined chat is always published in the second list slot of
                                // FriendGraphChatsChanged, with the first slot null. Unlike Add
                                // and Remove, there is no membership check here.
                                EventBus.TriggerEvent(new FriendGraphChatsChanged(null, new List<IChat> { response }));
                            },
                            (session, requestTime, errorResponse) =>
                            {
                                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatJoinFailed] targetIri:" + notification.EventArgs.TargetChatIri);
                            });
                        break;
                    }
                case Operation.Add:
                    {
                        Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][Add] Get chat by Iri:" + notification.EventArgs.TargetChatIri);
                        GetChat(notification.EventArgs.TargetChatIri,
                            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                            (session, requestTime, response) =>
                            {
                                Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatAddCompleted] targetIri:" + notification.EventArgs.TargetChatIri);
                                // Scans every member of the fetched chat against `me.Iri`. The
                                // loop does not stop at a match, but the result is the same. It
                                // needs `response.Member.Data` to be non-null and `me` to be set.
                                bool isMember = false;
                                foreach (IUserRelationship member in response.Member.Data)
                                {
                                    if (member.Iri == me.Iri)
                                    {
                                        isMember = true;
                                    }
                                }
                                // If the current user is a member, the chat is reported as an
                                // update carrying the request time. The return keeps the
                                // list-change event below from also firing.
                                if (isMember)
                                {
                                    EventBus.TriggerEvent(new FriendGraphChatUpdateEvent(response, requestTime));
                                    return;
                                }
                                // When the current user is not among the members, the chat goes in
                                // the second list slot, the same slot the Join branch uses.
                                EventBus.TriggerEvent(new FriendGraphChatsChanged(null, new List<IChat> { response }));
                            },
                            (session, requestTime, errorResponse) =>
                            {
                                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatAddFailed] targetIri:" + notification.EventArgs.TargetChatIri);
                            });
                        break;
                    }
                case Operation.Remove:
                    {
                        Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][Remove] Get chat by Iri:" + notification.EventArgs.TargetChatIri);
                        GetChat(notification.EventArgs.TargetChatIri,
                            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                            (session, requestTime, response) =>
                            {
                                Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatRemoveCompleted] targetIri:" + notification.EventArgs.TargetChatIri);
                                // Same membership scan as the Add branch, run on the chat fetched
                                // after the removal.
                                bool isMember = false;
                                foreach (IUserRelationship member in response.Member.Data)
                                {
                                    if (member.Iri == me.Iri)
                                    {
                                        isMember = true;
                                    }
                                }
                                // If the current user is still listed as a member after the
                                // removal, the chat is only updated rather than reported as a list
                                // change.
                                if (isMember)
                                {
                                    EventBus.TriggerEvent(new FriendGraphChatUpdateEvent(response, requestTime));
                                    return;
                                }
                                // When the current user is no longer a member, the chat goes in
                                // the first list slot. This is the slot the Leave branch and
                                // HandleChatListChangeNotification also use.
                                EventBus.TriggerEvent(new FriendGraphChatsChanged(new List<IChat> { response }, null));
                            },
                            (session, requestTime, errorResponse) =>
                            {
                                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessChatNotification][onGetChatRemoveFailed] targetIri:" + notification.EventArgs.TargetChatIri);
                            });
                        break;
                    }
                case Operation.Leave:
                    {
                        Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification][Leave] Get chat by Iri:" + notification.EventArgs.TargetChatIri);
                        // Leave does not query the server. It takes the first chat in chatsList
                        // whose TargetIri equals the notification's chat Iri.
                        IChat chat = null;
                        for (int chatIter = 0; chatIter < chatsList.Count; chatIter++)
                        {
                            if (chatsList[chatIter].TargetIri == notification.EventArgs.TargetChatIri)
                            {
                                chat = chatsList[chatIter];
                                break;
                            }
                        }
                        if (chat == null)
                        {
                            // Chat in the notification doesn't exist in queue. Create a temp chat data for triggering event.

                            Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatNotification] this chat iri doesn't in queue for leave operation. iri:" + notification.EventArgs.TargetChatIri);
                            // The placeholder is a group chat that holds only the target Iri, with
                            // empty strings, null fields and a zero read status. Subscribers can
                            // still match it by Iri even though the chat was never loaded.
                            chat = new Chat(null, "", null, "", ChatType.Group_Chat, notification.EventArgs.TargetChatIri, new ReadStatus(0, ""));
                        }
                        if (chat != null)
                        {
                            EventBus.TriggerEvent(new FriendGraphChatsChanged(new List<IChat> { chat }, null));
                        }

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Any profile notification triggers a fresh GetChat, and the result is always published as
        /// a FriendGraphChatUpdateEvent with the request time. There is no membership check. A
        /// failure is only logged.
        /// </summary>
        private void ProcessChatProfileNotification(INotificationEventArgs<IChatProfileNotification> notification)
        {
            if (notification == null)
            {
                return;
            }
            Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatProfileNotification]");
            GetChat(notification.EventArgs.TargetChatIri,
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatProfileNotification][onGetChatCompleted] targetIri:" + notification.EventArgs.TargetChatIri);
                    EventBus.TriggerEvent(new FriendGraphChatUpdateEvent(response, requestTime));
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][ProcessChatProfileNotification][onGetChatFailed] targetIri:" + notification.EventArgs.TargetChatIri);
                });
            return;
        }

        /// <summary>
        /// Only the first entry of ObjectUserList is used, and its Iri is treated as the chat Iri.
        /// Further entries are ignored. A null or empty list is logged as an error and the
        /// notification is dropped.
        /// </summary>
        private void ProcessChatListNotification(INotificationEventArgs<IUsersListNotification> notification)
        {
            if (notification == null)
            {
                return;
            }
            Debug.Log("[VRMeetingAddressBookDataManager][ProcessChatListNotification]");
            if (notification.EventArgs.ObjectUserList == null
                || notification.EventArgs.ObjectUserList.Length == 0)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessChatListChangeNotificationQueue] Unexpected case.");
                return;
            }

            // For example, a list holding one entry with Iri "x" leads to
            // HandleChatListChangeNotification("x").
            string targetCharIri = notification.EventArgs.ObjectUserList[0].Iri;

            HandleChatListChangeNotification(targetCharIri);
        }

        /// <summary>
        /// Forwards the group Iri and a List copy of the members array as
        /// FriendGraphFriendGroupMemberAdded. A null or empty member array is logged as an error
        /// and no event is raised.
        /// </summary>
        private void ProcessFriendGroupMemberAddNotification(INotificationEventArgs<IFriendGroupMemberChangeNotification> notification)
        {
            if (notification == null)
            {
                return;
            }
            Debug.Log("[VRMeetingAddressBookDataManager][ProcessFriendGroupMemberAddNotification]");
            if (notification.EventArgs.Members == null
                || notification.EventArgs.Members.Length == 0)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessFriendGroupMemberAddNotification] Unexpected case.");
                return;
            }

            // Trigger Event in event bus.
            EventBus.TriggerEvent(new FriendGraphFriendGroupMemberAdded(notification.EventArgs.Iri, notification.EventArgs.Members.ToList()));
        }

        /// <summary>
        /// Mirrors the add handler but raises FriendGraphFriendGroupMemberRemoved. The same null or
        /// empty member check blocks the event.
        /// </summary>
        private void ProcessFriendGroupMemberRemoveNotification(INotificationEventArgs<IFriendGroupMemberChangeNotification> notification)
        {
            if (notification == null)
            {
                return;
            }
            Debug.Log("[VRMeetingAddressBookDataManager][ProcessFriendGroupMemberRemoveNotification]");
            if (notification.EventArgs.Members == null
                || notification.EventArgs.Members.Length == 0)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][ProcessFriendGroupMemberRemoveNotification] Unexpected case.");
                return;
            }

            // Trigger Event in event bus.
            EventBus.TriggerEvent(new FriendGraphFriendGroupMemberRemoved(notification.EventArgs.Iri, notification.EventArgs.Members.ToList()));
        }



        /// <summary>
        /// Uses the same lookup as the Leave branch. It takes the first chatsList entry matching
        /// the Iri, or builds a placeholder group chat that carries only that Iri. The chat is then
        /// published in the first list slot of FriendGraphChatsChanged.
        /// </summary>
        private void HandleChatListChangeNotification(string targetCharIri)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][HandleChatListChangeNotification]");
            // Find updated chat and trigger event.
            IChat chat = null;
            for (int chatIter = 0; chatIter < chatsList.Count; chatIter++)
            {
                if (chatsList[chatIter].TargetIri == targetCharIri)
                {
                    chat = chatsList[chatIter];
                    break;
                }
            }
            if (chat == null)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][HandleChatListChangeNotification] Can't find the iri in queue, create temp chat.");
                chat = new Chat(null, "", null, "", ChatType.Group_Chat, targetCharIri, new ReadStatus(0, ""));
            }
            if (chat != null)
            {
                EventBus.TriggerEvent(new FriendGraphChatsChanged(new List<IChat> { chat }, null));
            }
        }

        #endregion

        #region Event handler
        /// <summary>
        /// After the init and self-data guards, asks the avatar URL manager to fetch avatar data
        /// for the current user's Iri. On success it reads the head-icon URL from that manager,
        /// stores it on `me`, writes the re-serialized user data into the meeting user data and
        /// raises FriendGraphCurrentUserDataChanged. `me` is updated before the serialization and
        /// the event run. On failure only an error is logged and `me` is left unchanged.
        /// </summary>
        private void OnActivateAvatarChanged(ActivateAvatarChangedEvent theEvent)
        {
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] Avatar changed. Id: {0}",
               theEvent.avatarId));
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] Friend graph not init.");
                return;
            }
            if (me == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] No self data.");
                return;
            }
            // An empty Iri would give the avatar request nothing to look up, so the handler stops
            // here.
            if (string.IsNullOrEmpty(me.Iri))
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] No self iri.");
                return;
            }

            Debug.Log("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] Refresh my head icon url.");
            VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(
                new List<string> { me.Iri },
                () =>
                {
                    me.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(me.Iri);

                    VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());

                    EventBus.TriggerEvent(new FriendGraphCurrentUserDataChanged());
                },
                (errString) =>
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][OnActivateAvatarChanged] Failed to get my head icon url");
                });
        }

        /// <summary>
        /// Builds an SDK-type error response whose message and code are both the name of
        /// SDKErrorCodes.SessionNotExist.
        /// </summary>
        private ErrorResponse CreateSessionErrorResponse()
        {
            return new ErrorResponse()
            {
                errorType = ErrorResponse.ErrorType.SDK,
                Msg = SDKErrorCodes.SessionNotExist.ToString(),
                Code = SDKErrorCodes.SessionNotExist.ToString()
            };
        }

        /// <summary>
        /// When the player joins a room, the handler pushes the current status and location and
        /// then starts the heartbeat coroutine. The init guard here also covers
        /// UpdateMyStatusAndLocation, which has no guard of its own.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][OnPlayerJoinedRoom] Update my status.");
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnPlayerJoinedRoom] Friend graph not init.");
                return;
            }

            // This check runs before `me` is touched, unlike the other status handlers. With both
            // settings off, the handler leaves `me`, the server, the room data and the heartbeat
            // exactly as they were.
            if (showLocationSetting == false && showOnlineStatusSetting == false)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][OnPlayerJoinedRoom] Both settings of showing location and status are off. Do not update status and location.");
                return;
            }

            UpdateMyStatusAndLocation();

            // Start update status heartbeat coroutine.
            StartUserStatusHeartbeatCoroutine();
        }
        /// <summary>
        /// Computes the status for the new BRB state. When BRB is on the status is BeRightBack.
        /// When it is off, the user's stored status from VRMeetingDataManager is used. `me` is
        /// updated locally before the settings check, so the cached record changes even when
        /// nothing is sent.
        /// </summary>
        private void OnLocalBRBModeChanged(OnLocalBRBModeChangedEvent eventArg)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged]");
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged] Friend graph not init.");
                return;
            }

            string statusString = "";
            if (eventArg.isBRBMode)
            {
                statusString = UserStatusUtils.GetStatusString(UserStatus.BeRightBack);
            }
            else
            {
                statusString = UserStatusUtils.GetStatusString(VRMeetingDataManager.instance.UsersData.Me.Status);
            }
            string locationString = GetCurrentLocation();
            me.OnlineStatus = statusString;
            me.OnlineLocation = locationString;

            // Both settings off means no server request and no room-data update. The local `me`
            // values set above stay in place.
            if (showLocationSetting == false && showOnlineStatusSetting == false)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged] Both settings of showing location and status are off. Do not update status and location.");
                return;
            }

            string locationUrl = GetCurrentLocationUrl();
            // The start time is the current Unix time in milliseconds. It is sent with the request
            // and echoed back to the callbacks, which only log it.
            long startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged] Status {0}, location url: {1}, time: {2}.",
                statusString, locationUrl, startTime));
            // The request is not awaited. UpdateMyOnlineStatusLocationToNetworkRoom below runs at
            // once, so the room data is refreshed even if the server call later fails. Both
            // callbacks only log.
            SetUserOnlineLocationAndStatus(locationString,
                statusString,
                locationUrl,
                serviceName,
                startTime,
                (session, requestTime) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged] Update status success ({0}).", requestTime));
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalBRBModeChanged]Update status failed ({0}). Error: {1}", requestTime, errorResponse.Msg));
                });

            UpdateMyOnlineStatusLocationToNetworkRoom();
        }
        /// <summary>
        /// Follows the same sequence as the BRB handler, using the event's status instead of a BRB
        /// check. After sending, it also manages the heartbeat.
        /// </summary>
        private void OnLocalUserStatusChanged(LocalUserStatusChangedEvent theEvent)
        {
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged] Status: {0}", theEvent.status));
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged] Friend graph not init.");
                return;
            }
            // The status comes straight from the event, so an active BRB mode is not applied here,
            // unlike in GetCurrentStatus.
            string statusString = UserStatusUtils.GetStatusString(theEvent.status);
            string locationString = GetCurrentLocation();
            me.OnlineStatus = statusString;
            me.OnlineLocation = locationString;

            if (showLocationSetting == false && showOnlineStatusSetting == false)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged] Both settings of showing location and status are off. Do not update status and location.");
                return;
            }

            string locationUrl = GetCurrentLocationUrl();
            long startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged] Status {0}, location url: {1}, time: {2}.",
                statusString, locationUrl, startTime));
            SetUserOnlineLocationAndStatus(locationString,
                statusString,
                locationUrl,
                serviceName,
                startTime,
                (session, requestTime) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged] Update status success ({0}).", requestTime));
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][OnLocalUserStatusChanged]Update status failed ({0}). Error: {1}", requestTime, errorResponse.Msg));
                });

            // The heartbeat is stopped for Offline and started for any other status. Because this
            // step comes after the settings check, with both settings off the heartbeat is left in
            // whatever state it was.
            if (theEvent.status == UserStatus.Offline)
            {
                StopUserStatusHeartbeatCoroutine();
            }
            else
            {
                StartUserStatusHeartbeatCoroutine();
            }

            UpdateMyOnlineStatusLocationToNetworkRoom();
        }
        /// <summary>
        /// Public entry point that forces the Offline status. It follows the same guard,
        /// local-update and settings sequence as the event handlers, then stops the heartbeat. If
        /// both settings are off, it returns before the heartbeat is stopped.
        /// </summary>
        public void SetStatusOffline()
        {
            Debug.Log("[VRMeetingAddressBookDataManager][SetStatusOffline]");
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][SetStatusOffline] Friend graph not init.");
                return;
            }
            string statusString = UserStatusUtils.GetStatusString(UserStatus.Offline);
            string locationString = GetCurrentLocation();
            me.OnlineStatus = statusString;
            me.OnlineLocation = locationString;

            if (showLocationSetting == false && showOnlineStatusSetting == false)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][SetStatusOffline] Both settings of showing location and status are off. Do not update status and location.");
                return;
            }

            string locationUrl = GetCurrentLocationUrl();
            long startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SetStatusOffline] Status {0}, location url: {1}, time: {2}.",
                statusString, locationUrl, startTime));
            SetUserOnlineLocationAndStatus(locationString,
                statusString,
                locationUrl,
                serviceName,
                startTime,
                (session, requestTime) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SetStatusOffline] Update status success ({0}).", requestTime));
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SetStatusOffline] Update status failed ({0}). Error: {1}", requestTime, errorResponse.Msg));
                });

            // The heartbeat is stopped only after the offline request has been issued, not after
            // it completes.
            StopUserStatusHeartbeatCoroutine();

            UpdateMyOnlineStatusLocationToNetworkRoom();
        }

        /// <summary>
        /// Sends the status and location derived from the current session. It has no init guard, so
        /// callers must have checked `isInit` and `friendGraphSession` first, as OnPlayerJoinedRoom
        /// does. `me` must be non-null.
        /// </summary>
        private void UpdateMyStatusAndLocation()
        {
            Debug.Log("[VRMeetingAddressBookDataManager][UpdateMyStatusAndLocation]");

            // Uses GetCurrentStatus, so an active BRB mode takes precedence over the stored
            // status.
            string statusString = GetCurrentStatus();
            string locationString = GetCurrentLocation();
            me.OnlineStatus = statusString;
            me.OnlineLocation = locationString;

            if (showLocationSetting == false && showOnlineStatusSetting == false)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][UpdateMyStatusAndLocation] Both settings of showing location and status are off. Do not update status and location.");
                return;
            }

            string locationUrl = GetCurrentLocationUrl();
            long startTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][UpdateMyStatusAndLocation] Status {0}, location url: {1}, time: {2}.",
                statusString, locationUrl, startTime));
            SetUserOnlineLocationAndStatus(locationString,
                statusString,
                locationUrl,
                serviceName,
                startTime,
                (session, requestTime) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][UpdateMyStatusAndLocation] Update status success ({0}).", requestTime));
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][UpdateMyStatusAndLocation]Update status failed ({0}). Error: {1}", requestTime, errorResponse.Msg));
                });

            // Update my online status and location to network room for other player.
            UpdateMyOnlineStatusLocationToNetworkRoom();
        }

        /// <summary>
        /// Returns the BeRightBack status string whenever the meeting user is in BRB mode.
        /// Otherwise it returns the string for the user's stored status.
        /// </summary>
        private string GetCurrentStatus()
        {
            string status = "";

            if (VRMeetingDataManager.instance.UsersData.Me.IsBRBMode)
            {
                status = UserStatusUtils.GetStatusString(UserStatus.BeRightBack);
            }
            else
            {
                status = UserStatusUtils.GetStatusString(VRMeetingDataManager.instance.UsersData.Me.Status);
            }
            Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentStatus] Status string: " + status);
            return status;
        }
        /// <summary>
        /// Derives the location from the current file room. With no session or room data, the type
        /// is Unknown with empty data. A personal office created by the signed-in account gives
        /// AtHome with the owner name. Any other personal office gives Space. A non-personal room
        /// gives Meeting with the room description. The pair is then encoded by UserLocationUtils.
        /// </summary>
        private string GetCurrentLocation()
        {
            LocationType locationType = LocationType.Unknown;
            string locationData = "";
            // Location.
            if (null != VRMeetingDataManager.instance.SessionData
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    // If the team office belongs to me, show at home.
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        locationType = LocationType.AtHome;
                        locationData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ownerName;
                    }
                    else
                    {// If not, show at team space.
                        locationType = LocationType.Space;
                        // The Space data joins the owner name and creator account with "|". For
                        // example, owner "Alex" and creator "acct1" give "Alex|acct1".
                        locationData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ownerName + "|" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
                    }
                }
                else
                {// Not personal office, show at meeting.
                    locationType = LocationType.Meeting;
                    locationData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.description;
                }

            }

            return UserLocationUtils.GetLocationString(locationType, locationData);
        }
        /// <summary>
        /// Only personal offices get a location URL, which is the user Iri looked up from the room
        /// creator's account. Meetings, a missing session or missing room data yield an empty
        /// string.
        /// </summary>
        private string GetCurrentLocationUrl()
        {
            string locationUrl = "";

            if (null != VRMeetingDataManager.instance.SessionData
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentLocationUrl] Is personal office. Get location url by room creator account.");
                locationUrl = GetUserIriByBRARIBEXAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }
            else
            {
                Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentLocationUrl] Not a personal office.");
            }

            return locationUrl;
        }

        /// <summary>
        /// Parses the location and status strings cached on `me` back into their type and data
        /// fields. If `me` is null, the returned info keeps its default field values.
        /// </summary>
        public UserOnLineLocationInfo GetMyParsedOnLineLocationStatusInfo()
        {
            UserOnLineLocationInfo theInfo = new UserOnLineLocationInfo();
            if (null != me)
            {
                // The location string is split into type and data through out parameters that
                // write directly into the info object's fields.
                UserLocationUtils.GetUserLocation(me.OnlineLocation, out theInfo.parsedLocationType, out theInfo.parsedLocationData);
                theInfo.parsedStatusType = UserStatusUtils.GetStatusType(me.OnlineStatus);
            }
            return theInfo;
        }

        /// <summary>
        /// Writes the current user's serialized data into the meeting user data and raises
        /// FriendGraphCurrentUserDataChanged. The status handlers call it last so the room sees the
        /// values they just set on `me`.
        /// </summary>
        private void UpdateMyOnlineStatusLocationToNetworkRoom()
        {
            Debug.Log("[VRMeetingAddressBookDataManager][UpdateMyOnlineStatusLocationToNetworkRoom]");

            VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());

            EventBus.TriggerEvent(new FriendGraphCurrentUserDataChanged());
        }

        /// <summary>
        /// Changes the nickname on the first friendList entry whose Iri matches, editing that
        /// object in place. An Iri with no match leaves the list unchanged and reports nothing.
        /// </summary>
        public void UpdateFriendNickNameToFriendList(string friendIri, string newNickName)
        {
            foreach (UserRelationship userRelation in friendList)
            {
                if (userRelation.Iri == friendIri)
                {
                    userRelation.NickName = newNickName;
                    break;
                }
            }
        }
        #endregion
    }
}
