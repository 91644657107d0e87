/*
 * Places the local player's camera rig and self avatar when a scene loads or a room is joined, and
 * spawns other players' avatars from their networked poses. Control starts when the
 * camera-rig-built event reaches DetermineSpawnLocation, which finds the scene's spawn locations.
 * In the lobby it schedules a delayed offline spawn; in a room it starts a 20-second watchdog for
 * the join event. The join handlers, subscribed through StartListeningPlayerJoinedRoomEvents, then
 * take a personal-space, normal-room or no-location path. The first room entry parks the rig far
 * away, waits for other players' poses, picks a spawn transform away from them, turns and moves
 * the rig onto it, creates the self avatar and fades the screen in. The found locations, the
 * chosen spawn transform, the first-entry flag, the join timestamp and a single pending-coroutine
 * slot are shared across these steps, so DetermineSpawnLocation must run before any join handler
 * reads the locations.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SpawnLocation;
using VRMeeting.Multiplayer;
using VRMeeting.Tutorial.Event;

namespace VRMeeting
{
    /// <summary>
    /// One instance is expected per scene and is reached through the lazy static instance property;
    /// the join-room handlers are active only between the Start and Stop listening calls.
    /// </summary>
    public class VRMeetingAvatarSpawnLocationManager : MonoBehaviour
    {
        /// <summary>
        /// Gates the first-entry steps: parking the rig far away, picking a spawn transform in
        /// StoreAndSpawnOtherPlayersTransform, and the first fade. It is cleared after the first
        /// spawn or the first no-location join, and Reset sets it back to true.
        /// </summary>
        private bool isEnterRoomFirstTime = true;

        // not affect camera head position
        private readonly Vector3 waitingPosition = new Vector3(1000.0f, -10000.0f, 1000.0f);

        /// <summary>
        /// Cache for the instance property, filled by a scene search on first access.
        /// </summary>
        private static VRMeetingAvatarSpawnLocationManager spawnLocationController;

        /// <summary>
        /// Set by DetermineSpawnLocation to the scene's spawn-locations component; null means the
        /// scene has none, and every branch that picks a transform first checks this through
        /// HasSpawnLocationsInScene.
        /// </summary>
        private VRMeetingAvatarSpawnLocations locations;

        /// <summary>
        /// The spawn point currently chosen. MoveCameraRigToPlayerToSpawnLocation reads it, so it
        /// must be non-null there, and with area expansion it writes the adjusted position back
        /// into this scene Transform.
        /// </summary>
        private Transform playerSpawnLocationTransform;

        // to determine spawns self avatar or not
        private bool isSpawnSelfAvatar = true;

        /// <summary>
        /// Read by SpawnSelfAvatarAtTheSamePositionDueToTimeOut, SpawnSelfAvatarWithoutInternet,
        /// FindAndMoveToSpawnLocation and the no-location branch of OnPlayerJoinRoom before they
        /// create the self avatar.
        /// </summary>
        public bool IsSpawnSelfAvatar
        {
            get { return isSpawnSelfAvatar; }
            set { isSpawnSelfAvatar = value; }
        }

        /// <summary>
        /// Unity's overloaded bool test also treats a destroyed component as missing, so a stale
        /// cache triggers a new search. If no active instance exists, an error is logged and null
        /// is returned.
        /// </summary>
        public static VRMeetingAvatarSpawnLocationManager instance
        {
            get
            {
                if (!spawnLocationController)
                {
                    spawnLocationController =
                        FindObjectOfType(typeof(VRMeetingAvatarSpawnLocationManager)) as
                            VRMeetingAvatarSpawnLocationManager;

                    if (!spawnLocationController)
                        Debug.LogError("There need to be one active VRMeetingAvatarSpawnLocationManager script on a GameObject in your scene.");
                }

                return spawnLocationController;
            }
        }

        bool isSpawnPositionFound;

        /// <summary>
        /// Real-time stamp of the latest join event. It starts at 0 and is compared by
        /// WaitCamerasAndAddScreenFader with that coroutine's own start time.
        /// </summary>
        private float timeAtPlayerJoinRoom;

        /// <summary>
        /// Single slot for the pending spawn coroutine; each starter stops whatever is in it before
        /// storing the new one, so the watchdog and the delayed offline spawn never run from this
        /// slot at the same time.
        /// </summary>
        private IEnumerator waitCamerasAndAddScreenFaderCoroutine;

        /// <summary>
        /// Set once the owner joins their own personal office in the join manager's personal-office
        /// scene; Reset leaves it unchanged.
        /// </summary>
        bool alreadyVisitedSelfPersonalSpaceHome;
        public bool AlreadyVisitedSelfPersonalSpaceHome
        {
            get { return alreadyVisitedSelfPersonalSpaceHome; }
        }

        /// <summary>
        /// Restores first-entry behaviour and stops every coroutine this component started,
        /// including pending spawn waits, avatar waits and the delayed ground-raycast resume.
        /// </summary>
        public void Reset()
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::Reset]");

            isEnterRoomFirstTime = true;

            StopAllCoroutines();
        }

        #region API

        // step 1
        public bool HasSpawnLocationsInScene()
        {
            return this.locations != null;
        }

        /// <summary>
        /// True once any path has picked a spawn transform. Nothing in this component clears it, so
        /// it stays true across later rooms.
        /// </summary>
        public bool CalculatedSpawnLocation()
        {
            return this.playerSpawnLocationTransform != null;
        }

        #endregion

        #region Event Listener

        /// <summary>
        /// Must be called before a room is joined, or no join handling happens here. Each
        /// subscription pairs with the matching unsubscription in
        /// StopListeningPlayerJoinedRoomEvents, which passes the same method groups.
        /// </summary>
        public void StartListeningPlayerJoinedRoomEvents()
        {
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinRoom);

            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);

            // Just in case
            EventBus.StartListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
        }

        public void StopListeningPlayerJoinedRoomEvents()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinRoom);

            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);

            // Just in case
            EventBus.StopListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
        }

        #endregion

        #region Monobehaviour

        // need to be executed before other components' awake
        private void Awake()
        {
            // Paired with the unsubscription in OnDestroy so the event bus holds no handler for a
            // destroyed component.
            EventBus.StartListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuild);
        }

        /// <summary>
        /// Moves the rig to the first Owner location, passing null as the positions list. This
        /// needs locations found earlier by DetermineSpawnLocation and a non-null result, because
        /// both are dereferenced.
        /// </summary>
        public void OwnerBackFromPortal()
        {
            VRMeetingAvatarSpawnLocations.SpawnLocationUser spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Owner;
            playerSpawnLocationTransform = locations.GetFirstAvailableTransform(null, spawnLocationUser);

            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OwnerBackFromPortal] Move to " + playerSpawnLocationTransform.position.ToString());
            MoveCameraRigToPlayerToSpawnLocation(false);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuild);
        }

        #endregion

        #region Event Callback

        /// <summary>
        /// Entry point for spawning after the camera rig exists.
        /// </summary>
        private void OnCameraRigBuild(CameraRigBuiltEvent eventArg)
        {
            // A custom-scene room (ugcSceneId above 0) returns before searching, so locations
            // keeps its previous value until DetermineSpawnLocation is called.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId > 0)
            {
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnCameraRigBuild] This room uses custom scene, need to wait spawn info be assigned");
                return;
            }

            DetermineSpawnLocation();
        }

        // called by "OnCameraRigBuild" and "VRMeetingCustomScene::StartGeneratePolygons"
        public void DetermineSpawnLocation()
        {
            // Searched again on every call, so a newly loaded scene replaces the previous
            // reference, or sets it to null when the scene has no spawn locations.
            locations = FindObjectOfType<VRMeetingAvatarSpawnLocations>();

            if (HasSpawnLocationsInScene())
            {
                //  step 1. move to spawn position (must use "camera root" but not "avatar")
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                {
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] CurrentFileRoomData is null, meaning in lobby");
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] move self to owner spawn location, alreadyVisitedSelfPersonalSpaceHome: " + alreadyVisitedSelfPersonalSpaceHome);

                    // Cancels a previous watchdog or delayed spawn so that only the lobby spawn
                    // runs.
                    if (waitCamerasAndAddScreenFaderCoroutine != null)
                    {
                        StopCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                    }
                    waitCamerasAndAddScreenFaderCoroutine = WaitForOneFrameToSpawnSelfAvatarWithoutInternet();
                    StartCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                    return;
                }


                // in room
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] in room, customScene: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene);

                Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] in room, isPersonalOffice: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice);
                // The personal-office and ownership values are only logged here; the branching on
                // them happens in the join handlers.
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] in room, I'm the owner of personal office: " + SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator));
                }

                // In a room, only the watchdog starts here; the actual placement waits for the
                // join event, and the watchdog falls back to an offline spawn if that event is
                // more than 20 seconds late.
                if (waitCamerasAndAddScreenFaderCoroutine != null)
                {
                    StopCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                }
                waitCamerasAndAddScreenFaderCoroutine = WaitCamerasAndAddScreenFader();
                StartCoroutine(waitCamerasAndAddScreenFaderCoroutine);

            }
            else
            {
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::DetermineSpawnLocation] No spawn location in this scene");
            }
        }

        /// <summary>
        /// Yields two frames before spawning, after which SpawnSelfAvatarWithoutInternet picks an
        /// Owner location because the room data is null in the lobby.
        /// </summary>
        IEnumerator WaitForOneFrameToSpawnSelfAvatarWithoutInternet()
        {
            // Wait one frame to avoid spawning self position before "RigidbodyLocomotion::EnableMoveableComponents"
            // Cannot directly spawn self avatar in "if (HasSpawnLocationsInScene())" since the spawn could be override
            yield return null;
            yield return null;
            SpawnSelfAvatarWithoutInternet();
        }

        /// <summary>
        /// Both log lines dereference CurrentFileRoomData, so this handler expects room data to be
        /// set when the join event fires.
        /// </summary>
        private void OnPlayerJoinRoom(PlayerJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] customScene: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene);
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] isPersonalOffice: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice);

            // Ends the watchdog loop. For example, if the watchdog started at 12.0 s and the join
            // arrives at 15.3 s, the difference 3.3 is above zero and the loop exits. A stamp from
            // an earlier join that is older than the watchdog's start keeps it waiting until the
            // timeout instead.
            timeAtPlayerJoinRoom = Time.realtimeSinceStartup;

            if (HasSpawnLocationsInScene())
            {
                // in personal space
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        // this is MY PERSONAL SPACE
                        if (!alreadyVisitedSelfPersonalSpaceHome)
                        {
                            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] in my personal space for the 1st time, do not move position.");

                            // First visit to one's own space: the rig stays where it is and the
                            // avatar goes under the headset. Its height is the rig floor, and the
                            // head's forward vector is flattened so the avatar turns only about
                            // the vertical axis; a head looking straight down flattens to a zero
                            // vector, for which Unity's LookRotation logs a warning and returns
                            // identity.
                            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
                            {
                                int selfAvatarSelectedIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
                                Vector3 hmdPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                                hmdPosition.y = VRSystem.instance.CameraRigRoot.transform.position.y;
                                Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                                forward.y = 0.0f;
                                Quaternion headRotation = Quaternion.LookRotation(forward, Vector3.up);

                                VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, hmdPosition, headRotation, true, true);
                                EventBus.TriggerEvent(new FirstTimeCreateSelfAvatarEvent());
                            }

                            // The first-entry flag is still true here, so
                            // StoreAndSpawnOtherPlayersTransform also picks a spawn transform, but
                            // no rig move follows on this path.
                            StartCoroutine(GenerateOthersAvater(eventArg));
                        }
                        else
                        {
                            // On a return visit a missing self avatar comes from the offline path,
                            // which moves the rig to an Owner location and may fade the screen in.
                            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
                            {
                                Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] in my personal space again, but self avatar is not existing, so generate self avatar.");
                                SpawnSelfAvatarWithoutInternet();
                            }

                            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] in my personal space again, generate others avatar.");
                            StartCoroutine(GenerateOthersAvater(eventArg));
                        }

                        // The flag is set only when the room's custom scene equals the join
                        // manager's personal-office scene, so owner visits to other scenes keep
                        // the first-visit behaviour.
                        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                        {
                            Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] visit my personal space, turn alreadyVisitedSelfPersonalSpaceHome ON.");
                            alreadyVisitedSelfPersonalSpaceHome = true;
                        }
                    }
                    else
                    {
                        // this is other's PERSONAL SPACE
                        Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] in other's personal space, find position");
                        StartCoroutine(FindAndMoveToSpawnLocation(eventArg));
                    }
                }
                else
                {
                    // regular meeting room
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] in normal room, find position");
                    StartCoroutine(FindAndMoveToSpawnLocation(eventArg));
                }

            }
            else
            {
                // if no spawn location is found
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoom] no spawn location");

                // Without spawn locations the screen fades in only on the first entry, and the
                // avatar takes the rig root's pose with no search.
                if (isEnterRoomFirstTime)
                {
                    FadeFromTextureToScreen();

                    isEnterRoomFirstTime = false;
                }

                if (isSpawnSelfAvatar)
                {
                    // SETP 2 - spawn avatar
                    int selfAvatarSelectedIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
                    VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, VRSystem.instance.CameraRigRoot.transform.position, VRSystem.instance.CameraRigRoot.transform.rotation, true, true);

                    EventBus.TriggerEvent(new FirstTimeCreateSelfAvatarEvent());
                }

                // Other avatars are added one after another, each waiting for that user's pose.
                StartCoroutine(WaitAndAddAllOtherPlayersAvatars(eventArg.usersId));
            }
        }

        /// <summary>
        /// Fades the screen in so a failed join does not leave it covered, then cancels any pending
        /// watchdog and clears the slot so a later stop call does not target it.
        /// </summary>
        private void OnPlayerJoinRoomFailed(PlayerJoinRoomFailedEvent eventArg)
        {
            Debug.LogWarning("[VRMeetingAvatarSpawnLocationManager::OnPlayerJoinRoomFailed]");
            FadeFromTextureToScreen();

            if (waitCamerasAndAddScreenFaderCoroutine != null) {
                StopCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                waitCamerasAndAddScreenFaderCoroutine = null;
            }
        }

        #endregion

        #region Coroutines

        // whether all three (left, center and right)
        private bool CheckAllCamerasCreated()
        {
            // True when every entry in the eye-camera array is non-null; an empty array also gives
            // true.
            for (int i = 0; i < VRSystem.instance.HmdManager.CameraEyeObjs.Length; i++)
            {
                if (VRSystem.instance.HmdManager.CameraEyeObjs[i] == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Timeout fallback: the avatar goes under the headset's horizontal position at the rig's
        /// floor height, with identity rotation, and only when a user is logged in.
        /// </summary>
        private void SpawnSelfAvatarAtTheSamePositionDueToTimeOut()
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarAtTheSamePositionDueToTimeOut]");

            int selfAvatarSelectedIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
            Vector3 hmdPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position; //(left, center or right)
            Vector3 rigPosition = VRSystem.instance.CameraRigRoot.transform.position;

            Vector3 position = new Vector3(hmdPosition.x, rigPosition.y, hmdPosition.z);
            Quaternion headRotation = Quaternion.identity; 

            if (isSpawnSelfAvatar)
            {
                bool isLoggedIn = SocialManager.instance.HasLoggedUser();
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarAtTheSamePositionDueToTimeOut] isLoggedIn: " + isLoggedIn);
                if (isLoggedIn)
                {
                    VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, position, headRotation, true, true);
                    EventBus.TriggerEvent(new FirstTimeCreateSelfAvatarEvent());
                }
            }

            // During a room-to-room move from the lobby the fade is skipped, unless the flow goes
            // directly to the personal office.
            if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom && !VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice)
            {
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarAtTheSamePositionDueToTimeOut] It's in lobby while doing \"room to room\" process, so no need to fade out black screen");
                return;
            }

            // Since the screen fader could be controled by other scripts, we want to ensure the black screen is not shown
            if( ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode)
            {
                Debug.LogWarning("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarAtTheSamePositionDueToTimeOut] Web request mgr is offline mode, spawn with no internet");
                if (waitCamerasAndAddScreenFaderCoroutine != null)
                {
                    StopCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                }
                waitCamerasAndAddScreenFaderCoroutine = WaitForOneFrameToSpawnSelfAvatarWithoutInternet();
                StartCoroutine(waitCamerasAndAddScreenFaderCoroutine);
                return;
            }

            Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarAtTheSamePositionDueToTimeOut] Fade out black screen");
            FadeFromTextureToScreen();
        }

        /// <summary>
        /// Chooses the spawn role: Owner in the lobby, Owner or Guest in a personal office
        /// depending on whether the signed-in account is the creator, and DontCare otherwise.
        /// Without spawn locations the avatar is created at the world origin with identity
        /// rotation.
        /// </summary>
        private void SpawnSelfAvatarWithoutInternet()
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet]");

            int selfAvatarSelectedIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;


            Vector3 hmdPosition = Vector3.zero; //(left, center or right)

            Quaternion headRotation = Quaternion.identity;

          


            if (HasSpawnLocationsInScene())
            {
                VRMeetingAvatarSpawnLocations.SpawnLocationUser spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.DontCare;

               

                // The lobby branch picks and moves once here, then the shared code below picks
                // again with the same Owner role and moves the rig a second time.
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null) {
                    spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Owner;
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet] spawnLocationUser: " + spawnLocationUser);

                    playerSpawnLocationTransform = locations.GetFirstAvailableTransform(null, spawnLocationUser);

                    MoveCameraRigToPlayerToSpawnLocation(false);

                    //if in lobby, self avatar use spawnlocation position
                    hmdPosition = playerSpawnLocationTransform.position;
                    headRotation = playerSpawnLocationTransform.rotation;

                }
                else if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        // used for spawning self avatar at location
                        spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Owner;
                    }
                    else
                    {
                        // used for spawning self avatar at location
                        spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Guest;
                    }
                }
               

                Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet] spawnLocationUser: " + spawnLocationUser);

                // Null means no list of other players' positions is given for this choice, unlike
                // the in-room search in StoreAndSpawnOtherPlayersTransform.
                playerSpawnLocationTransform = locations.GetFirstAvailableTransform(null, spawnLocationUser);

                MoveCameraRigToPlayerToSpawnLocation(false);

                //if in other place, self avatar use spawn position
                hmdPosition = playerSpawnLocationTransform.position;
                headRotation = playerSpawnLocationTransform.rotation;
            }

            if (isSpawnSelfAvatar)
            {
                // only if will create self avatars
                bool isLoggedIn = SocialManager.instance.HasLoggedUser();
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet] isLoggedIn: " + isLoggedIn);
                if (isLoggedIn)
                {
                    VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, hmdPosition, headRotation, true, true);
                    EventBus.TriggerEvent(new FirstTimeCreateSelfAvatarEvent());
                }
            }

            if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom && !VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice)
            {
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet] It's in lobby while doing \"room to room\" process, so no need to fade out black screen");
                return;
            }

            // Since the screen fader could be controled by other scripts, we want to ensure the black screen is not shown
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::SpawnSelfAvatarWithoutInternet] Fade out black screen");
            FadeFromTextureToScreen();
        }

        /// <summary>
        /// Polls once per frame until the join stamp is later than this coroutine's start. If 20
        /// real-time seconds pass first, it falls back to the offline spawn and stops.
        /// </summary>
        IEnumerator WaitCamerasAndAddScreenFader()
        {
            float timeAtAddScreenFader = Time.realtimeSinceStartup;

            while (timeAtPlayerJoinRoom - timeAtAddScreenFader <= 0)
            {
                yield return null;

                // 20 seconds mean timeout
                if (Time.realtimeSinceStartup - timeAtAddScreenFader > 20.0f)
                {
                    Debug.LogError("[VRMeetingAvatarSpawnLocationManager::WaitCamerasAndAddScreenFader] Timeout to wait OnPlayerJoinRoomEvent : over than 20 seconds");
                    SpawnSelfAvatarWithoutInternet();
                    yield break;
                }
            }

            Debug.Log("[VRMeetingAvatarSpawnLocationManager::WaitCamerasAndAddScreenFader] Total time to wait OnPlayerJoinRoomEvent (secs) after screen fader added: " + (timeAtPlayerJoinRoom - timeAtAddScreenFader) + "");
        }

        /// <summary>
        /// A player joining later is added with spawn effects and sound, while players already in
        /// the room at join time are added without them.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
        {
            StartCoroutine(WaitAndAddOtherPlayersAvatar(eventArg.userId, true, true));
        }

        /// <summary>
        /// Runs one user at a time, so a slow user delays everyone after them; the local user's id
        /// is skipped.
        /// </summary>
        IEnumerator WaitAndAddAllOtherPlayersAvatars(string[] usersId)
        {
            string selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            for (int i = 0; i < usersId.Length; i++)
            {
                if (usersId[i] != selfUserId)
                {
                    yield return WaitAndAddOtherPlayersAvatar(usersId[i], false, false);
                }
            }
        }

        /// <summary>
        /// Uses a 1000-second timeout, far longer than the 10-second default used by
        /// StoreAndSpawnOtherPlayersTransform.
        /// </summary>
        IEnumerator WaitAndAddOtherPlayersAvatar(string userId, bool playSpawnVFX, bool playSpawnSound)
        {
            yield return WaitForAvailableTransformData(userId, (hmdPos, hmdRot, rigPos) =>
            {
                AddOtherPlayersAvatar(userId, hmdPos, hmdRot, rigPos, playSpawnVFX, playSpawnSound);
            }, 1000.0f);
        }

        /// <summary>
        /// Places the avatar at the HMD's x and z and the rig's floor y, with yaw only. For
        /// example, a head pitched 30 degrees down while facing +z gives (0, -0.5, 0.866), which
        /// flattens and normalizes to (0, 0, 1).
        /// </summary>
        private void AddOtherPlayersAvatar(string userId, Vector3 hmdPos, Quaternion hmdRot, Vector3 rigPos, bool playSpawnVFX, bool playSpawnSound)
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::AddOtherPlayersAvatar] user: " + userId + " position" + hmdPos + " rig" + rigPos);

            Vector3 forward = hmdRot * Vector3.forward;
            forward.y = 0.0f;
            forward.Normalize();

            VRMeetingAvatarManager.instance.AddOtherPlayersAvatar(userId, playSpawnVFX, playSpawnSound , new Vector3(hmdPos.x, rigPos.y, hmdPos.z), Quaternion.LookRotation(forward));
        }

        // fade to clear but not logged in, hide black square
        private void FadeFromTextureToScreen()
        {
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            EventBus.TriggerEvent(new FadeInMeetingRoomEvent());
        }

        #region PlayerJoinRoomEvent - Only for call

        /// <summary>
        /// Spawns the others' avatars without moving the local rig.
        /// </summary>
        IEnumerator GenerateOthersAvater(PlayerJoinedRoomEvent eventArg)
        {
            yield return StoreAndSpawnOtherPlayersTransform(eventArg.usersId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
        }

        /// <summary>
        /// First entry: park the rig far away, wait for the others' avatars and a spawn choice,
        /// move onto the spawn point with area expansion, create the self avatar there, fade in and
        /// clear the flag. Later entries do all their work only when isSpawnSelfAvatar is set, so
        /// otherwise other avatars are not spawned here either.
        /// </summary>
        IEnumerator FindAndMoveToSpawnLocation(PlayerJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::FindAndMoveToSpawnLocation]");
            int selfAvatarSelectedIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;

            // keep falling until we reach the right spawn location
            if (isEnterRoomFirstTime)
            {
                MoveCameraRigToFarAway();
                yield return StoreAndSpawnOtherPlayersTransform(eventArg.usersId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                MoveCameraRigToPlayerToSpawnLocation(true);


                if (isSpawnSelfAvatar)
                {
                    // Immediately create self avatar at same place due to rig and HMD are two different places
                    VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, playerSpawnLocationTransform.position, playerSpawnLocationTransform.rotation, true, true);
                    EventBus.TriggerEvent(new FirstTimeCreateSelfAvatarEvent());
                }

                FadeFromTextureToScreen();
                isEnterRoomFirstTime = false;
            }
            else
            {
                if (isSpawnSelfAvatar)
                {
                    // situation: during the join room process, some OTHER player joins the room and instantiate THEIR avatars
                    yield return StoreAndSpawnOtherPlayersTransform(eventArg.usersId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);

                    // create self avatar at same place, but doesn't change self avatar's input source to avoid account avatar created failed
                    Transform mainCameraTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    Vector3 position = new Vector3(mainCameraTransform.position.x, VRSystem.instance.CameraRigRoot.transform.position.y, mainCameraTransform.position.z);

                    Vector3 forward = mainCameraTransform.rotation * Vector3.forward;
                    forward.y = 0.0f;
                    forward.Normalize();
                    Debug.Log("[VRMeetingAvatarSpawnLocationManager::FindAndMoveToSpawnLocation] should spawn at position: " + position.ToString() + " rotation:" + forward.ToString());

                    // Immediately create self avatar at same place due to rig and HMD are two different places
                    VRMeetingAvatarManager.instance.CreateSelfAvatar(selfAvatarSelectedIndex, position, Quaternion.LookRotation(forward), true, true);
                }
            }
        }

        /// <summary>
        /// Phase one waits for each other user's pose with the 10-second default and ignores the
        /// values; after a one-second pause, phase two reads each source pose, records the HMD
        /// position and adds the avatar. On the first entry the recorded positions feed the spawn
        /// choice. That step reads CurrentFileRoomData, so room data must be set.
        /// </summary>
        IEnumerator StoreAndSpawnOtherPlayersTransform(string[] usersId, string myUserId)
        {
            List<Vector3> hmdPositions = new List<Vector3>();

            foreach (string id in usersId)
            {
                // store others positions
                if (id != myUserId)
                {
                    yield return WaitForAvailableTransformData(id, (hmdPos, hmdRot, rigPos) =>
                    {
                    });
                }
            }

            // Need to wait a while to ensure some avatar can be captured
            yield return new WaitForSeconds(1.0f);

            // only spawn avatars of other players
            foreach (string id in usersId)
            {
                if (id == myUserId)
                {
                    // only generate others' avatar
                    continue;
                }
                Vector3 otherRigPosition;
                Vector3 otherHmdPosition;
                Quaternion otherHmdRotation;
                VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerSourceDataPose(id, out otherRigPosition, out otherHmdPosition, out otherHmdRotation);
                hmdPositions.Add(otherHmdPosition);
                AddOtherPlayersAvatar(id, otherHmdPosition, otherHmdRotation, otherRigPosition, false, false);
            }

            // only if this is currently the first time, find the spawn position
            if (isEnterRoomFirstTime)
            {
                // Same role choice as in SpawnSelfAvatarWithoutInternet, minus the lobby case.
                VRMeetingAvatarSpawnLocations.SpawnLocationUser spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.DontCare;
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        // used for spawning self avatar at location
                        spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Owner;
                    }
                    else
                    {
                        // used for spawning self avatar at location
                        spawnLocationUser = VRMeetingAvatarSpawnLocations.SpawnLocationUser.Guest;
                    }
                }
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::StoreAndSpawnOtherPlayersTransform] + spawnLocationUser: " + spawnLocationUser);

                // Passes the other players' HMD positions collected above, where
                // OwnerBackFromPortal and the offline spawn pass null.
                playerSpawnLocationTransform = locations.GetFirstAvailableTransform(hmdPositions, spawnLocationUser);
            }
        }
        #endregion

        // we have found the spawn location
        private void MoveCameraRigToPlayerToSpawnLocation(bool needToExpandSpawnArea = false)
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::MoveCameraRigToPlayerToSpawnLocation] needToExpendSpawnArea: " + needToExpandSpawnArea);
            // Ground raycasting stays paused during the move and for one second after it, when
            // DelayRecoverRaycastGround turns it back on.
            VRMeeting.Teleport.CameraRigPositionAdjuster.PauseRaycastingGround = true;

            // rotate the camera rig so it's facing the right way
            Vector3 currForward, destForward;
            currForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            currForward.y = 0;
            destForward = playerSpawnLocationTransform.forward;
            destForward.y = 0;
            Transform cameraRigRoot = VRSystem.instance.CameraRigRoot.transform;
            cameraRigRoot.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, (Vector3.Cross(currForward,destForward).y >= 0 ? 1 : -1) * Vector3.Angle(currForward, destForward));

            if (needToExpandSpawnArea)
            {
                Vector3 newPosition = playerSpawnLocationTransform.position;
                ExpandSpawnLocationArea(playerSpawnLocationTransform.position, out newPosition);
                // This writes into the scene's spawn Transform, so later users of that transform
                // see the expanded position.
                playerSpawnLocationTransform.position = newPosition;
            }

            // move the camera rig so the HMD positiion is in the right position
            Vector3 rigPositionAdjust = new Vector3(playerSpawnLocationTransform.position.x - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x, 0.0f,
                playerSpawnLocationTransform.position.z - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
            cameraRigRoot.position += rigPositionAdjust;
            cameraRigRoot.position = new Vector3(cameraRigRoot.position.x, playerSpawnLocationTransform.position.y, cameraRigRoot.position.z);
            EventBus.TriggerEvent(new MoveCameraRigToSpawnLocationEvent(cameraRigRoot.position));

            StartCoroutine(DelayRecoverRaycastGround());

            EventBus.TriggerEvent(new CheckToLandingGroundEvent());
        }

        /// <summary>
        /// Probes a 5 by 5 grid of 1-unit offsets around the center, x offsets in the outer loop
        /// and z in the inner, each in the order 0, 1, -1, 2, -2. Each probe casts 2.5 units down
        /// from 2 units above on the Teleport layer. The first hit on a teleportable object whose
        /// tag is not None and that lies more than 0.8 units horizontally from every online user's
        /// HMD, or 2.5 or more units away vertically, becomes the result. If no probe qualifies,
        /// the center is returned unchanged.
        /// </summary>
        public void ExpandSpawnLocationArea(Vector3 centerPosition, out Vector3 newPosition)
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::ExpandSpawnLocationArea]");
            


            // ensure it's not the same as other avatars
            newPosition = centerPosition;

            // Get any other humans
            Users.User[] otherUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            // With no online users the center is returned without any floor check.
            if (otherUsers == null || otherUsers.Length == 0)
                return;

            List<Vector3> otherHMDPositions = new List<Vector3>();
            foreach (Users.User otherUser in otherUsers)
            {
                string id = otherUser.Profile.Id;
                Vector3 otherRigPositionData;
                Vector3 otherHMDPositionData;
                Quaternion otherHMDRotationData;
                VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerSourceDataPose(id, out otherRigPositionData, out otherHMDPositionData, out otherHMDRotationData);
                otherHMDPositions.Add(otherHMDPositionData);
                Debug.Log("[VRMeetingAvatarSpawnLocationManager::ExpendSpawnLocationArea] Other user: " + id + " - " + otherHMDPositionData);
            }

            // Raycast outwards on both x and z directions to see if there is any free space to spawn
            int layerMask = 1 << LayerMask.NameToLayer("Teleport");
            int[] offsets = new[] { 0, 1, -1, 2, -2 };

            // For center (0,0,0) the probes go (0,0), (0,1), (0,-1), (0,2), (0,-2), then (1,0) and
            // so on; the first ray starts at (0,2,0) and reaches y = -0.5.
            for (int j = 0; j < 5; j++)
            {
                for (int k = 0; k < 5; k++)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(centerPosition + offsets[j] * new Vector3(1.0f, 0.0f, 0.0f) + offsets[k] * new Vector3(0.0f, 0.0f, 1.0f) + Vector3.up * 2.0f, Vector3.down, out hit, 2.5f, layerMask))
                    {
                        VRMeeting.Teleport.TeleportableObject teleportableObject = hit.transform.GetComponent<VRMeeting.Teleport.TeleportableObject>();

                        if (teleportableObject == null) continue;
                        if (teleportableObject.CurrentTeleportingTag == VRMeeting.Teleport.TeleportingTag.None) continue;
                        bool occupied = false;
                        Vector3 hitPosition = hit.point;
                        foreach (Vector3 otherHMDPosition in otherHMDPositions)
                        {
                            //Check to see if it's within range of other positions
                            if (Mathf.Abs(hitPosition.y - otherHMDPosition.y) < 2.5f
                                && Vector2.Distance(new Vector2(hitPosition.x, hitPosition.z), new Vector2(otherHMDPosition.x, otherHMDPosition.z)) < 0.8f)
                            {
                                occupied = true;
                            }
                        }
                        if (!occupied)
                        {
                            newPosition = hitPosition;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses scaled time. Each rig move starts its own copy, so one from an earlier move can
        /// resume raycasting during a later move's one-second window.
        /// </summary>
        IEnumerator DelayRecoverRaycastGround()
        {
            yield return new WaitForSeconds(1.0f);
            VRMeeting.Teleport.CameraRigPositionAdjuster.PauseRaycastingGround = false;
        }

        // used to hide the models while they are currently loading
        private void MoveCameraRigToFarAway()
        {
            VRSystem.instance.CameraRigRoot.transform.position = waitingPosition;
        }

        /// <summary>
        /// Re-runs the spawn move with area expansion from the current spawn choice.
        /// </summary>
        public void ReFindAndMoveToSpawnLocation()
        {
            Debug.Log("[VRMeetingAvatarSpawnLocationManager::ReFindAndMoveToSpawnLocation]");
            //根據拿到的體位計算重制出生位置
            StartCoroutine(dlt());
        }

        /// <summary>
        /// Only the local id is passed, so no remote pose is waited for and no avatar is added; the
        /// rig still stays parked for the one-second pause. A new spawn transform is picked only
        /// while the first-entry flag is true; otherwise the previous one is reused and must be
        /// non-null.
        /// </summary>
        IEnumerator dlt()
        {
            // keep falling until we reach the right spawn location
             MoveCameraRigToFarAway();

            string[] usersId = new string[] { VRMeetingDataManager.instance.UsersData.Me.Profile.Id };
            yield return StoreAndSpawnOtherPlayersTransform(usersId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);

            MoveCameraRigToPlayerToSpawnLocation(true);
        }

        #endregion

        #region search other player's position

        //Determins whether the HMD position has been found
        IEnumerator WaitForAvailableTransformData(string userId, System.Action<Vector3, Quaternion, Vector3> callback, float timeOutSeconds = 10.0f)
        {
            float startWaitingTime = Time.time;

            TransformData rigData;
            TransformData hmdData;
            TransformData leftData;
            TransformData rightData;
            VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData, out leftData, out rightData);

            Vector3 rigPos = Vector3.zero;
            Vector3 hmdPos = Vector3.zero;
            Quaternion hmdRot = Quaternion.identity;

            if (rigData != null)
                rigPos = rigData.position;

            if (hmdData != null)
            {
                hmdPos = hmdData.position;
                hmdRot = hmdData.rotation;
            }

            // Once HMD data exists, the second test reads rigData without a null check, so the rig
            // pose is expected to arrive together with the HMD pose.
            while (hmdData == null || (HasSpawnLocationsInScene() && (rigData.position - waitingPosition).magnitude < 0.2f))
            {
                if (Time.time - startWaitingTime > timeOutSeconds)
                {
                    Debug.LogError("[VRMeetingAvatarSpawnLocationManager::WaitForAvailableTransformData] Retrieve user " + userId + "'s HMD position time out");
                    break;
                }

                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId) == null)
                {
                    Debug.LogError("[VRMeetingAvatarSpawnLocationManager::WaitForAvailableTransformData] Can't find user:" + userId);
                    break;
                }

                VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData, out leftData, out rightData);
                if (rigData != null)
                    rigPos = rigData.position;

                if (hmdData != null)
                {
                    hmdPos = hmdData.position;
                    hmdRot = hmdData.rotation;
                }

                yield return null;
            }

            Debug.Log("[VRMeetingAvatarSpawnLocationManager::WaitForAvailableTransformData] Total retrieved time for " + userId + ": " + (Time.time - startWaitingTime));

            if (callback != null)
            {
                callback(hmdPos, hmdRot, rigPos);
            }
        }

        #endregion
    }
}
