/*
 * Applies queued lock commands to the room-wide and per-user host-control status, and runs the
 * group teleport features: listing teleport regions, placing online users on the spots of a chosen
 * region, relaying teleports that arrive over the network, tracking summon expiry times and
 * opening portals to other rooms. State is shared through fields: roomLockEventList and
 * userLockEventList are drained by the two Update methods, groupTeleportRegions is filled by
 * StartListeningGroupTeleportEvent and read by the region handlers, userAssembleGroupTable and
 * savedAssembleGroupList are written by the summon handlers and sent out with user info, and
 * portalVersionDataList is filled by InitPortalDataCoroutine. OpenPortal can only find a room
 * token after that coroutine has copied the matching portal data.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.GroupTeleport;
using VRMeeting.Multiplayer;
using System.Collections;
using System.Collections.Generic;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Drains roomLockEventList into hostControlStatus. Each queued event sets one room flag,
        /// in queue order, so when two events carry the same command the later one wins. A command
        /// not listed in the switch is ignored, but it is still removed by the Clear below.
        /// </summary>
        void UpdateRoomLockEvent()
        {
            // With nothing queued the status is left as it is, and there is nothing to clear.
            if (roomLockEventList == null || roomLockEventList.Count <= 0)
            {
                return;
            }

            foreach (QueuedLockEvent lockEvent in roomLockEventList)
            {
                switch (lockEvent.command)
                {
                    case HostControlCommand.LockAll:
                        // LockAll is handed to SetRoomLockAll as a single call rather than being
                        // set flag by flag here.
                        hostControlStatus.SetRoomLockAll(lockEvent.isLock);
                        break;
                    case HostControlCommand.LockUseMic:
                        hostControlStatus.IsRoomMute = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockTeleport:
                        hostControlStatus.IsRoomTeleportLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockShare:
                        hostControlStatus.IsRoomShareLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockToSeat:
                        hostControlStatus.IsRoomForceSeat = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockCamera:
                        hostControlStatus.IsRoomSnapshotLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockDrawing:
                        hostControlStatus.IsRoom3dDrawingLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockLaser:
                        hostControlStatus.IsRoomLaserPenLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockTeamNote:
                        hostControlStatus.IsRoomTeamNoteLock = lockEvent.isLock;
                        break;
                    case HostControlCommand.LockEmoji:
                        hostControlStatus.IsRoomEmojiLock = lockEvent.isLock;
                        break;
                }
            }
            // Clearing after the loop stops the same events from being applied again on the next
            // call. Clearing inside the foreach would throw, because the list would change during
            // enumeration.
            roomLockEventList.Clear();
        }

        /// <summary>
        /// Finds the local user's entry in tempAllIndUserData by matching the profile Id. It
        /// applies every queued user lock event that targets the local user or All to that entry.
        /// Events for other users go to UpdateAllIndividualUsersData or UpdateSingleUserData. The
        /// result is the local entry, or null when the local user is missing from the array and no
        /// event targets them.
        /// </summary>
        HostControlIndividualUserStatusData UpdateUserLockEvent(HostControlAllIndUserStatusData tempAllIndUserData)
        {
            HostControlIndividualUserStatusData tempIndUserData = null;
            string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            // Get local user data
            for (int i = 0; i < tempAllIndUserData.usersStatus.Length; i++)
            {
                // The first match wins. The entry is a reference to the array element, because the
                // type accepts null and new, so the field writes below also change
                // tempAllIndUserData.
                if (tempAllIndUserData.usersStatus[i].userId == userId)
                {
                    tempIndUserData = tempAllIndUserData.usersStatus[i];
                    break;
                }
            }

            // With no queued events, the local entry is returned unchanged, or null if it was not
            // found.
            if (userLockEventList == null || userLockEventList.Count <= 0)
            {
                return tempIndUserData;
            }

            foreach (QueuedLockEvent lockEvent in userLockEventList)
            {
                if (lockEvent.targetUserId == userId || lockEvent.targetUserId == All)
                {
                    // A local user who is missing from the array gets a fresh object. That object
                    // is returned but is not inserted into tempAllIndUserData.
                    if (tempIndUserData == null)
                    {
                        tempIndUserData = new HostControlIndividualUserStatusData();
                    }

                    switch (lockEvent.command)
                    {
                        // LockAll sets all nine per-user flags to the same value. Note that
                        // LockTeamNote maps to lockAnnotation, not to a field named after the team
                        // note.
                        case HostControlCommand.LockAll:
                            tempIndUserData.mute = lockEvent.isLock;
                            tempIndUserData.lockTeleport = lockEvent.isLock;
                            tempIndUserData.lockShare = lockEvent.isLock;
                            tempIndUserData.lockToSeat = lockEvent.isLock;
                            tempIndUserData.lockSnapshot = lockEvent.isLock;
                            tempIndUserData.lockDrawingPen = lockEvent.isLock;
                            tempIndUserData.lockEmoji = lockEvent.isLock;
                            tempIndUserData.lockLaserPen = lockEvent.isLock;
                            tempIndUserData.lockAnnotation = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockUseMic:
                            tempIndUserData.mute = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockTeleport:
                            tempIndUserData.lockTeleport = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockShare:
                            tempIndUserData.lockShare = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockToSeat:
                            tempIndUserData.lockToSeat = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockCamera:
                            tempIndUserData.lockSnapshot = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockDrawing:
                            tempIndUserData.lockDrawingPen = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockEmoji:
                            tempIndUserData.lockEmoji = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockLaser:
                            tempIndUserData.lockLaserPen = lockEvent.isLock;
                            break;
                        case HostControlCommand.LockTeamNote:
                            tempIndUserData.lockAnnotation = lockEvent.isLock;
                            break;
                    }

                    // An All event is applied both to the local entry above and, through this
                    // call, to every user's stored data.
                    if (lockEvent.targetUserId == All)
                    {
                        UpdateAllIndividualUsersData(lockEvent.command, lockEvent.isLock);
                    }
                }
                else if (lockEvent.targetUserId == All)
                {
                    UpdateAllIndividualUsersData(lockEvent.command, lockEvent.isLock);
                }
                else
                {
                    // Events aimed at a single other user only update that user's stored data. The
                    // local entry is not touched.
                    UpdateSingleUserData(lockEvent.targetUserId, lockEvent.command, lockEvent.isLock);
                }
            }
            // Cleared only after the whole queue has been processed, so each event is applied
            // exactly once.
            userLockEventList.Clear();

            return tempIndUserData;
        }

        /// <summary>
        /// Caches every HostControlGroupTeleportRegion found in the scene. The three region
        /// handlers are subscribed only when that lookup gives a non-null array. The assemble and
        /// summon handlers below are subscribed in either case.
        /// </summary>
        private void StartListeningGroupTeleportEvent()
        {
            groupTeleportRegions = GameObject.FindObjectsOfType<HostControlGroupTeleportRegion>();
            if (groupTeleportRegions != null)
            {
                EventBus.StartListeningEvent<HostControlRequestGroupTeleportRegionDataEvent>(OnHostControlRequestGroupTeleportRegionDataEvent);
                EventBus.StartListeningEvent<HostControlRequestGroupTeleportToSpecificRegionEvent>(OnHostControlRequestGroupTeleportToSpecificRegionEvent);
                EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent>(OnHostControlBeRequestGroupTeleportEvent);
            }
            else
            {
                Debug.LogError("[" + TAG + "::OnEnable] groupTeleportRegions is null");
            }

            // These five subscriptions do not depend on the regions, and
            // StopListeningGroupTeleportEvent removes them in the same unconditional way.
            EventBus.StartListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupRequestUserInfoEvent>(OnAssembleGroupRequestUserInfo);
            EventBus.StartListeningEvent<VRMeeting.GroupTeleportSummon.RequestToSummonUserEvent>(OnRequestToSummonUsers);
            EventBus.StartListeningEvent<VRMeeting.GroupTeleportSummon.OtherPlayerSummonEvent>(OnOtherPlayerSummon);
            EventBus.StartListeningEvent<VRMeeting.GroupTeleportSummon.SummonStartWaitTeleportEvent>(OnSummonStartWaitTeleport);
            EventBus.StartListeningEvent<VRMeeting.GroupTeleportSummon.SummonToTeleportEvent>(OnSummonToTeleport);
        }

        /// <summary>
        /// Mirrors StartListeningGroupTeleportEvent. The region handlers are unsubscribed under the
        /// same null test, so every subscription made there has a matching removal here.
        /// </summary>
        private void StopListeningGroupTeleportEvent()
        {
            if (groupTeleportRegions != null)
            {
                EventBus.StopListeningEvent<HostControlRequestGroupTeleportRegionDataEvent>(OnHostControlRequestGroupTeleportRegionDataEvent);
                EventBus.StopListeningEvent<HostControlRequestGroupTeleportToSpecificRegionEvent>(OnHostControlRequestGroupTeleportToSpecificRegionEvent);
                EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent>(OnHostControlBeRequestGroupTeleportEvent);
            }

            EventBus.StopListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupRequestUserInfoEvent>(OnAssembleGroupRequestUserInfo);
            EventBus.StopListeningEvent<VRMeeting.GroupTeleportSummon.RequestToSummonUserEvent>(OnRequestToSummonUsers);
            EventBus.StopListeningEvent<VRMeeting.GroupTeleportSummon.OtherPlayerSummonEvent>(OnOtherPlayerSummon);
            EventBus.StopListeningEvent<VRMeeting.GroupTeleportSummon.SummonStartWaitTeleportEvent>(OnSummonStartWaitTeleport);
            EventBus.StopListeningEvent<VRMeeting.GroupTeleportSummon.SummonToTeleportEvent>(OnSummonToTeleport);
        }

        /// <summary>
        /// Answers a request for the region list. It builds one entry per cached region, carrying
        /// only its name, and sends the result back through
        /// HostControlRetrieveGroupTeleportRegionDataEvent.
        /// </summary>
        void OnHostControlRequestGroupTeleportRegionDataEvent(HostControlRequestGroupTeleportRegionDataEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportRegionDataEvent][Enter]");

            // Collect group teleport regions
            HostControlGroupTeleportWholeRegionsData tempAllRegionsData = new HostControlGroupTeleportWholeRegionsData();
            if (groupTeleportRegions != null)
            {
                // The array has the same length and order as groupTeleportRegions, so index i in
                // the reply refers to the same region as index i in the cache.
                tempAllRegionsData.regions = new HostControlGroupTeleportRegionData[groupTeleportRegions.Length];
                for (int i = 0; i < groupTeleportRegions.Length; i++)
                {
                    HostControlGroupTeleportRegionData tempRegionData = new HostControlGroupTeleportRegionData();
                    tempRegionData.regionName = groupTeleportRegions[i].GetRegionName();
                    tempAllRegionsData.regions[i] = tempRegionData;
                }
            }
            // The reply is sent even when no regions are cached. In that case regions is left at
            // whatever default the data class gives it.
            EventBus.TriggerEvent<HostControlRetrieveGroupTeleportRegionDataEvent>(new HostControlRetrieveGroupTeleportRegionDataEvent(tempAllRegionsData));
            Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportRegionDataEvent][Leave]");
        }

        /// <summary>
        /// Teleports online users into the named region. First, users whose names appear in
        /// SpecifySpotData are sent to their fixed spot index. Next, every other user is given the
        /// lowest spot still free. Finally, the host teleports locally to the region's host spot.
        /// Each remote user is told through SendHostControlGroupTeleportSingleUserMessage.
        /// </summary>
        void OnHostControlRequestGroupTeleportToSpecificRegionEvent(HostControlRequestGroupTeleportToSpecificRegionEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Try to teleport users to region : " + inEvent.RegionName);
            HostControlGroupTeleportRegion tempTargetRegion = null;
            // The first region whose name matches is used. If no region matches, tempTargetRegion
            // stays null and the whole method does nothing beyond the opening log.
            for (int i = 0; i < groupTeleportRegions.Length; i++)
            {
                if (inEvent.RegionName == groupTeleportRegions[i].GetRegionName())
                {
                    tempTargetRegion = groupTeleportRegions[i];
                    break;
                }
            }

            if (tempTargetRegion != null)
            {
                Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] The host spot of target region is at " + (tempTargetRegion.GetHostSpot() != null ? tempTargetRegion.GetHostSpot().transform.position.ToString() : "null"));

                // Teleport users 
                HostControlGroupTeleportLocation[] tempTargetSpots = tempTargetRegion.GetSpots();
                if (tempTargetSpots != null)
                {
                    GroupTeleportSpecifySpotData specifySpotData = inEvent.SpecifySpotData;

                    // Used as a set of spot indices already taken by file-specified users. Only
                    // the keys matter, and the stored 0 is never read.
                    Dictionary<int, int> occupySpotsDic = new Dictionary<int, int>();
                    // The count is read once. Both passes below walk AllOnlineUsers from index 0
                    // to total.
                    int total = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length;

                    if (specifySpotData != null)
                    {
                        Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle users specify in file...Begin");
                        for (int i = 0; i < total; i++)
                        {
                            string userId = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Id;
                            string userName = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Name;
                            // The spot file is keyed by display name, not by Id, so two online
                            // users with the same name are both sent to that name's spot.
                            if (specifySpotData.Spots.ContainsKey(userName))
                            {
                                int tempSpotIdx = specifySpotData.Spots[userName];
                                // An index outside the spot array is skipped here. Because the
                                // name is still in Spots, the free-user pass also skips that user,
                                // so they get no teleport at all. For example, Spots {"A":5} with
                                // 4 spots leaves A where they are.
                                if(tempSpotIdx >= 0 && tempSpotIdx < tempTargetSpots.Length)
                                {
                                    // Marks the spot as taken before any free user is placed, so
                                    // the second pass never hands the same spot to a free user.
                                    occupySpotsDic[tempSpotIdx] = 0;
                                    Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Name is specified a spot: " + userName.GetHideString(1) + " - " + tempSpotIdx);

                                    // Send message to target user
                                    VRMeetingMultiplayerManager.instance.SendHostControlGroupTeleportSingleUserMessage(
                                        userId,
                                        tempTargetSpots[tempSpotIdx].transform.position,
                                        tempTargetSpots[tempSpotIdx].transform.rotation.eulerAngles,
                                        tempTargetRegion.GetRegionName());
                                }
                            }
                        }
                        Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle users specified in file...End");
                    }

                    // Handle users that not specify in file
                    Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle free users not specified in file...Begin");
                    // Walks the spot indices in ascending order and is shared by all free users,
                    // so each spot goes to at most one of them.
                    int emptySpotsCounter = 0;

                    for (int i=0;i<total;i++)
                    {
                        string userId = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Id;
                        string userName = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Name;
                        // A free user is anyone when no file was given, or anyone whose name is
                        // not in the file.
                        if(specifySpotData == null || !specifySpotData.Spots.ContainsKey(userName))
                        {
                            // Skip the spot has be occupied
                            while(occupySpotsDic.ContainsKey(emptySpotsCounter))
                            {
                                emptySpotsCounter++;
                            }

                            // Once the spots run out, the loop stops and the remaining free users
                            // get no message. For example, 3 free spots and 5 free users means the
                            // last 2 users in AllOnlineUsers order are not moved.
                            if(emptySpotsCounter >= tempTargetSpots.Length)
                            {
                                break;
                            }

                            Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Inform user id : " + userId + " to spot index : " + (emptySpotsCounter) + ", pos : " + tempTargetSpots[emptySpotsCounter].transform.position.ToString() + ", rot : " + tempTargetSpots[emptySpotsCounter].transform.rotation.eulerAngles.ToString());

                            // Send message to target user
                            VRMeetingMultiplayerManager.instance.SendHostControlGroupTeleportSingleUserMessage(
                                userId,
                                tempTargetSpots[emptySpotsCounter].transform.position, 
                                tempTargetSpots[emptySpotsCounter].transform.rotation.eulerAngles,
                                tempTargetRegion.GetRegionName());

                            // Moves past the spot just assigned. The while loop above then also
                            // skips any file-taken spots that follow it.
                            emptySpotsCounter++;
                        }
                    }
                    Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle free users not specified in file...End");
                }
                else
                {
                    Debug.LogError("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] tempTargetSpots are null.Do nothing.");
                }

                // Handle host with additional spot
                Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle host self...Begin");
                // The host spot is handled even when the region has no user spots, so the host can
                // still move alone.
                HostControlGroupTeleportLocation tempHostSpot = tempTargetRegion.GetHostSpot();
                if (tempHostSpot != null)
                {
                    Vector3 tempRotBuffer = tempHostSpot.transform.rotation.eulerAngles;
                    Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Self teleport to Pos : " + tempHostSpot.transform.position.x + "," + tempHostSpot.transform.position.y + ", " + tempHostSpot.transform.position.z + ", Rot : " + tempRotBuffer.x + ", " + tempRotBuffer.y + ", " + tempRotBuffer.z);

                    // The host teleports by raising HostControlBeRequestedToGroupTeleportEvent
                    // directly. This is the same event that
                    // OnHostControlBeRequestGroupTeleportEvent raises for remote users, so one
                    // listener carries out the move in both cases.
                    EventBus.TriggerEvent<HostControlBeRequestedToGroupTeleportEvent>(new HostControlBeRequestedToGroupTeleportEvent(
                        tempHostSpot.transform.position.x, 
                        tempHostSpot.transform.position.y, 
                        tempHostSpot.transform.position.z, 
                        tempRotBuffer.x, 
                        tempRotBuffer.y, 
                        tempRotBuffer.z,
                        tempTargetRegion.GetRegionName()));
                }
                else
                {
                    Debug.LogError("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] tempHostSpot is null.Do nothing.");
                }
                Debug.Log("[" + TAG + "::OnHostControlRequestGroupTeleportToSpecificRegionEvent] Handle host self...End");
            }
        }

        /// <summary>
        /// Handles a teleport order from the network. It copies the received position, Euler
        /// rotation and region name into the same local event the host raises for itself, so that
        /// listener performs the actual move.
        /// </summary>
        void OnHostControlBeRequestGroupTeleportEvent(VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestGroupTeleportEvent] Pos : " + inEvent.PosX + "," + inEvent.PosY + ", " + inEvent.PosZ + ", Rot : " + inEvent.RotX + ", " + inEvent.RotY + ", " + inEvent.RotZ);

            // Notice external mgr to implement the teleport function
            EventBus.TriggerEvent<HostControlBeRequestedToGroupTeleportEvent>(new HostControlBeRequestedToGroupTeleportEvent(
                inEvent.PosX,
                inEvent.PosY,
                inEvent.PosZ,
                inEvent.RotX,
                inEvent.RotY,
                inEvent.RotZ,
                inEvent.RegionName));
        }

        /// <summary>
        /// Replies to a request for online user info with AssembleGroupResponseUserInfoEvent,
        /// always including userAssembleGroupTable and savedAssembleGroupList. An empty room
        /// replies at once with null info. Otherwise the account Ids are looked up asynchronously,
        /// and both the success and failure callbacks reply, so a requester always gets an answer.
        /// That answer carries null info on failure.
        /// </summary>
        void OnAssembleGroupRequestUserInfo(VRMeeting.Events.AssembleGroup.AssembleGroupRequestUserInfoEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnAssembleGroupRequestUserInfo]");

            if (VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length == 0)
            {
                // If nobody in the room.
                EventBus.TriggerEvent<VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent>(
                    new VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent(null, userAssembleGroupTable, savedAssembleGroupList));
            }
            else
            {
                // Ids are collected in AllOnlineUsers order and passed to the lookup as an array.
                List<string> allOnlineAccList = new List<string>();
                foreach (var tempUser in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
                {
                    allOnlineAccList.Add(tempUser.Profile.Id);
                }

                // The callbacks may run after this method returns. The tables are read when each
                // callback fires, not when the request is made.
                ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(
                    allOnlineAccList.ToArray(),
                    ((VRMeeting.Altatro.VFB.OMC.VfbUserInfos vfbUserInfos) =>
                    {
                        EventBus.TriggerEvent<VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent>(
                            new VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent(vfbUserInfos, userAssembleGroupTable, savedAssembleGroupList));
                    }),
                    ((VRMeeting.Altatro.VFB.OMC.ErrorResponse errorRes) =>
                    {
                        Debug.LogError("[" + TAG + "::OnAssembleGroupRequestUserInfo] GetUserInfoByAccountId failed: " + errorRes.Msg);
                        EventBus.TriggerEvent<VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent>(
                            new VRMeeting.Events.AssembleGroup.AssembleGroupResponseUserInfoEvent(null, userAssembleGroupTable, savedAssembleGroupList));
                    }),
                    false); // Do not include offline user. (Directly get from room)
            }
        }

        /// <summary>
        /// Records the local user's summon request. Each target user is given an expiry time of now
        /// plus AutoTeleportDelayTime plus 1 second, and is remembered in savedAssembleGroupList. A
        /// countdown notification is then shown, unless the request carries a target position.
        /// </summary>
        void OnRequestToSummonUsers(VRMeeting.GroupTeleportSummon.RequestToSummonUserEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnRequestToSummonUsers]");

            float expireTime = Time.time + VRMeeting.GroupTeleportSummon.GroupTeleportSummonDevice.AutoTeleportDelayTime + 1;
            foreach (string userId in theEvent.targetUserList)
            {
                // An existing entry is only replaced once its time has passed, so a summon that is
                // still running is not extended. For example, with a delay of 10 at Time.time 100,
                // the new value is 111. An entry holding 105 is kept, and one holding 99 becomes
                // 111.
                if (userAssembleGroupTable.ContainsKey(userId))
                {
                    float originalTime = userAssembleGroupTable[userId];
                    if (Time.time >= originalTime)
                    {
                        userAssembleGroupTable[userId] = expireTime;
                    }
                }
                else
                {
                    userAssembleGroupTable.Add(userId, expireTime);
                }

                // Each user is kept at most once. This method adds users to the list but never
                // removes them.
                if (!savedAssembleGroupList.Contains(userId))
                {
                    savedAssembleGroupList.Add(userId);
                }
            }

            // When a target position is given, the tables have already been updated, and only the
            // notification is skipped.
            if (theEvent.targetPosition != null)
            {
                // Choose the option of Single teleport
                return;
            }

            // The notification counts down exactly AutoTeleportDelayTime. The extra second is
            // added only to the expiry times stored in the table.
            float countDownTime = VRMeeting.GroupTeleportSummon.GroupTeleportSummonDevice.AutoTeleportDelayTime;
            string notificationText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AssembleGroup_Notify_Assembling");
            EventBus.TriggerEvent<VRMeeting.Altatro.VFB.Events.CreateOmniCommonNotificationEvent>(
                new VRMeeting.Altatro.VFB.Events.CreateOmniCommonNotificationEvent(
                    VRMeeting.Notification.OmniCommonNotificationView.NotificationIcon.None, countDownTime, notificationText, false));
        }

        /// <summary>
        /// Records a summon started by another player, using the same expiry rule as
        /// OnRequestToSummonUsers. Unlike that handler, it neither adds users to
        /// savedAssembleGroupList nor shows a notification.
        /// </summary>
        void OnOtherPlayerSummon(VRMeeting.GroupTeleportSummon.OtherPlayerSummonEvent theEvent)
        {
            Debug.Log(string.Format("[{0}::OnOtherPlayerSummon] TargetUserList count : {1}", TAG, theEvent.TargetUserIdList.Count));

            // Expiry is now plus the delay plus 1 second. An entry that has not yet expired is
            // left as it is.
            float expireTime = Time.time + VRMeeting.GroupTeleportSummon.GroupTeleportSummonDevice.AutoTeleportDelayTime + 1;
            foreach (string userId in theEvent.TargetUserIdList)
            {
                if (userAssembleGroupTable.ContainsKey(userId))
                {
                    float originalTime = userAssembleGroupTable[userId];
                    if (Time.time >= originalTime)
                    {
                        userAssembleGroupTable[userId] = expireTime;
                    }
                }
                else
                {
                    userAssembleGroupTable.Add(userId, expireTime);
                }
            }
        }

        /// <summary>
        /// Shows the notification that the local user is about to be teleported. The message key
        /// depends on IsSeparateGroup. The countdown matches AutoTeleportDelayTime.
        /// </summary>
        void OnSummonStartWaitTeleport(VRMeeting.GroupTeleportSummon.SummonStartWaitTeleportEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnSummonStartWaitTeleport] RequesterUserId: " + theEvent.RequesterUserId);

            VRMeeting.Users.User requesterUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.RequesterUserId);
            float countDownTime = VRMeeting.GroupTeleportSummon.GroupTeleportSummonDevice.AutoTeleportDelayTime;
            string textKey = theEvent.IsSeparateGroup == true ? "STRING_AssembleGroup_Notify_SeparateGroupWillBeTeleported" : "STRING_AssembleGroup_Notify_WillBeTeleported";
            string notificationText = SmartLocalization.LanguageManager.Instance.GetTextValue(textKey);
            // When the requester is not found among online users, the fixed text "Caller" is shown
            // in place of a name.
            string requesterName = requesterUser == null ? "Caller" : requesterUser.Profile.Name;
            EventBus.TriggerEvent<VRMeeting.Events.AssembleGroup.CreateAssembleGroupNotificationEvent>(
                new VRMeeting.Events.AssembleGroup.CreateAssembleGroupNotificationEvent(
                    VRMeeting.Notification.OmniCommonNotificationView.NotificationIcon.None, notificationText, requesterName, countDownTime));
        }

        /// <summary>
        /// Only logs the call. No state changes here.
        /// </summary>
        void OnSummonToTeleport(VRMeeting.GroupTeleportSummon.SummonToTeleportEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnSummonToTeleport]");
        }

        /// <summary>
        /// Subscribes the two scene-switch handlers. StopListeningGroupTeleportToSceneEvent removes
        /// the same pair.
        /// </summary>
        private void StartListeningGroupTeleportToSceneEvent()
        {
            // Use portal to switch to other scene
            EventBus.StartListeningEvent<HostControlRequestGroupTeleportToSpecificSpaceEvent>(OnLocalRequestGroupTeleportToSpace);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent>(OnOtherRequestGroupTeleportToSpace);
        }

        private void StopListeningGroupTeleportToSceneEvent()
        {
            EventBus.StopListeningEvent<HostControlRequestGroupTeleportToSpecificSpaceEvent>(OnLocalRequestGroupTeleportToSpace);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent>(OnOtherRequestGroupTeleportToSpace);
        }

        /// <summary>
        /// Handles a local request to move the group to another space. It opens the portal on this
        /// client, then sends the room token so every other client opens the same portal.
        /// </summary>
        void OnLocalRequestGroupTeleportToSpace(
            HostControlRequestGroupTeleportToSpecificSpaceEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnLocalRequestGroupTeleportToSpace][Enter] Room token: " + theEvent.TargetRoomToken);

            OpenPortal(theEvent.TargetRoomToken);

            // Send this event to notify others
            VRMeetingMultiplayerManager.instance.SendHostControlGroupTeleportToSpaceMessage(theEvent.TargetRoomToken);

            Debug.Log("[" + TAG + "::OnLocalRequestGroupTeleportToSpace][Leave]");
        }

        /// <summary>
        /// Handles the same request arriving from another client. It only opens the portal and
        /// sends nothing back, so the message does not bounce between clients.
        /// </summary>
        void OnOtherRequestGroupTeleportToSpace(
            VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent theEvent)
        {            
            Debug.Log("[" + TAG + "::OnOtherRequestGroupTeleportToSpace][Enter] Room token: " + theEvent.RoomToken);

            OpenPortal(theEvent.RoomToken);

            Debug.Log("[" + TAG + "::OnOtherRequestGroupTeleportToSpace][Leave]");
        }

        /// <summary>
        /// Caches every portal helper in the scene and restarts InitPortalDataCoroutine. Stopping
        /// the previous run first keeps two coroutines from appending to portalVersionDataList at
        /// the same time.
        /// </summary>
        private void InitializePortalData()
        {
            portalList = GameObject.FindObjectsOfType<VRMeeting.Altatro.Portal.ViverseDeeplinkPosterUiHelper>();

            Debug.Log("[" + TAG + "::InitializePortalData] Portal number in the scene: " + portalList.Length);

            if (initPortalDataCoroutine != null)
            {
                StopCoroutine(initPortalDataCoroutine);
            }
            initPortalDataCoroutine = this.InitPortalDataCoroutine();
            StartCoroutine(initPortalDataCoroutine);
        }

        /// <summary>
        /// Reads the portals one after another. For each one it waits frame by frame until
        /// NormalBtn.Data has entries, so a portal whose data never arrives holds back every portal
        /// after it. Each entry with a room token is copied into portalVersionDataList, the list
        /// that OpenPortal searches.
        /// </summary>
        private IEnumerator InitPortalDataCoroutine()
        {
            for (int portalIdx = 0; portalIdx < portalList.Length; portalIdx++)
            {
                while (portalList[portalIdx].NormalBtn.Data.Count == 0)
                {
                    yield return null;
                }

                // Waits one more frame after the data first appears. The count below is read then,
                // and entries added after that are not copied.
                yield return null;

                int dataCount = portalList[portalIdx].NormalBtn.Data.Count;

                for (int j = 0; j < dataCount; j++)
                {
                    VRMeeting.Altatro.Portal.AltatroSuperAppPortalModel tempPortalData = portalList[portalIdx].NormalBtn.Data[j];

                    // Entries without a token are skipped because OpenPortal can only find portals
                    // by RoomToken.
                    if (string.IsNullOrEmpty(tempPortalData.RoomToken))
                    {
                        Debug.LogError(string.Format("[{0}::InitPortalButtonCoroutine] The portal {1}'s roomToken is null. Ignore this.", TAG, portalIdx));
                        continue;
                    }

                    portalVersionDataList.Add(tempPortalData);
                }
            }
        }

        /// <summary>
        /// Finds the first cached portal entry with the given room token and copies its room fields
        /// into a new model. It places the portal in front of the user and raises the transit event
        /// with null session data. If InitPortalDataCoroutine has not yet copied the entry, the
        /// lookup fails and the method logs and returns.
        /// </summary>
        private void OpenPortal(string roomToken)
        {
            Debug.Log("[" + TAG + "::OpenPortal]");

            VRMeeting.Altatro.Portal.AltatroSuperAppPortalModel tempPortalData = null;
            foreach (var data in portalVersionDataList)
            {
                if (data.RoomToken == roomToken)
                {
                    tempPortalData = data;
                    break;
                }
            }
            if (tempPortalData == null)
            {
                Debug.LogError("[" + TAG + "::OpenPortal] There is no portal data whose room token is " + roomToken + ". Ingore.");
                return;
            }            

            VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel tempPortalModel = new VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel()
            {
                RoomId = tempPortalData.RoomId,
                RoomToken = tempPortalData.RoomToken,
                Password = tempPortalData.Password,
                sceneKey = tempPortalData.sceneKey
            };

            // Feet height comes from the camera rig root, while the horizontal position and facing
            // come from the head camera.
            float tempFeetY = CommonComponent.VRSystem.instance.CameraRigRoot.transform.position.y;
            Transform tempCameraTransform = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            var tempCameraFwd = tempCameraTransform.forward;
            // Dropping the vertical part keeps the portal on a level line from the head. If the
            // user looks straight up or down, the flattened vector is near zero, Unity's Normalize
            // returns zero, and the portal sits directly above the user's feet at head x and z.
            tempCameraFwd.y = 0f;
            tempCameraFwd.Normalize();

            var tempCameraPos = tempCameraTransform.position;
            var tempCameraRot = tempCameraTransform.rotation.eulerAngles;

            // Put infront of your camera facing
            tempPortalModel.OpenOnPosition = new Vector3(
                tempCameraPos.x,
                tempFeetY,
                tempCameraPos.z) + new Vector3(0.0f, 1.5f, 0.0f) + (tempCameraFwd * 1.5f);
            // Only the head's yaw is kept, so the portal stands upright and faces the direction
            // the user faces. Example for the position above: a head at (2, 1.7, 3) facing +z with
            // the rig at y 0 gives (2, 1.5, 4.5).
            tempPortalModel.OpenOnRotation = new Vector3(0, tempCameraRot.y, 0);

            // No dynamic session is supplied, so the transit event is raised with null for it.
            VRMeeting.Altatro.DynamicSession.DynamicSessionData tempDynamicSessionData = null;
            
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Altatro.Events.ViverseUseSuperAppPortalTransitToOtherRoomEvent>(
                new VRMeeting.Altatro.Events.ViverseUseSuperAppPortalTransitToOtherRoomEvent(tempPortalModel, tempDynamicSessionData));
        }
    }
}
