/*
 * Tracks which visibility groups the current meeting room shows, as a dictionary parsed from the
 * room's display-group string with DisplayGroupUtil. In beta-config builds, Ctrl plus a digit
 * toggles groups locally, turns the set back into a string and sends it to the server; on success
 * the session room data is updated and other players are notified. Multiplayer room events from
 * other players replace both the session string and the dictionary. The window and model change
 * events are subscribed only while the component is enabled and are only logged.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UniRx;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Gizmo3D;
using VRMeeting.Session;
using VRMeeting.Multiplayer;

namespace VRMeeting.PlacedObjects
{
    public class SharedItemDisplayGroupDevice : MonoBehaviour
    {
        /// <summary>
        /// A group's presence as a key means it is included; this class only ever adds entries with
        /// the value true.
        /// </summary>
        private Dictionary<VisibleGroup, bool> displayGroupDict = new Dictionary<VisibleGroup, bool>();

        private void Awake()
        {
            // Reads the session's current room data, so that data must exist before this component
            // wakes.
            displayGroupDict = DisplayGroupUtil.GetDisplayGroupDataFromString(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup);
            Debug.Log($"[SharedItemDisplayGroupDevice][Awake] Initialize data with display group string: {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup}");
        }

        private void OnEnable()
        {
            // Registered here and removed in OnDisable with the same method groups, so a disabled
            // component receives no events.
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeWindowDisplayGroupEvent>(OnWindowDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeWindowDisplayGroupEvent>(OnWindowDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
        }

        private void Update()
        {
            // The hotkeys work only when the beta feature config is forced on; Ctrl+1 to Ctrl+9
            // toggle Group1 to Group9 and Ctrl+0 toggles All.
            if (PDSSettingsUtils.ForceBETAFeatureConfig)
            {
                // Debug only feature

                // Ctrl 鍵
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    // The else-if chain handles at most one digit per frame, taking the lowest in
                    // this order.
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group1);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group2);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group3);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha4))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group4);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha5))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group5);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha6))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group6);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha7))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group7);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha8))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group8);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha9))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.Group9);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha0))
                    {
                        UpdateRoomDisplayGroupToServer(VisibleGroup.All);
                    }
                }
            }
        }

        private void UpdateRoomDisplayGroupToServer(VisibleGroup group)
        {
            // Captured before the request.
            string originalDisplayGroup = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup;

            // Modify local room display group by group index bool value
            if (group == VisibleGroup.All)
            {
                // All works as a toggle: with fewer than nine groups every group is turned on,
                // with exactly nine all are cleared, e.g. {Group2} becomes all nine and a second
                // press leaves none.
                if (displayGroupDict.Count < 9)
                {
                    displayGroupDict.Clear();
                    displayGroupDict.Add(VisibleGroup.Group1, true);
                    displayGroupDict.Add(VisibleGroup.Group2, true);
                    displayGroupDict.Add(VisibleGroup.Group3, true);
                    displayGroupDict.Add(VisibleGroup.Group4, true);
                    displayGroupDict.Add(VisibleGroup.Group5, true);
                    displayGroupDict.Add(VisibleGroup.Group6, true);
                    displayGroupDict.Add(VisibleGroup.Group7, true);
                    displayGroupDict.Add(VisibleGroup.Group8, true);
                    displayGroupDict.Add(VisibleGroup.Group9, true);
                }
                else if (displayGroupDict.Count == 9)
                {
                    displayGroupDict.Clear();
                }
            }
            else
            {
                // A single group toggles, e.g. {Group1, Group3} with Ctrl+3 becomes {Group1}.
                if (displayGroupDict.ContainsKey(group))
                {
                    displayGroupDict.Remove(group);
                }
                else
                {
                    displayGroupDict.Add(group, true);
                }
            }
            
            // Send new room display group to server
            var newDisplayGroupString = DisplayGroupUtil.GetDisplayGroupStringFromData(displayGroupDict);

            Debug.Log($"[SharedItemDisplayGroupDevice][UpdateRoomDisplayGroupToServer] newDisplayGroupString to update to server: {newDisplayGroupString}");

            var sendData = new UpdateDisplayGroupOfMeetingRoomData();
            sendData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            sendData.displayGroup = newDisplayGroupString;
            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateDisplayGroupOfMeetingRoomRequest(sendData,
                (inData) =>
                {
                    Debug.Log("[SharedItemDisplayGroupDevice][UpdateRoomDisplayGroupToServer]: Succeed!\n" + inData);
                    // The session room value changes only after the server accepts, then the same
                    // string is broadcast to other players.
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup = sendData.displayGroup;
                    
                    // Send VR-Meeting multiplayer sync event
                    VRMeetingMultiplayerManager.instance.SendChangeRoomDisplayGroupMessage(sendData.displayGroup);
                },
                (inErrData) =>
                {
                    Debug.Log("[SharedItemDisplayGroupDevice][UpdateRoomDisplayGroupToServer]: Failed!\n" + inErrData);
                });
        }

        /// <summary>
        /// An incoming room event replaces both the session string and the dictionary, dropping any
        /// local toggles not yet confirmed.
        /// </summary>
        private void OnRoomDisplayGroupChanged(VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
        {
            Debug.Log($"[SharedItemDisplayGroupDevice][OnRoomDisplayGroupChanged] DisplayGroup: {theEvent.displayGroup}");
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup = theEvent.displayGroup;
            displayGroupDict = DisplayGroupUtil.GetDisplayGroupDataFromString(theEvent.displayGroup);
        }

        /// <summary>
        /// Logs only; window visibility is not changed here.
        /// </summary>
        private void OnWindowDisplayGroupChanged(VRMeetingMultiplayerChangeWindowDisplayGroupEvent theEvent)
        {
            Debug.Log($"[SharedItemDisplayGroupDevice][OnWindowDisplayGroupChanged] WindowGuid: {theEvent.windowGuid}, DisplayGroup: {theEvent.displayGroup}");
        }

        /// <summary>
        /// Logs only; model visibility is not changed here.
        /// </summary>
        private void On3DModelDisplayGroupChanged(VRMeetingMultiplayerChange3DModelDisplayGroupEvent theEvent)
        {
            Debug.Log($"[SharedItemDisplayGroupDevice][On3DModelDisplayGroupChanged] ModelId: {theEvent.modelId}, DisplayGroup: {theEvent.displayGroup}");
        }
    }
}
