/*
 * Reports the room's current user count to the OMC manager while the local player is master client
 * of a room that is not a personal office. It also starts and stops two periodic publish
 * coroutines based on published content window counts. On enable, a master client sends the count
 * at once and runs PeriodCheckCcu every second. That check picks a resend interval of 10, 60 or
 * 270 seconds from how far the live count has drifted from prevCcu, the last value sent. Both send
 * paths stamp lastSendCcuTime and prevCcu, which the check reads, and the disable and quit paths
 * send zero when no online users remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.Events.Multiplayer;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting
{
    public class ResourceCapacityDevice : MonoBehaviour
    {
        /// <summary>
        /// Replaced by fresh empty dictionaries in StopConsumeAll.
        /// </summary>
        private Dictionary<string, long> publishingVideoPptData = new Dictionary<string, long>();
        private Dictionary<string, long> publishingWebDesktopData = new Dictionary<string, long>();
        /// <summary>
        /// Seconds between iterations of both update loops, passed to WaitForSecondsRealtime.
        /// </summary>
        private const int periodSendUpdatePublish = 5;
        /// <summary>
        /// A non-null handle means the video/PPT loop is running. OnPDSContentWindowNumChanged
        /// tests it so the loop is never started twice and a stop is only sent after a start.
        /// </summary>
        private IEnumerator updatePublishVideoPptToServerCoroutine; // PDS_VIDEO_PPT
        /// <summary>
        /// Same rule as the video/PPT handle, for the web desktop loop.
        /// </summary>
        private IEnumerator updatePublishWebDesktopToServerCoroutine; // PDS_WEB_DESKTOP
        private int prevPublishedVideoPptNum;
        private int prevPublishedWebDesktopNum;

        //Publish web api current capacity related
        private int prevCcu = 0;
        /// <summary>
        /// Resend intervals in seconds chosen by PeriodCheckCcu. The long one applies when the
        /// count is unchanged, the medium one when it moved by 1 to 9, and the quick one when it
        /// moved by ccuThresholdQuick (10) or more.
        /// </summary>
        private const float periodSendCcuLong = 270f;
        private const float periodSendCcuMedium = 60f;
        private const float periodSendCcuQuick = 10f;
        /// <summary>
        /// Both the first delay and the repeat rate of PeriodCheckCcu when started through
        /// InvokeRepeating.
        /// </summary>
        private const float periodCheckCcu = 1f;
        private const float ccuThresholdQuick = 10f;
        /// <summary>
        /// Value of Time.realtimeSinceStartup at the last send attempt. It starts at 0, so the
        /// first check measures from application start.
        /// </summary>
        private float lastSendCcuTime;
        private float timeToSendCcu; //下次會送ccu的時間

        /// <summary>
        /// The quit callback is added here and removed in OnDestroy, not in OnEnable/OnDisable, so
        /// it stays registered while the component is disabled.
        /// </summary>
        private void Awake()
        {
            //Register application quit callback, for last user leaving room case.
            Application.wantsToQuit += WantsToQuit;
        }

        private void OnEnable()
        {
            // Each subscription here has a matching StopListeningEvent in OnDisable; the pairs
            // must be kept in step.
            EventBus.StartListeningEvent<MultiplayerSwitchToMasterClientEvent>(OnMultiplayerSwitchToMasterClientEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);

            //Update current capacity when first entering room.
            if (VRMeetingMultiplayerManager.instance.IsMasterClient() && IsInVfbRoom())
            {
                Debug.Log("[ResourceCapacityDevice][OnEnable] I am master client. Update CCU to OMC.");
                // An immediate send sets lastSendCcuTime and prevCcu before the first check runs
                // one second later.
                SendCcuToOmc();
                // InvokeRepeating and CancelInvoke find methods by their string names, so renaming
                // PeriodCheckCcu or SendCcuToOmc also requires updating these strings.
                InvokeRepeating("PeriodCheckCcu", periodCheckCcu, periodCheckCcu);
            }
        }

        private void OnDisable()
        {
            // Cancels a delayed send queued by OnMultiplayerSwitchToMasterClientEvent, and the
            // repeating check, so neither fires after the component is disabled.
            CancelInvoke("SendCcuToOmc");
            CancelInvoke("PeriodCheckCcu");

            //I am last user leaving room.
            if (VRMeetingMultiplayerManager.instance.IsMasterClient() && IsInVfbRoom())
            {
                // The prevCcu != 0 test skips a second zero send, for example after WantsToQuit
                // has already sent zero and reset prevCcu. Zero is sent only when the users data
                // reports no online users.
                if (prevCcu != 0 && VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount() == 0)
                {
                    Debug.Log("[ResourceCapacityDevice][OnDisable] I am last user. Update ccu to 0.");
                    SendCcuWithNumberToOmc(0);
                }
            }

            // Unsubscribes the three handlers registered in OnEnable.
            EventBus.StopListeningEvent<MultiplayerSwitchToMasterClientEvent>(OnMultiplayerSwitchToMasterClientEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        private void OnDestroy()
        {
            // Removes the quit callback added in Awake so a destroyed component is not called on
            // quit.
            Application.wantsToQuit -= WantsToQuit;
        }

        /// <summary>
        /// Every branch returns true, so this callback never blocks quitting; it only decides
        /// whether to send a final zero count first.
        /// </summary>
        public bool WantsToQuit()
        {
            //Only master client should update current CCU.
            if (!VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                Debug.Log("[ResourceCapacityDevice][WantsToQuit] I am not master client. Do not update CCU to OMC.");
                return true;
            }

            //Only VFB team room need to update current CCU.
            if (!IsInVfbRoom())
            {
                Debug.Log("[ResourceCapacityDevice][WantsToQuit] Not in VFB room. Do not update CCU to OMC.");
                return true;
            }

            // The room data token serves as the space id. It stays empty when session or room data
            // is missing, which stops the send below.
            string spaceId = "";
            if (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                spaceId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            }

            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.LogError("[ResourceCapacityDevice][WantsToQuit] Space id is null. Do not update CCU to OMC.");
                return true;
            }

            //I am last user leaving room.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                // Sends zero only when the users data reports no online users; otherwise the
                // remaining master client keeps reporting.
                if (VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount() == 0)
                {
                    Debug.Log("[ResourceCapacityDevice][WantsToQuit] I am last user. Update ccu to 0.");
                    // prevCcu is reset before the blocking call, so OnDisable's prevCcu != 0 guard
                    // skips a second zero send if it runs afterwards.
                    prevCcu = 0;
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetSpaceCurrentCCUSync(spaceId, 0);
                }
                else
                {
                    Debug.Log("[ResourceCapacityDevice][WantsToQuit] I am not last user. Do not update ccu to OMC.");
                }
            }

            //Sending request synchronously.
            //But can not call StopCoroutine due to unity already called OnDestroy.
            return true;
        }

        public void RetrieveCapacityAndCurrentUsage()
        {
            Debug.Log("[ResourceCapacityDevice][RetrieveCapacityAndCurrentUsage]");
        }

        /// <summary>
        /// Each stop call sends its stop message only if its loop was running, and afterwards both
        /// dictionaries are emptied.
        /// </summary>
        public void StopConsumeAll()
        {
            Debug.Log("[ResourceCapacityDevice][StopConsumeAll]");
            StopConsumeVideoPptUsage();
            StopConsumeWebDesktopUsage();
            publishingVideoPptData = new Dictionary<string, long>();
            publishingWebDesktopData = new Dictionary<string, long>();
        }

        /// <summary>
        /// Recomputes both publish states from the window manager's counts. For example, with one
        /// PPT window and no movie windows the video/PPT loop starts; when both counts drop to zero
        /// it stops. The web desktop loop follows the WpVd count the same way.
        /// </summary>
        private void OnPDSContentWindowNumChanged(VRMeeting.Events.PDS.UI.PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[ResourceCapacityDevice][OnPDSContentWindowNumChanged]");

            //PDS_VIDEO_PPT
            if ((ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedPptWindowNumber()
                + ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedMovWindowNumber()) > 0)
            {
                if (updatePublishVideoPptToServerCoroutine == null)
                {
                    StartConsumeVideoPptUsage();
                }
            }
            else
            {
                if (updatePublishVideoPptToServerCoroutine != null)
                {
                    StopConsumeVideoPptUsage();
                }
            }

            //PDS_WEB_DESKTOP
            if ((ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedWpVdWindowNumber()) > 0)
            {
                if (updatePublishWebDesktopToServerCoroutine == null)
                {
                    StartConsumeWebDesktopUsage();
                }
            }
            else
            {
                if (updatePublishWebDesktopToServerCoroutine != null)
                {
                    StopConsumeWebDesktopUsage();
                }
            }
        }

        /// <summary>
        /// Sends the start message before launching the loop. Any leftover handle is stopped first
        /// so only one video/PPT loop runs.
        /// </summary>
        private void StartConsumeVideoPptUsage()
        {
            Debug.Log("[ResourceCapacityDevice][StartConsumeVideoPptUsage]");
            SendStartPublishVideoPptToServer();
            if (updatePublishVideoPptToServerCoroutine != null)
            {
                StopCoroutine(updatePublishVideoPptToServerCoroutine);
            }
            updatePublishVideoPptToServerCoroutine = SendUpdatePublishVideoPptToServer();
            StartCoroutine(updatePublishVideoPptToServerCoroutine);
        }

        /// <summary>
        /// Clearing the handle makes a second stop call a no-op, so the stop message goes out once
        /// per start.
        /// </summary>
        private void StopConsumeVideoPptUsage()
        {
            Debug.Log("[ResourceCapacityDevice][StopConsumeVideoPptUsage]");
            if (updatePublishVideoPptToServerCoroutine != null)
            {
                StopCoroutine(updatePublishVideoPptToServerCoroutine);
                updatePublishVideoPptToServerCoroutine = null;

                SendStopPublishVideoPptToServer();
            }
        }

        private void SendStartPublishVideoPptToServer()
        {
            Debug.Log("[ResourceCapacityDevice][SendStartPublishVideoPptToServer]");
        }

        private void SendStopPublishVideoPptToServer()
        {
            Debug.Log("[ResourceCapacityDevice][SendStopPublishVideoPptToServer]");
        }

        /// <summary>
        /// Never exits by itself; it logs every periodSendUpdatePublish real seconds until
        /// StopCoroutine is called on its handle.
        /// </summary>
        private IEnumerator SendUpdatePublishVideoPptToServer()
        {
            for (; ; )
            {
                //NOTE: if use waitforseconds, coroutine not working with no focus
                yield return new WaitForSecondsRealtime(periodSendUpdatePublish);
                Debug.Log("[ResourceCapacityDevice][SendUpdatePublishVideoPptToServer]");
            }
        }

        /// <summary>
        /// Mirrors StartConsumeVideoPptUsage for the web desktop loop: start message first, then a
        /// single fresh loop.
        /// </summary>
        private void StartConsumeWebDesktopUsage()
        {
            Debug.Log("[ResourceCapacityDevice][StartConsumeWebDesktopUsage]");
            SendStartPublishWebDesktopToServer();
            if (updatePublishWebDesktopToServerCoroutine != null)
            {
                StopCoroutine(updatePublishWebDesktopToServerCoroutine);
            }
            updatePublishWebDesktopToServerCoroutine = SendUpdatePublishWebDesktopToServer();
            StartCoroutine(updatePublishWebDesktopToServerCoroutine);
        }

        /// <summary>
        /// Mirrors StopConsumeVideoPptUsage: the stop message is sent only when a loop was running,
        /// then the handle is cleared.
        /// </summary>
        private void StopConsumeWebDesktopUsage()
        {
            Debug.Log("[ResourceCapacityDevice][StopConsumeWebDesktopUsage]");
            if (updatePublishWebDesktopToServerCoroutine != null)
            {
                StopCoroutine(updatePublishWebDesktopToServerCoroutine);
                updatePublishWebDesktopToServerCoroutine = null;

                SendStopPublishWebDesktopToServer();
            }
        }

        private void SendStartPublishWebDesktopToServer()
        {
            Debug.Log("[ResourceCapacityDevice][SendStartPublishWebDesktopToServer]");
        }

        private void SendStopPublishWebDesktopToServer()
        {
            Debug.Log("[ResourceCapacityDevice][SendStopPublishWebDesktopToServer]");
        }

        /// <summary>
        /// Same endless real-time loop as the video/PPT one, kept in
        /// updatePublishWebDesktopToServerCoroutine.
        /// </summary>
        private IEnumerator SendUpdatePublishWebDesktopToServer()
        {
            for (; ; )
            {
                //NOTE: if use waitforseconds, coroutine not working with no focus
                yield return new WaitForSecondsRealtime(periodSendUpdatePublish);
                Debug.Log("[ResourceCapacityDevice][SendUpdatePublishWebDesktopToServer]");
            }
        }

        //CCU-related

        /// <summary>
        /// Event when using will be selected as master client (For example previous master client leave the room, be removed or network issue).
        /// </summary>
        private void OnMultiplayerSwitchToMasterClientEvent(MultiplayerSwitchToMasterClientEvent theEvent)
        {
            // Runs when this client becomes master client. If the room qualifies, it schedules a
            // send and restarts the periodic check.
            Debug.Log("[ResourceCapacityDevice][OnMultiplayerSwitchToMasterClientEvent]");

            if (!IsInVfbRoom())
            {
                Debug.Log("[ResourceCapacityDevice][OnMultiplayerSwitchToMasterClientEvent] Not in VFB room. Do not update CCU to OMC.");
                return;
            }

            // The send fires after 2 seconds and the check resumes after 3, so the first check
            // sees the fresh lastSendCcuTime and prevCcu.
            Invoke("SendCcuToOmc", 2f);

            CancelInvoke("PeriodCheckCcu");
            InvokeRepeating("PeriodCheckCcu", 3f, periodCheckCcu); //Case: more than 2 people simultaneously Switch To Master Client
        }

        /// <summary>
        /// Event when another player (local player not included) joined room.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            // Joins and leaves share one handler because both only matter when the room may be
            // full.
            OnPlayerChanged();
        }

        /// <summary>
        /// Event when another player (local player not included) left room.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            OnPlayerChanged();
        }

        /// <summary>
        /// The gap between the live count and prevCcu picks the wait. With prevCcu 5 and 8 users
        /// the gap is 3, so a send happens once 60 seconds have passed. With 16 users the gap is
        /// 11, so 10 seconds suffice. An equal count resends only after 270 seconds.
        /// </summary>
        private void PeriodCheckCcu()
        {
            if (Mathf.Abs(GetRoomCurrentCapacity() - prevCcu) >= ccuThresholdQuick)
            {
                if (Time.realtimeSinceStartup - lastSendCcuTime >= periodSendCcuQuick)
                {
                    SendCcuToOmc();
                }
            }
            else if (Mathf.Abs(GetRoomCurrentCapacity() - prevCcu) < ccuThresholdQuick && Mathf.Abs(GetRoomCurrentCapacity() - prevCcu) > 0)
            {
                if (Time.realtimeSinceStartup - lastSendCcuTime >= periodSendCcuMedium)
                {
                    SendCcuToOmc();
                }
            }
            else if (Mathf.Abs(GetRoomCurrentCapacity() - prevCcu) == 0)
            {
                if (Time.realtimeSinceStartup - lastSendCcuTime >= periodSendCcuLong)
                {
                    SendCcuToOmc();
                }
            }
        }

        /// <summary>
        /// Only a full room triggers an immediate send; other joins and leaves are left to
        /// PeriodCheckCcu. Without room data GetRoomMaxCapacity returns 0, so every change counts
        /// as full. The check is restarted so its next run comes one second after this send.
        /// </summary>
        private void OnPlayerChanged()
        {
            //Master client player joined/left room.
            if (VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                //Room is full
                if (GetRoomCurrentCapacity() >= GetRoomMaxCapacity())
                {
                    Debug.Log("[ResourceCapacityDevice][OnPlayerChanged] Update CCU immediately.");
                    CancelInvoke("SendCcuToOmc");
                    SendCcuToOmc();

                    CancelInvoke("PeriodCheckCcu");
                    InvokeRepeating("PeriodCheckCcu", periodCheckCcu, periodCheckCcu);
                }
            }
        }

        /// <summary>
        /// lastSendCcuTime and prevCcu are set before the asynchronous request, so a failed request
        /// still counts as sent. The failure is only logged, and the check next resends once its
        /// interval passes.
        /// </summary>
        private void SendCcuToOmc()
        {
            //Only master client should update current CCU.
            if (!VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                Debug.Log("[ResourceCapacityDevice][SendCcuToOmc] I am not master client. Do not update CCU to OMC.");
                return;
            }

            string spaceId = "";
            if (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                spaceId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            }

            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.LogError("[ResourceCapacityDevice][SendCcuToOmc] Space id is null. Do not update CCU to OMC.");
                return;
            }

            lastSendCcuTime = Time.realtimeSinceStartup;
            prevCcu = GetRoomCurrentCapacity();
            Debug.Log(string.Format("[ResourceCapacityDevice][SendCcuToOmc] Update CCU {0} of space: {1}.", prevCcu, spaceId));
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetSpaceCurrentCCU(spaceId, prevCcu, ccuRes =>
            {
                Debug.Log("[ResourceCapacityDevice][SendCcuToOmc] Update CCU to OMC completely.");
            }, errorRes =>
            {
                Debug.LogError("[ResourceCapacityDevice][SendCcuToOmc] Failed to update CCU to OMC. " + errorRes.Code + ", " + errorRes.Msg);
            });
        }

        /// <summary>
        /// Same checks and bookkeeping as SendCcuToOmc, but reports the given number instead of the
        /// live count; OnDisable uses it to send zero.
        /// </summary>
        private void SendCcuWithNumberToOmc(int ccu)
        {
            //Only master client should update current CCU.
            if (!VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                Debug.Log("[ResourceCapacityDevice][SendCcuWithNumberToOmc] I am not master client. Do not update CCU to OMC.");
                return;
            }

            string spaceId = "";
            if (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                spaceId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            }

            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.LogError("[ResourceCapacityDevice][SendCcuWithNumberToOmc] Space id is null. Do not update CCU to OMC.");
                return;
            }

            lastSendCcuTime = Time.realtimeSinceStartup;
            prevCcu = ccu;
            Debug.Log(string.Format("[ResourceCapacityDevice][SendCcuWithNumberToOmc] Update CCU {0} of space: {1}.", prevCcu, spaceId));
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetSpaceCurrentCCU(spaceId, prevCcu, ccuRes =>
            {
                Debug.Log("[ResourceCapacityDevice][SendCcuWithNumberToOmc] Update CCU to OMC completely.");
            }, errorRes =>
            {
                Debug.LogError("[ResourceCapacityDevice][SendCcuWithNumberToOmc] Failed to update CCU to OMC. " + errorRes.Code + ", " + errorRes.Msg);
            });
        }

        /// <summary>
        /// Returns 0 when room data is unavailable, which makes OnPlayerChanged treat the room as
        /// full.
        /// </summary>
        private int GetRoomMaxCapacity()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }

            return 0;
        }

        private int GetRoomCurrentCapacity()
        {
            //AllOnlineUsers doesn't contain local player. So plus one.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                // For example, 3 other online users give a count of 4.
                return VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;

            }

            //Local player is still in room.
            return 1;
        }

        /// <summary>
        /// True only when data manager, session data and room data all exist and the room is not a
        /// personal office.
        /// </summary>
        private bool IsInVfbRoom()
        {
            if (VRMeetingDataManager.instance == null)
            {
                return false;
            }

            if (VRMeetingDataManager.instance.SessionData == null)
            {
                return false;
            }

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                return false;
            }

            return true;
        }
    }
}
