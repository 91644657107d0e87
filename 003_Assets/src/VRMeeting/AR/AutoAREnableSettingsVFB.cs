/*
 * Drives mixed-reality behaviour in the meeting scene: pass-through, the local user's scanned room
 * planes, and rebuilding other users' shared rooms from network events. OnEnable registers the
 * app-pause callback, listens for pass-through and player-joined events, requests space info, and
 * starts waiting for the tracker device; OnDisable undoes these steps. The space-info result sets
 * isOwner, which together with the headset check decides the user's role. An MR owner shows
 * pass-through and its own room and answers room requests; every other user only receives shared
 * rooms. Pass-through events toggle teleporting and the scene renderers, and isPassThroughEnabled
 * records the state so OnDisable can turn pass-through off.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.AR;
using VRMeeting.AR.ScenePerception;
using VRMeeting.Events;
using VRMeeting.Events.AR;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Multiplayer;
using VRMeeting.Teleport;
using VRMeeting.TrackerControlledObject;
using VRMeeting.TrackerControlledObject.Event;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.AR
{
    // This is only for meeting scene in VR.
    public class AutoAREnableSettingsVFB : MonoBehaviour
    {
        /// <summary>
        /// Virtual scene geometry whose renderers are hidden while pass-through is on and shown
        /// again when it is off; null entries are skipped.
        /// </summary>
        [SerializeField]
        private GameObject[] sceneObjects;
        /// <summary>
        /// OnOtherPlayerShareRoomObject applies the ceiling, floor, wall and unknown materials to
        /// the plane meshes it builds from received data.
        /// </summary>
        [SerializeField]
        private Material wallSolidMat;
        [SerializeField]
        private Material windowSolidMat;
        [SerializeField]
        private Material doorSolidMat;
        [SerializeField]
        private Material tableSolidMat;
        [SerializeField]
        private Material chairSolidMat;
        [SerializeField]
        private Material ceilingSolidMat;
        [SerializeField]
        private Material floorSolidMat;
        [SerializeField]
        private Material unknownSolidMat;

        /// <summary>
        /// Set only by the pass-through events, not by the calls that request pass-through, so
        /// OnDisable turns pass-through off only after an enable event has arrived.
        /// </summary>
        private bool isPassThroughEnabled = false;
        /// <summary>
        /// Starts true. OnOtherPlayerShowHideRoomObject overwrites it from the network, and it
        /// decides whether this user's own room is generated and sent.
        /// </summary>
        private bool showRoomObjects = true;

        // ARRoom record
        private ScenePlane[] roomObjects;
        /// <summary>
        /// roomObjects and roomRootTransform are shared working state. The owner path reloads them
        /// from VRMeetingARManager before sending, while OnOtherPlayerShareRoomObject overwrites
        /// them with the received room.
        /// </summary>
        private Transform roomRootTransform;
        /// <summary>
        /// Prevents this user's room planes from being generated twice; ApplicationPause clears it
        /// on resume so the planes are rebuilt after the AR handler reset.
        /// </summary>
        private bool isSelfRoomObjectShown = false;
        /// <summary>
        /// Stays false until the space-info success callback sets it, so IsSelfMRUser returns false
        /// before that and whenever the request fails.
        /// </summary>
        private bool isOwner = false; // only true if user is owner of the space.

        // Other user ARRoom record
        private Dictionary<string, GameObject> otherUserMrRoomDict = new Dictionary<string, GameObject>();
        /// <summary>
        /// These flags record which network listeners were added, so OnDisable removes only those.
        /// The share flag covers both the share event and the show-hide event.
        /// </summary>
        private bool isListeningToOtherPlayerRequestRoomObjectEvent = false;
        private bool isListeningToOtherPlayerShareRoomObjectEvent = false;

        /// <summary>
        /// Awake runs before the first OnEnable, so the AR handler is reset before any pass-through
        /// or room call made from this component.
        /// </summary>
        private void Awake()
        {
            VRMeetingARManager.instance.ResetARHandler();
        }

        /// <summary>
        /// Polls every half second until a TrackerObjectDevice exists in the scene, then raises
        /// EnableTrackerObjectEvent once; OnDisable raises the matching disable event.
        /// </summary>
        private IEnumerator EnableTrackerObjectCoroutine()
        {
            Debug.Log($"[AutoAREnableSettingsVFB::EnableTrackerObjectCoroutine]");

            var trackerObjectDevice = FindObjectOfType<TrackerObjectDevice>();
            while (trackerObjectDevice == null)
            {
                yield return new WaitForSeconds(0.5f);
                trackerObjectDevice = FindObjectOfType<TrackerObjectDevice>();
            }

            Debug.Log($"[AutoAREnableSettingsVFB::EnableTrackerObjectCoroutine] TrackerObjectDevice is created. Enable tracker object.");
            EventBus.TriggerEvent(new EnableTrackerObjectEvent());

        }

        /// <summary>
        /// Two headset types qualify here, and both still require owning the space.
        /// </summary>
        private bool IsSelfMRUser()
        {
            return isOwner && (CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Eyra ||
                               CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Sunrise15);
        }

        /// <summary>
        /// On resume, the AR handler is reset; an MR owner then regenerates its room when room
        /// display is on and re-enables pass-through. On suspend, pass-through is disabled whatever
        /// the user's role.
        /// </summary>
        private void ApplicationPause(bool pause)
        {
            if (pause == false)
            {
                Debug.Log($"[AutoAREnableSettingsVFB::ApplicationPause] Resume.");
                VRMeetingARManager.instance.ResetARHandler();

                // Clearing the flag first makes the check below regenerate the room after the
                // handler reset.
                isSelfRoomObjectShown = false;
                if (IsSelfMRUser() && showRoomObjects && isSelfRoomObjectShown == false)
                {
                    VRMeetingARManager.instance.Generate3DObjects();
                    isSelfRoomObjectShown = true;
                }

                if (IsSelfMRUser())
                {
                    VRMeetingARManager.instance.EnablePassThrough();
                }
            }
            else
            {
                Debug.Log($"[AutoAREnableSettingsVFB::ApplicationPause] Suspend.");
                VRMeetingARManager.instance.DisablePassThrough();
            }
        }

        /// <summary>
        /// Listeners for pass-through and player joins are added here directly; the room-sharing
        /// listeners are added later by the space-info callbacks.
        /// </summary>
        private void OnEnable()
        {
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(
                VRMeetingAppLifeCyclePriority.ARService, ApplicationPause);

            EventBus.StartListeningEvent<EnablePassThroughEvent>(OnPassThroughEnabled);
            EventBus.StartListeningEvent<DisablePassThroughEvent>(OnPassThroughDisabled);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);

            InitializeMRObjectSharingMechanism();

            StartCoroutine(EnableTrackerObjectCoroutine());
        }

        private void OnDisable()
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnDisable]");
            // Raised even if the tracker coroutine never found a device.
            EventBus.TriggerEvent(new DisableTrackerObjectEvent());

            // Disable pass through, will enable it when this script be active next time
            if (isPassThroughEnabled)
            {
                Debug.Log($"[AutoAREnableSettingsVFB::OnDisable] Pass through is enabled. Disable pass through.");
                VRMeetingARManager.instance.DisablePassThrough();
            }
            else
            {
                Debug.Log($"[AutoAREnableSettingsVFB::OnDisable] Pass through is not enabled.");
            }

            if (isListeningToOtherPlayerRequestRoomObjectEvent)
            {
                EventBus.StopListeningEvent<OtherPlayerRequestRoomObjectEvent>(OnOtherPlayerRequestRoomObject);
            }

            if (isListeningToOtherPlayerShareRoomObjectEvent)
            {
                EventBus.StopListeningEvent<OtherPlayerShareRoomObjectEvent>(OnOtherPlayerShareRoomObject);
                EventBus.StopListeningEvent<OtherPlayerShowHideRoomObjectEvent>(OnOtherPlayerShowHideRoomObject);
            }

            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<EnablePassThroughEvent>(OnPassThroughEnabled);
            EventBus.StopListeningEvent<DisablePassThroughEvent>(OnPassThroughDisabled);

            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(
                VRMeetingAppLifeCyclePriority.ARService, ApplicationPause);
        }

        /// <summary>
        /// Decides the user's role. An MR owner enables pass-through and its own room, and listens
        /// for requests, shares and show-hide messages. Every other user, including the case where
        /// the request fails, listens only for shares and show-hide. Until one of the callbacks
        /// runs, no room-sharing listener exists.
        /// </summary>
        private void InitializeMRObjectSharingMechanism()
        {
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                (VfbSpaceInfo info) =>
                {
                    isOwner = info.space.is_owner;
                    if (IsSelfMRUser())
                    {
                        Debug.Log($"[AutoAREnableSettingsVFB::InitializeMRObjectSharingMechanism] Owner of this space.");
                        EnableMRScenePerception();

                        isListeningToOtherPlayerRequestRoomObjectEvent = true;
                        EventBus.StartListeningEvent<OtherPlayerRequestRoomObjectEvent>(OnOtherPlayerRequestRoomObject);

                        isListeningToOtherPlayerShareRoomObjectEvent = true;
                        EventBus.StartListeningEvent<OtherPlayerShareRoomObjectEvent>(OnOtherPlayerShareRoomObject);
                        EventBus.StartListeningEvent<OtherPlayerShowHideRoomObjectEvent>(OnOtherPlayerShowHideRoomObject);
                    }
                    else
                    {
                        Debug.Log($"[AutoAREnableSettingsVFB::InitializeMRObjectSharingMechanism] Not owner of this space.");
                        isListeningToOtherPlayerShareRoomObjectEvent = true;
                        EventBus.StartListeningEvent<OtherPlayerShareRoomObjectEvent>(OnOtherPlayerShareRoomObject);
                        EventBus.StartListeningEvent<OtherPlayerShowHideRoomObjectEvent>(OnOtherPlayerShowHideRoomObject);
                    }
                },
                (ErrorResponse errorResponse) =>
                {
                    Debug.Log($"[AutoAREnableSettingsVFB::InitializeMRObjectSharingMechanism] Not owner of this space.");
                    isListeningToOtherPlayerShareRoomObjectEvent = true;
                    EventBus.StartListeningEvent<OtherPlayerShareRoomObjectEvent>(OnOtherPlayerShareRoomObject);
                    EventBus.StartListeningEvent<OtherPlayerShowHideRoomObjectEvent>(OnOtherPlayerShowHideRoomObject);
                },
                true);
        }


        /// <summary>
        /// On joining, an MR owner with room display on sends its room planes plus a show message;
        /// every user then asks the others for their rooms.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnPlayerJoinedRoom]");
            if (IsSelfMRUser())
            {
                if (showRoomObjects)
                {
                    roomObjects = VRMeetingARManager.instance.GetRoomObjects();
                    roomRootTransform = VRMeetingARManager.instance.GetRoomRootTransform();

                    // A missing or empty plane list sends nothing, not even the show message.
                    if (roomObjects != null && roomObjects.Length > 0)
                    {
                        Debug.Log($"[AutoAREnableSettingsVFB::OnPlayerJoinedRoom] Sync to internet.");
                        VRMeetingMultiplayerManager.instance.SendRoomPerceptionObjectMessage(roomRootTransform, roomObjects);
                        VRMeetingMultiplayerManager.instance.SendShowHideRoomPerceptionObjectMessage(true);
                    }
                    else
                    {
                        Debug.Log($"[AutoAREnableSettingsVFB::OnPlayerJoinedRoom] No room data to sync to internet.");
                    }
                }
                Debug.Log($"[AutoAREnableSettingsVFB::OnPlayerJoinedRoom] Send request for room perception object.");
                VRMeetingMultiplayerManager.instance.SendRequestRoomPerceptionObjectMessage();
            }
            else
            {
                Debug.Log($"[AutoAREnableSettingsVFB::OnPlayerJoinedRoom] Send request for room perception object.");
                VRMeetingMultiplayerManager.instance.SendRequestRoomPerceptionObjectMessage();
            }
        }

        /// <summary>
        /// Only an MR owner answers, regardless of showRoomObjects. It sends the show message
        /// first, then the planes whenever the manager returns a non-null array, even an empty one.
        /// </summary>
        private void OnOtherPlayerRequestRoomObject(OtherPlayerRequestRoomObjectEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnOtherPlayerRequestRoomObject]");
            if (IsSelfMRUser())
            {
                Debug.Log($"[AutoAREnableSettingsVFB::OnOtherPlayerRequestRoomObject] Sync to internet.");
                VRMeetingMultiplayerManager.instance.SendShowHideRoomPerceptionObjectMessage(true);

                roomObjects = VRMeetingARManager.instance.GetRoomObjects();
                roomRootTransform = VRMeetingARManager.instance.GetRoomRootTransform();
                if (roomObjects != null)
                {
                    VRMeetingMultiplayerManager.instance.SendRoomPerceptionObjectMessage(roomRootTransform, roomObjects);
                }
            }
        }

        /// <summary>
        /// Builds one root object per sender at the received pose and creates that sender's
        /// geometry under it. roomObjects is overwritten even for a sender already in
        /// otherUserMrRoomDict, but for such a repeat sender nothing new is built.
        /// </summary>
        private void OnOtherPlayerShareRoomObject(OtherPlayerShareRoomObjectEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnOtherPlayerShareRoomObject]");
            roomObjects = theEvent.scenePlanes;
            if (otherUserMrRoomDict.ContainsKey(theEvent.senderPlayerId))
            {
                Debug.Log($"[AutoAREnableSettingsVFB::OnOtherPlayerShareRoomObject] Already has the user's room, user id: {theEvent.senderPlayerId}");
                return;
            }

            // The sender id names the root object and keys the dictionary entry.
            GameObject otherARRootObj = new GameObject("OthersARRoom_" + theEvent.senderPlayerId);
            otherARRootObj.transform.position = theEvent.roomPosition;
            otherARRootObj.transform.rotation = theEvent.roomRotation;
            roomRootTransform = otherARRootObj.transform;
            otherUserMrRoomDict.Add(theEvent.senderPlayerId, otherARRootObj);

            for (int i = 0; i < roomObjects.Length; i++)
            {
                // Ceiling, floor, wall and any other label get a flat mesh with the matching
                // material; windows, doors, desks and couches go to the model generators instead.
                switch (roomObjects[i].planeLabel)
                {
                    case (PlaneLabel.Ceiling):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneMesh(roomRootTransform, roomObjects[i], ceilingSolidMat, true, false, false);
                    }
                        break;
                    case (PlaneLabel.Floor):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneMesh(roomRootTransform, roomObjects[i], floorSolidMat, true, false, false);
                    }
                        break;
                    case (PlaneLabel.Wall):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneMesh(roomRootTransform, roomObjects[i], wallSolidMat, true, false, false);
                    }
                        break;
                    case (PlaneLabel.Window):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneWindow3DModel(roomRootTransform, roomObjects[i], true);
                    }
                        break;
                    case (PlaneLabel.Door):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneDoor3DModel(roomRootTransform, roomObjects[i], true);
                    }
                        break;
                    case (PlaneLabel.Desk):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneTable3DModel(roomRootTransform, roomObjects[i], true);
                    }
                        break;
                    case (PlaneLabel.Couch):
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneChair3DModel(roomRootTransform, roomObjects[i], true);
                    }
                        break;
                    // Any label not listed above falls back to a mesh with the unknown material.
                    default:
                    {
                        ScenePlaneCreatorUtil.GenerateScenePlaneMesh(roomRootTransform, roomObjects[i], unknownSolidMat, true, false, false);
                    }
                        break;
                }
            }
        }

        private void OnOtherPlayerShowHideRoomObject(OtherPlayerShowHideRoomObjectEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnOtherPlayerShowHideRoomObject]");
            // Only the flag changes. Nothing already built is hidden; the new value matters at the
            // next generate or send.
            showRoomObjects = theEvent.showRoomObject;
        }

        /// <summary>
        /// Pass-through is requested before the room planes are generated, and the planes are
        /// generated at most once per flag reset.
        /// </summary>
        private void EnableMRScenePerception()
        {
            Debug.Log($"[AutoAREnableSettingsVFB::EnableMRScenePerception] Enable MR scene perception fnction.");
            VRMeetingARManager.instance.EnablePassThrough();

            // Generate scene plane
            if (showRoomObjects && isSelfRoomObjectShown == false)
            {
                VRMeetingARManager.instance.Generate3DObjects();
                isSelfRoomObjectShown = true;
            }
        }

        #region Pass through on/off events
        /// <summary>
        /// Runs on the pass-through event rather than on the request, so it also reacts when
        /// another component enables pass-through.
        /// </summary>
        private void OnPassThroughEnabled(EnablePassThroughEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnPassThroughEnabled]");
            isPassThroughEnabled = true;
            DisableTeleport();
            HideSceneObject();
        }

        /// <summary>
        /// Restores teleporting and the scene renderers that OnPassThroughEnabled turned off.
        /// </summary>
        private void OnPassThroughDisabled(DisablePassThroughEvent theEvent)
        {
            Debug.Log($"[AutoAREnableSettingsVFB::OnPassThroughDisabled]");

            isPassThroughEnabled = false;

            Teleporter.Disable = false;
            EnableTeleport();
            ShowSceneObject();
        }
        #endregion

        #region Toggle Teleport
        /// <summary>
        /// Sets the static Teleporter switch and also notifies listeners through an event.
        /// </summary>
        private void DisableTeleport()
        {
            Teleporter.Disable = true;
            EventBus.TriggerEvent(new DisableTeleportingEvent());
        }

        private void EnableTeleport()
        {
            Teleporter.Disable = false;
            EventBus.TriggerEvent(new EnableTeleportingEvent());
        }
        #endregion

        #region Show/Hide scene object
        /// <summary>
        /// Only the Renderer on each listed object itself is toggled; renderers on child objects
        /// keep their state.
        /// </summary>
        private void HideSceneObject()
        {
            for (int i = 0; i < sceneObjects.Length; ++i)
            {
                if (sceneObjects[i] == null)
                {
                    continue;
                }

                Renderer renderer = sceneObjects[i].GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.enabled = false;
                }
            }
        }

        private void ShowSceneObject()
        {
            for (int i = 0; i < sceneObjects.Length; ++i)
            {
                if (sceneObjects[i] == null)
                {
                    continue;
                }

                Renderer renderer = sceneObjects[i].GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.enabled = true;
                }
            }
        }
        #endregion
    }
}
