/*
 * Gives the local user a pair of laser pens and mirrors the laser pens of other users in the
 * meeting. While enabled, it listens on the EventBus for create, destroy, colour, option-menu,
 * host-lock and handshake events. The local pair is built through deviceHelper, and its
 * trigger-button and hand-pinch commands are bound one frame later. Each frame it updates the
 * local pair, drops the pens of users who are no longer online, and places the remaining remote
 * pens from avatar pose data. It also re-sends its own pen status every five seconds, and once
 * more a second after someone joins.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Data;
using VRMeeting.Events.Handshake;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Multiplayer;
using VRMeeting.HandTracking;
using VRMeeting.Multiplayer;
using VRMeeting.Users;

namespace VRMeeting
{
    public class LaserPenDevice : MonoBehaviour
    {
        const bool openLaserPenInStart = false;
        const bool useTriggerTouchToShoot = false;
        /// <summary>
        /// Passed as the reverse-shoot flag to both local pens in CreateSelfLaserPen. Remote pens
        /// keep the value already set on their own LaserPen component instead.
        /// </summary>
        const bool reverseLaserPenShootBehavior = false;

        /// <summary>
        /// Command bound to the controller trigger button. It stays null until
        /// DelayRegisterTriggerLaserPenCommand runs. UnregisterLaserPenCommand and
        /// OnHandshakeSyncEvent both test it for null before doing anything.
        /// </summary>
        TriggerLaserPenCommand triggerLaserPenCommand = null;
        /// <summary>
        /// Pinch counterpart of triggerLaserPenCommand. It is always created in the same coroutine,
        /// so the two are null or non-null together.
        /// </summary>
        TriggerLaserPenCommand handTrackingTriggerLaserPenCommand = null;
        /// <summary>
        /// Guards against registering the commands twice. RegisterLaserPenCommand sets it and
        /// UnregisterLaserPenCommand clears it; a register while it is set only logs an error.
        /// </summary>
        bool isRegisteredLaserPenCmd = false;

        /// <summary>
        /// The local pair is created lazily by CreateSelfLaserPen. DestroySelfLaserPen clears it
        /// but never sets it to null, so a later create can reuse the same pair object.
        /// </summary>
        LaserPenPair myLaserPenPair = null;
        /// <summary>
        /// Survives destroy and create cycles. CreateSelfLaserPen re-raises it as a
        /// ChangeSelfLaserPenColorEvent so a freshly built pair picks up the last chosen colour.
        /// </summary>
        LaserPenColor myLaserPenColor = LaserPenColor.Yellow;
        /// <summary>
        /// True from a successful CreateSelfLaserPen until DestroySelfLaserPen. It gates the
        /// heartbeat, the handshake handling and the re-enable shortcut in CreateSelfLaserPen.
        /// </summary>
        bool isSelfLaserPenCreated = false;

        /// <summary>
        /// Seconds accumulated toward the next heartbeat. It only advances while the local pen
        /// exists.
        /// </summary>
        float currentTime = 0;

        /// <summary>
        /// Cached holder objects for the local pens. They are created once with new GameObject and
        /// reused by later creates, so the same LaserPen component comes back each time.
        /// </summary>
        GameObject leftLaserPenObject = null;
        GameObject rightLaserPenObject = null;

        /// <summary>
        /// Static, so every instance shares the asset loaded last in Awake. ChangeLaserPenPairColor
        /// indexes its ColorTextureSet with the colour index.
        /// </summary>
        public static LaserPenVfxPrefabSettings laserPenVfxPrefabs = null;

        public LaserPenColor MyLaserPenColor => myLaserPenColor;

        /// <summary>
        /// Offset in the pen root's own axes, applied after the rotation is set. If a root faces
        /// world +X, TransformDirection(0, 0, 0.08) yields (0.08, 0, 0), pushing the pen 0.08 units
        /// ahead along its facing.
        /// </summary>
        Vector3 laserPenLocalPosition = new Vector3(0, 0, 0.08f);

        /// <summary>
        /// Heartbeat interval in seconds, compared against currentTime in Update.
        /// </summary>
        float heartBitTime = 5f;

        /// <summary>
        /// Remote pen pairs keyed by user id. An entry is added only in CreateOtherLaserPointers
        /// and removed only in RemoveOtherLaserPen.
        /// </summary>
        Dictionary<string, LaserPenPair> otherUserLaserPenPairs = new Dictionary<string, LaserPenPair>();

        /// <summary>
        /// Not assigned anywhere in this class, yet every create, update and teardown path for the
        /// local pair, and remote pen creation, dereferences it.
        /// </summary>
        public LaserPenDeviceHelper deviceHelper;

        /// <summary>
        /// Records whether the last handled handshake event was a touch start.
        /// </summary>
        bool isPauseState = false;

        /// <summary>
        /// Holds at most one option menu instance at a time.
        /// </summary>
        private GameObject optionMenu;


        //avatar data
        TransformData rigData;
        /// <summary>
        /// These avatar fields are out-parameters for GetOtherPlayerPose. They are overwritten for
        /// every remote user in every frame, so afterwards they only describe the last user
        /// processed.
        /// </summary>
        TransformData hmdData;

        TransformData leftControllerData;
        TransformData rightControllerData;

        Vector3? leftElbowPosition;
        Vector3? rightElbowPosition;
        AvatarFacialData facialData;

        AvatarHandPoseData leftHandPoseData;
         AvatarHandPoseData rightHandPoseData;

        /// <summary>
        /// Chooses which TriggerHand the commands register under.
        /// DelayRegisterTriggerLaserPenCommand sets it; when both local pens exist, the right-hand
        /// branch runs last and leaves it false.
        /// </summary>
        bool isOnLeftHand = false;
        private void Awake()
        {
            // The path is resolved under a Resources folder. Colour changes index into this asset,
            // so they need it to load.
            laserPenVfxPrefabs = Resources.Load<LaserPenVfxPrefabSettings>("LaserPen/LaserPenVfxPrefabSettings");
        }
        private void OnEnable()
        {
            // Each subscription here has a matching removal in OnDisable, so the handlers only run
            // while the component is enabled.
            EventBus.StartListeningEvent<CreateSelfLaserPenEvent>(OnReceiveCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<DestroySelfLaserPenEvent>(OnReceiveDestroySelfLaserPenEvent);
            EventBus.StartListeningEvent<ChangeSelfLaserPenColorEvent>(OnReceiveChangeSelfLaserPenColorEvent);
            EventBus.StartListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerTriggerLaserPenEvent>(OnRecieveOtherUserTriggerLaserPenEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeLaserPenColorEvent>(OnRecieveOtherUserChangeLaserPenColorEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<CreateLaserPenOptionMenuEvent>(OnReceiveCreateLaserPenOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyLaserPenOptionMenuEvent>(OnReceiveDestroyLaserPenOptionMenuEvent);

            EventBus.StartListeningEvent<HostControlBeRequestedToLockLaserEvent>(OnHostControlBeRequestedToLockLaserEvent);
        }
        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateSelfLaserPenEvent>(OnReceiveCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<DestroySelfLaserPenEvent>(OnReceiveDestroySelfLaserPenEvent);
            EventBus.StopListeningEvent<ChangeSelfLaserPenColorEvent>(OnReceiveChangeSelfLaserPenColorEvent);
            EventBus.StopListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerTriggerLaserPenEvent>(OnRecieveOtherUserTriggerLaserPenEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeLaserPenColorEvent>(OnRecieveOtherUserChangeLaserPenColorEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<CreateLaserPenOptionMenuEvent>(OnReceiveCreateLaserPenOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyLaserPenOptionMenuEvent>(OnReceiveDestroyLaserPenOptionMenuEvent);

            VRSystem.instance.LeftControllerManager.ShowControllerModel("");
            VRSystem.instance.RightControllerManager.ShowControllerModel("");

            EventBus.StopListeningEvent<HostControlBeRequestedToLockLaserEvent>(OnHostControlBeRequestedToLockLaserEvent);
        }
        // Update is called once per frame
        void Update()
        {
            // The local pair is updated before the remote pairs. The remote pass also removes pens
            // of users who went offline before positioning the rest.
            UpdateSelfLaserPen();
            UpdateOtherLaserPen();

            if (isSelfLaserPenCreated)
            {
                // Subtracting the interval instead of zeroing it keeps the remainder. If a frame
                // brings the total to 5.02, the heartbeat fires and 0.02 carries over, so the next
                // one comes 4.98 seconds later. After a 12-second hitch it fires once per frame
                // until the total drops below 5.
                currentTime += Time.deltaTime;
                if (currentTime >= heartBitTime)
                {
                    currentTime -= heartBitTime;
                    // Unity's bool conversion treats a destroyed LaserPen as false, so a side that
                    // was never set or was destroyed is skipped.
                    if (myLaserPenPair.leftLaserPen)
                    {
                        myLaserPenPair.leftLaserPen.NotifyOthersMyLaserPointerStatus();
                    }
                    if (myLaserPenPair.rightLaserPen)
                    {
                        myLaserPenPair.rightLaserPen.NotifyOthersMyLaserPointerStatus();
                    }
                }
            }
        }

        void OnReceiveCreateLaserPenOptionMenuEvent(CreateLaserPenOptionMenuEvent theEvent)
        {
            // Forwards the hand and spawn transform from the event.
            CreateLaserPenOptionMenu(theEvent.toolHand, theEvent.spawnPosition, theEvent.spawnRotation, theEvent.spawnScale);
        }

        void OnReceiveDestroyLaserPenOptionMenuEvent(DestroyLaserPenOptionMenuEvent theEvent)
        {
            DestroyLaserPenOptionMenu(theEvent.menuSelectedHand);
        }

        void CreateLaserPenOptionMenu(Hand handId, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log("[LaserPenDevice::CreateLaserPenOptionMenu] Open laser pen option menu by: " + handId);
            // A second create request while a menu exists is ignored entirely, including its new
            // position, rotation and scale.
            if (optionMenu != null)
            {
                // already created
                return;
            }
            // Instantiated without a parent, so the pose set below is in world space.
            optionMenu = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.laserPenOptionMenuPrefab);
            optionMenu.transform.position = spawnPosition;
            optionMenu.transform.rotation = spawnRotation;
            optionMenu.transform.localScale = spawnScale;
        }

        void DestroyLaserPenOptionMenu(Hand handId)
        {
            Debug.Log("[LaserPenDevice::DestroyLaserPenOptionMenu] Close laser pen option menu by: " + handId);
            // optionMenu is not reset here. The check in CreateLaserPenOptionMenu relies on
            // Unity's overloaded == reporting the object as null once the deferred Destroy has run
            // at the end of the frame.
            if (optionMenu != null)
            {
                Destroy(optionMenu);
            }
        }
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            string userId = theEvent.userId;
            // Delays the status broadcast so it is not sent the moment the join event arrives.
            StartCoroutine(DelayNotifyUserWhoJustEnterRoom(userId));
        }

        IEnumerator DelayNotifyUserWhoJustEnterRoom(string userId)
        {
            // After one second it sends the same status notification as the heartbeat, for
            // whichever local pens exist at that moment.
            yield return new WaitForSeconds(1.0f);
            if (myLaserPenPair != null)
            {
                if (myLaserPenPair.leftLaserPen)
                {
                    myLaserPenPair.leftLaserPen.NotifyOthersMyLaserPointerStatus();
                }
                if (myLaserPenPair.rightLaserPen)
                {
                    myLaserPenPair.rightLaserPen.NotifyOthersMyLaserPointerStatus();
                }
            }
        }

        private void OnHostControlBeRequestedToLockLaserEvent(HostControlBeRequestedToLockLaserEvent inEvent)
         {
            Debug.Log("[LaserPenDevice][OnHostControlBeRequestedToLockLaserEvent] lock : " + inEvent.isLock);
            // Only a lock acts here. An unlock does not recreate the pen, so a new
            // CreateSelfLaserPenEvent is needed. Unlike the destroy event handler, this path
            // leaves the pinch icon in place.
            if (inEvent.isLock)
            {
                DestroySelfLaserPen();
            }
         }

        /// <summary>
        /// Builds both sides of a remote user's pair through deviceHelper and parents them under
        /// this object. It fills in each LaserPen's properties and stores the pair by user id. If
        /// the user is not online, nothing is stored, and TriggerOtherUserLaserPointer's second key
        /// check then skips the request.
        /// </summary>
        private void CreateOtherLaserPointers(string userId)
        {
            User targetUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (targetUser == null)
            {
                Debug.LogError("[LaserPenDevice::CreateOtherLaserPointers] The sender with id " + userId + " is not registered. Please debug...");
                return;
            }

            string userName = targetUser.Profile.Name;
            Debug.Log("[LaserPenDevice::CreateOtherLaserPointers] Create laser pointer for: " + userId);

            GameObject rightLaserPenGameObject = null;
            GameObject leftLaserPenGameObject = null;

            rightLaserPenGameObject = deviceHelper.CreateOtherUserLaserPenGameObject(userId, true);
            leftLaserPenGameObject = deviceHelper.CreateOtherUserLaserPenGameObject(userId, false);

            // Starts from an empty pair from the helper. Each side is filled in only if its game
            // object was created.
            LaserPenPair laserPenPair = deviceHelper.CreateLaserPenPair();

            // Setup root of game objects
            if (rightLaserPenGameObject != null)
            {
                rightLaserPenGameObject.name = "UserRightLaserPen-" + userName;
                // SetParent keeps the world pose. UpdateOtherLaserPen overwrites the position and
                // rotation every frame anyway.
                rightLaserPenGameObject.transform.SetParent(transform);

                // The true argument finds the LaserPen even when it sits on an inactive child.
                laserPenPair.rightLaserPen = rightLaserPenGameObject.GetComponentInChildren<LaserPen>(true);
                laserPenPair.rightLaserPenRoot = rightLaserPenGameObject.transform;

                // The pair is passed by ref, so the helper can adjust or replace it after each
                // side is set.
                deviceHelper.PostProcessOtherLaserPenPairOneSideSet(ref laserPenPair, rightLaserPenGameObject, true);
            }
            else
            {
                Debug.LogError("[LaserPenDevice::CreateOtherLaserPointers] The sender with id " + userId + " got null Right Laser Pen Object");
            }

            if (leftLaserPenGameObject != null)
            {
                leftLaserPenGameObject.name = "UserLeftLaserPen-" + userName;
                leftLaserPenGameObject.transform.SetParent(transform);

                laserPenPair.leftLaserPen = leftLaserPenGameObject.GetComponentInChildren<LaserPen>(true);
                laserPenPair.leftLaserPenRoot = leftLaserPenGameObject.transform;

                deviceHelper.PostProcessOtherLaserPenPairOneSideSet(ref laserPenPair, leftLaserPenGameObject, false);
            }
            else
            {
                Debug.LogError("[LaserPenDevice::CreateOtherLaserPointers] The sender with id " + userId + " got null Left Laser Pen Object");
            }

            string senderUserName = userName;
            // Each GetMask sets one layer's bit; inverting it and AND-ing the results clears those
            // five bits and leaves every other layer hittable. Remote pens therefore cannot hit
            // the UI layers, while local pens (see CreateSelfLaserPen) exclude only Draw3DLine and
            // Ignore Raycast.
            int the_hittableLayerMask = ~LayerMask.GetMask("MyOwnDraggableUi") &
                ~LayerMask.GetMask("UI") &
                ~LayerMask.GetMask("UIExcludeFromScreenCapture") &
                ~LayerMask.GetMask("Draw3DLine") & // for drawing 3D line
                ~LayerMask.GetMask("Ignore Raycast"); // for Trigger

            if (laserPenPair.rightLaserPen != null)
            {
                SetupLaserPenProperties(laserPenPair.rightLaserPen, senderUserName, Hand.RIGHT, false, laserPenPair.rightLaserPen.ReverseLaserPenShootBehavior, the_hittableLayerMask);
            }

            if (laserPenPair.leftLaserPen != null)
            {
                SetupLaserPenProperties(laserPenPair.leftLaserPen, senderUserName, Hand.LEFT, false, laserPenPair.leftLaserPen.ReverseLaserPenShootBehavior, the_hittableLayerMask);
            }

            // Dictionary.Add throws on a duplicate key. The only caller reaches this point only
            // after ContainsKey returned false.
            otherUserLaserPenPairs.Add(userId, laserPenPair);
        }

        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            // The id comes from the departing user's profile and must match the key used when the
            // pens were created.
            string userId = theEvent.user.Profile.Id;
            Debug.Log("[LaserPenDevice::OnOtherPlayerLeftRoom] User id: " + userId);
            RemoveOtherLaserPen(userId);
        }

        private void RemoveOtherLaserPen(string userId)
        {
            // Unknown ids are a no-op, so repeated leave events or the periodic scan cannot fail
            // here.
            if (otherUserLaserPenPairs.ContainsKey(userId))
            {
                LaserPenPair laserPenPair = null;
                otherUserLaserPenPairs.TryGetValue(userId, out laserPenPair);

                if (laserPenPair != null)
                {
                    // Destroying each root removes that side's whole hierarchy, including the
                    // LaserPen found in its children.
                    GameObject.Destroy(laserPenPair.leftLaserPenRoot.gameObject);
                    GameObject.Destroy(laserPenPair.rightLaserPenRoot.gameObject);
                }

                otherUserLaserPenPairs.Remove(userId);
                Debug.Log("[LaserPenDevice::RemoveOtherLaserPen] Successfully remove laser pen for the user id: " + userId);
            }
        }

        /// <summary>
        /// Catches remote pens whose owners went offline without a leave event being handled. It
        /// runs every frame from UpdateOtherLaserPen.
        /// </summary>
        private void ScanAndCleanOtherLaserPen()
        {
            List<string> userNeedToClean = new List<string>();

            foreach (KeyValuePair<string, LaserPenPair> entry in otherUserLaserPenPairs)
            {
                string user = entry.Key;
                LaserPenPair laserPen = entry.Value;

                User targetUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(user);
                if (targetUser == null)
                {
                    userNeedToClean.Add(user);
                    continue;
                }
            }

            // Removal happens after the foreach. Changing the dictionary while it is being
            // enumerated would throw an InvalidOperationException.
            for(int i= 0; i<userNeedToClean.Count ; i++)
            {
                string user = userNeedToClean[i];
                Debug.Log("[LaserPenDevice::ScanAndCleanOtherLaserPen] Remove laser pen because the user is not in the room: " + user);
                RemoveOtherLaserPen(user);
            }
        }

        private void UpdateOtherLaserPen()
        {
            // Cleaning first means the loop below only visits users who are still online.
            ScanAndCleanOtherLaserPen();

            foreach (KeyValuePair<string, LaserPenPair> entry in otherUserLaserPenPairs)
            {
                string user = entry.Key;
                LaserPenPair laserPen = entry.Value;
                Quaternion bodyRotation;

                // One call fills every avatar field. Only the hand pose and controller data are
                // used below to place the pens.
                bool isTrackingValid = VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(
                    user,
                    out rigData,
                    out hmdData,
                    out leftControllerData,
                    out rightControllerData,
                    out leftElbowPosition,
                    out rightElbowPosition,
                    out facialData,
                    out bodyRotation,
                    out leftHandPoseData,
                    out rightHandPoseData);

                // Without valid tracking the pens keep the pose from the last valid frame.
                if (!isTrackingValid)
                {
                    continue;
                }

                // Hand-ray data takes priority; controller data is the fallback. With neither, the
                // side is left where it was.
                if (leftHandPoseData != null)
                {
                    laserPen.leftLaserPenRoot.position = leftHandPoseData.handRayPosition;
                    laserPen.leftLaserPenRoot.transform.rotation = leftHandPoseData.handRayRotation;
                    // The offset is added after the rotation, so it follows the pen's own forward
                    // axis rather than world Z.
                    laserPen.leftLaserPenRoot.transform.position += laserPen.leftLaserPenRoot.transform.TransformDirection(laserPenLocalPosition);
                }
                else if (leftControllerData != null)
                {
                    Vector3 leftPosition = leftControllerData.position;
                    // A controller position within 0.01 of the origin is treated as missing. For
                    // example, (0.005, 0, 0) has magnitude 0.005, so the pen is moved to (0, -100,
                    // 0) instead of being shown at the origin.
                    if (Vector3.Magnitude(leftPosition) < 0.01f)
                    {
                        leftPosition = new Vector3(0, -100, 0);
                    }
                    laserPen.leftLaserPenRoot.position = leftPosition;
                    laserPen.leftLaserPenRoot.transform.rotation = leftControllerData.rotation;
                    laserPen.leftLaserPenRoot.transform.position += laserPen.leftLaserPenRoot.transform.TransformDirection(laserPenLocalPosition);
                }

                if (rightHandPoseData != null)
                {
                    laserPen.rightLaserPenRoot.transform.position = rightHandPoseData.handRayPosition;
                    laserPen.rightLaserPenRoot.transform.rotation = rightHandPoseData.handRayRotation;
                    laserPen.rightLaserPenRoot.transform.position += laserPen.rightLaserPenRoot.transform.TransformDirection(laserPenLocalPosition);
                }
                else if (rightControllerData != null)
                {
                    Vector3 rightPosition = rightControllerData.position;
                    if (Vector3.Magnitude(rightPosition) < 0.01f)
                    {
                        rightPosition = new Vector3(0, -100, 0);
                    }
                    laserPen.rightLaserPenRoot.transform.position = rightPosition;
                    laserPen.rightLaserPenRoot.transform.rotation = rightControllerData.rotation;
                    laserPen.rightLaserPenRoot.transform.position += laserPen.rightLaserPenRoot.transform.TransformDirection(laserPenLocalPosition);
                }
            }
        }

        /// <summary>
        /// Checks that the sender is an online user before any pens are created or toggled.
        /// </summary>
        private void OnRecieveOtherUserTriggerLaserPenEvent(VRMeetingMultiplayerTriggerLaserPenEvent theEvent)
        {
            string userId = theEvent.senderPlayerId;
            User targetUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (targetUser == null)
            {
                Debug.LogError("[LaserPenDevice::OnRecieveOtherUserTriggerLaserPenEvent] The sender with id " + userId + " is not registered. Please debug...");
                return;
            }

            // The pens are created here on first use, so a remote user's pens appear only after
            // their first trigger event.
            TriggerOtherUserLaserPointer(userId, theEvent.open, theEvent.handId);

            string userName = targetUser.Profile.Name;

            Debug.Log("[LaserPenDevice::OnRecieveOtherUserTriggerLaserPenEvent] Trigger laser pen: " + theEvent.open + " - " + theEvent.senderPlayerId);
        }

        /// <summary>
        /// Remote colour changes go through the same online-user check as trigger events.
        /// </summary>
        private void OnRecieveOtherUserChangeLaserPenColorEvent(VRMeetingMultiplayerChangeLaserPenColorEvent theEvent)
        {
            string userId = theEvent.senderPlayerId;
            User targetUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (targetUser == null)
            {
                Debug.LogError("[LaserPenDevice::OnRecieveOtherUserChangeLaserPenColorEvent] The sender with id " + userId + " is not registered. Please debug...");
                return;
            }

            Debug.Log("[LaserPenDevice::OnRecieveOtherUserChangeLaserPenColorEvent] Change other laser pen color: " + theEvent.colorIndex + " - " + theEvent.senderPlayerId);
            ChangeOtherUserLaserPointerColor(theEvent.senderPlayerId, theEvent.colorIndex);
        }

        /// <summary>
        /// Lazily creates the pair, then shows at most one side per call. The requested side opens
        /// or closes and the other side is hidden.
        /// </summary>
        private void TriggerOtherUserLaserPointer(string userId, bool open, Hand handId)
        {
            if (!this.otherUserLaserPenPairs.ContainsKey(userId))
            {
                CreateOtherLaserPointers(userId);
            }

            // Checked again because CreateOtherLaserPointers returns without storing anything when
            // the user is not online.
            if (this.otherUserLaserPenPairs.ContainsKey(userId))
            {
                LaserPenPair laserPenPair = null;
                otherUserLaserPenPairs.TryGetValue(userId, out laserPenPair);
                if (laserPenPair != null)
                {
                    // Both sides are hidden first. A hand value other than LEFT or RIGHT falls to
                    // the default case and leaves both hidden.
                    laserPenPair.rightLaserPen.SetLaserPenActive(false);
                    laserPenPair.leftLaserPen.SetLaserPenActive(false);

                    switch (handId)
                    {
                        default:
                            break;
                        case Hand.LEFT:
                            {
                                if (open)
                                {
                                    laserPenPair.leftLaserPen.OpenLaserPen(false);
                                    laserPenPair.rightLaserPen.SetLaserPenActive(false);
                                }
                                else
                                {
                                    laserPenPair.leftLaserPen.CloseLaserPen(false);
                                }
                            }
                            break;
                        case Hand.RIGHT:
                            {
                                if (open)
                                {
                                    laserPenPair.rightLaserPen.OpenLaserPen(false);
                                    laserPenPair.leftLaserPen.SetLaserPenActive(false);
                                }
                                else
                                {
                                    laserPenPair.rightLaserPen.CloseLaserPen(false);
                                }
                            }
                            break;
                    }
                }
            }
        }

        private void ChangeOtherUserLaserPointerColor(string userId, int colorIndex)
        {
            // Colour events for users with no pair yet are dropped. Nothing stores the colour for
            // later, so a pair created afterwards does not receive it from here.
            if (this.otherUserLaserPenPairs.ContainsKey(userId))
            {
                LaserPenPair laserPenPair = null;
                otherUserLaserPenPairs.TryGetValue(userId, out laserPenPair);
                if (laserPenPair != null)
                {
                    ChangeLaserPenPairColor(laserPenPair, colorIndex);
                }
            }
        }


        /// <summary>
        /// Creates the pen and the pinch icon for the same hand.
        /// </summary>
        void OnReceiveCreateSelfLaserPenEvent(CreateSelfLaserPenEvent theEvent)
        {
            CreateSelfLaserPen(theEvent.targetHand);
            CreateSelfHandTrackingIcon(theEvent.targetHand);
        }

        /// <summary>
        /// The icon is turned off for both hands, whichever hand the pen was on.
        /// </summary>
        void OnReceiveDestroySelfLaserPenEvent(DestroySelfLaserPenEvent theEvent)
        {
            DestroySelfLaserPen();
            DestroySelfHandTrackingIcon();
        }

        void OnReceiveChangeSelfLaserPenColorEvent(ChangeSelfLaserPenColorEvent theEvent)
        {
            Debug.Log("[LaserPenDevice::OnReceiveChangeSelfLaserPenColorEvent] Color: " + (LaserPenColor)theEvent.colorIndex);
            // Six colours are accepted, indices 0 to 5. With 6 or -1 the handler logs an error and
            // changes neither the stored colour nor the pens.
            if (theEvent.colorIndex < 0 || theEvent.colorIndex >= 6)
            {
                Debug.LogError("[LaserPenDevice::OnReceiveChangeSelfLaserPenColorEvent] color index: " + theEvent.colorIndex + " out of range, total color number is " + 6);
                return;
            }

            // Stored even when no pair exists yet, so the next CreateSelfLaserPen applies it.
            myLaserPenColor = (LaserPenColor)theEvent.colorIndex;

            if (myLaserPenPair != null)
            {
                ChangeLaserPenPairColor(myLaserPenPair, theEvent.colorIndex);
                // Other users learn the new colour straight away instead of waiting for the next
                // heartbeat.
                myLaserPenPair.leftLaserPen?.NotifyOthersMyLaserPointerStatus();
                myLaserPenPair.rightLaserPen?.NotifyOthersMyLaserPointerStatus();
            }
        }

        /// <summary>
        /// Looks up one texture set and applies it to whichever sides exist, then records the
        /// colour on each pen. With index 2, both pens get ColorTextureSet[2] and
        /// CurrentLaserPenColor (LaserPenColor)2.
        /// </summary>
        private void ChangeLaserPenPairColor(LaserPenPair laserPenPair, int colorIndex)
        {
            if (laserPenPair != null)
            {
                LaserPenColorTextureSet colorTextureSet = laserPenVfxPrefabs.ColorTextureSet[colorIndex];

                if (laserPenPair.rightLaserPen != null)
                {
                    laserPenPair.rightLaserPen.ChangeColor(
                        colorTextureSet.ColorValue,
                        colorTextureSet.LineVfxTexture,
                        colorTextureSet.StartPointVfxTexture,
                        colorTextureSet.AimPointVfxTexture,
                        colorTextureSet.AimPointVfxForUiTexture);
                    laserPenPair.rightLaserPen.CurrentLaserPenColor = (LaserPenColor)colorIndex;
                }
                if (laserPenPair.leftLaserPen != null)
                {
                    laserPenPair.leftLaserPen.ChangeColor(
                        colorTextureSet.ColorValue,
                        colorTextureSet.LineVfxTexture,
                        colorTextureSet.StartPointVfxTexture,
                        colorTextureSet.AimPointVfxTexture,
                        colorTextureSet.AimPointVfxForUiTexture);
                    laserPenPair.leftLaserPen.CurrentLaserPenColor = (LaserPenColor)colorIndex;
                }
            }
        }

        /// <summary>
        /// A null pen is skipped silently, so a side missing from the pair produces no error here.
        /// </summary>
        private void SetupLaserPenProperties(LaserPen laserPen, string userName, Hand handId, bool isSelf, bool reverseLaserPenShootBehavior, int hittableLayerMaskValue)
        {
            if (laserPen == null)
            {
                return;
            }
            laserPen.UserName = userName;
            laserPen.HandId = handId;
            laserPen.IsSelf = isSelf;
            laserPen.ReverseLaserPenShootBehavior = reverseLaserPenShootBehavior;
            laserPen.HittableLayerMaskValue = hittableLayerMaskValue;
        }

        private void CreateSelfHandTrackingIcon(Hand targetHand)
        {
            bool isEnableIcon = true;
            // The style is set before the type is enabled, so the icon shows with its LaserPen
            // colours as soon as it appears.
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorStyle(
                VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                Color.white,
                Color.cyan,
                targetHand);

            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(
                VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                targetHand,
                isEnableIcon);
        }

        private void DestroySelfHandTrackingIcon()
        {
            bool isEnableIcon = false;
            // Both hands are disabled because this method has no record of which hand the icon was
            // on.
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(
                VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                Hand.LEFT,
                isEnableIcon);

            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(
                VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                Hand.RIGHT,
                isEnableIcon);
        }

        /// <summary>
        /// There are three paths. A pair with both sides is re-enabled if needed and reused. A pair
        /// with exactly one side is torn down and rebuilt. An empty pair is built by the helper and
        /// the requested side is filled in. Only the last two re-raise the stored colour.
        /// </summary>
        private void CreateSelfLaserPen(Hand targetHand)
        {
            Debug.Log("[LaserPenDevice::CreateSelfLaserPen]");
            if (myLaserPenPair == null)
            {
                myLaserPenPair = deviceHelper.CreateLaserPenPair();
            }

            if (myLaserPenPair.leftLaserPen != null && myLaserPenPair.rightLaserPen != null)
            {
                // Already has my own laser pen instance
                if (!isSelfLaserPenCreated)
                {
                    // The re-enable path re-registers the commands but does not re-send the colour
                    // event. When isSelfLaserPenCreated is already true, it does nothing but log.
                    deviceHelper.ReEnableBothSelfLaserPen(targetHand);
                    StartCoroutine(DelayRegisterTriggerLaserPenCommand());
                    isSelfLaserPenCreated = true;
                }
                Debug.Log("[LaserPenDevice::CreateSelfLaserPen] Already has my own laser pen device. Not create new one.");
                return;
            }

            // A half-filled pair is cleared through the normal teardown. That also unregisters the
            // commands before the rebuild registers them again.
            if (myLaserPenPair.leftLaserPen != null || myLaserPenPair.rightLaserPen != null)
            {
                // currentPair might be new created as an empty pair.
                DestroySelfLaserPen();
            }

            // The pair is passed by ref, so the helper fills in or replaces the sides for the
            // target hand.
            deviceHelper.SetupSelfLaserPenPair(ref myLaserPenPair, targetHand);

            string userName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            // Local pens exclude only these two layers, so unlike remote pens they can hit UI
            // layers.
            int the_hittableLayerMask =
                ~LayerMask.GetMask("Draw3DLine") & // for drawing 3D line
                ~LayerMask.GetMask("Ignore Raycast"); // for Trigger

            switch (targetHand)
            {
                case Hand.LEFT:
                    {
                        // When hand tracking is detected, the side from the helper is replaced by
                        // the LaserPen on the cached holder object. The same happens when the
                        // helper left the side empty.
                        if (this.myLaserPenPair.leftLaserPen == null || HandTrackingSystem.instance.IsDetectedHandTracking)
                        {
                            if (leftLaserPenObject == null)
                            {
                                leftLaserPenObject = new GameObject("MyLeftLaserPenObject");
                                // The first time, a new holder object gets its LaserPen added;
                                // later calls fetch that same component back with GetComponent.
                                myLaserPenPair.leftLaserPen = leftLaserPenObject.AddComponent<LaserPen>();
                            }
                            else
                            {
                                myLaserPenPair.leftLaserPen = leftLaserPenObject.GetComponent<LaserPen>();
                            }
                        }

                        SetupLaserPenProperties(myLaserPenPair.leftLaserPen, userName, Hand.LEFT, true, reverseLaserPenShootBehavior, the_hittableLayerMask);

                        // The object is activated before Enable is called on the pen.
                        myLaserPenPair.leftLaserPen.gameObject.SetActive(true);
                        myLaserPenPair.leftLaserPen.Enable();
                    }
                    break;
                case Hand.RIGHT:
                    {
                        if (this.myLaserPenPair.rightLaserPen == null || HandTrackingSystem.instance.IsDetectedHandTracking)
                        {
                            if (rightLaserPenObject == null)
                            {
                                rightLaserPenObject = new GameObject("MyRightLaserPenObject");
                                myLaserPenPair.rightLaserPen = rightLaserPenObject.AddComponent<LaserPen>();
                            }
                            else
                            {
                                myLaserPenPair.rightLaserPen = rightLaserPenObject.GetComponent<LaserPen>();
                            }
                        }

                        SetupLaserPenProperties(myLaserPenPair.rightLaserPen, userName, Hand.RIGHT, true, reverseLaserPenShootBehavior, the_hittableLayerMask);

                        myLaserPenPair.rightLaserPen.gameObject.SetActive(true);
                        myLaserPenPair.rightLaserPen.Enable();
                    }
                    break;
            }

            // Re-raising the stored colour through the EventBus sends it through the same handler
            // as a user's colour change, which also notifies the other users.
            EventBus.TriggerEvent<ChangeSelfLaserPenColorEvent>(new ChangeSelfLaserPenColorEvent((int)myLaserPenColor));

            // Command binding waits for the coroutine, so isSelfLaserPenCreated is true a frame
            // before the commands exist.
            StartCoroutine(DelayRegisterTriggerLaserPenCommand());

            isSelfLaserPenCreated = true;
        }

        /// <summary>
        /// Resumes on the next frame and builds fresh trigger and pinch commands. It binds each
        /// existing side's open, close and show methods to both commands, then registers them. When
        /// both sides exist, the right side is bound last and isOnLeftHand ends false, so
        /// registration uses the right hand.
        /// </summary>
        IEnumerator DelayRegisterTriggerLaserPenCommand()
        {
            yield return null;

            this.triggerLaserPenCommand = new TriggerLaserPenCommand();
            triggerLaserPenCommand.reverseLaserPenShootBehavior = false;

            this.handTrackingTriggerLaserPenCommand = new TriggerLaserPenCommand();
            handTrackingTriggerLaserPenCommand.reverseLaserPenShootBehavior = false;

            if (this.myLaserPenPair.leftLaserPen != null)
            {
                triggerLaserPenCommand.OpenLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.OpenLaserPen;
                triggerLaserPenCommand.CloseLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.CloseLaserPen;
                triggerLaserPenCommand.ShowLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.SetLaserPenActive;
                triggerLaserPenCommand.SelfLeftLaserPen = myLaserPenPair.leftLaserPen;

                handTrackingTriggerLaserPenCommand.OpenLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.OpenLaserPen;
                handTrackingTriggerLaserPenCommand.CloseLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.CloseLaserPen;
                handTrackingTriggerLaserPenCommand.ShowLeftHandLaserPenCallback += this.myLaserPenPair.leftLaserPen.SetLaserPenActive;
                handTrackingTriggerLaserPenCommand.SelfLeftLaserPen = myLaserPenPair.leftLaserPen;

                isOnLeftHand = true;
            }

            if (this.myLaserPenPair.rightLaserPen != null)
            {
                triggerLaserPenCommand.OpenRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.OpenLaserPen;
                triggerLaserPenCommand.CloseRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.CloseLaserPen;
                triggerLaserPenCommand.ShowRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.SetLaserPenActive;
                triggerLaserPenCommand.SelfRightLaserPen = myLaserPenPair.rightLaserPen;

                this.handTrackingTriggerLaserPenCommand.OpenRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.OpenLaserPen;
                handTrackingTriggerLaserPenCommand.CloseRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.CloseLaserPen;
                handTrackingTriggerLaserPenCommand.ShowRightHandLaserPenCallback += this.myLaserPenPair.rightLaserPen.SetLaserPenActive;
                handTrackingTriggerLaserPenCommand.SelfRightLaserPen = myLaserPenPair.rightLaserPen;

                isOnLeftHand = false;
            }

            // The touch callbacks are bound even if a side is missing; the handlers null-check the
            // pen themselves.
            triggerLaserPenCommand.LeftTouchingCallback += OnLeftTriggerTouching;
            triggerLaserPenCommand.RightTouchingCallback += OnRightTriggerTouching;
            handTrackingTriggerLaserPenCommand.LeftTouchingCallback += OnLeftTriggerTouching;
            handTrackingTriggerLaserPenCommand.RightTouchingCallback += OnRightTriggerTouching;

            RegisterLaserPenCommand();
        }

        void DoNothing(bool b) { }

        /// <summary>
        /// Passes the trigger-touch state to the left pen. It is called by either command.
        /// </summary>
        void OnLeftTriggerTouching(bool isTouching)
        {
            if (myLaserPenPair.leftLaserPen == null)
            {
                return;
            }
            myLaserPenPair.leftLaserPen.IsTouching = isTouching;
        }

        void OnRightTriggerTouching(bool isTouching)
        {
            if (myLaserPenPair.rightLaserPen == null)
            {
                return;
            }
            myLaserPenPair.rightLaserPen.IsTouching = isTouching;
        }

        /// <summary>
        /// Unregisters the commands first, even when no pair exists. It then closes, disables and
        /// deactivates each side, right before left, and hands the pair to the helper. Finally it
        /// empties the pair while keeping the object for reuse.
        /// </summary>
        private void DestroySelfLaserPen()
        {
            Debug.Log("[LaserPenDevice::DestroySelfLaserPen]");

            UnregisterLaserPenCommand();

            if (myLaserPenPair == null)
            {
                return;
            }

            if (myLaserPenPair.rightLaserPen)
            {
                myLaserPenPair.rightLaserPen.CloseLaserPen(true);
                myLaserPenPair.rightLaserPen.Disable();
                myLaserPenPair.rightLaserPen.gameObject.SetActive(false);

            }

            if (myLaserPenPair.leftLaserPen)
            {
                myLaserPenPair.leftLaserPen.CloseLaserPen(true);
                myLaserPenPair.leftLaserPen.Disable();
                myLaserPenPair.leftLaserPen.gameObject.SetActive(false);
            }

            deviceHelper.PostProcessDestroySelfLaserPenPair(ref myLaserPenPair);
            // Clear, but still keep the laser pen, waiting for delayed circulation.
            myLaserPenPair.Clear();
            // Clearing this lets the next CreateSelfLaserPen take the rebuild path and turns off
            // the heartbeat and handshake handling.
            isSelfLaserPenCreated = false;

        }

        private void UpdateSelfLaserPen()
        {
            // Runs every frame whether or not a pen exists, so the helper may receive a null or
            // empty pair.
            deviceHelper.UpdateSelfLaserPenPair(ref myLaserPenPair, laserPenLocalPosition);
        }

        private void RegisterLaserPenCommand()
        {
            // NONE is always overwritten below; the hand comes only from isOnLeftHand.
            VRMeeting.Commands.Command.TriggerHand buttonTriggerHand = Commands.Command.TriggerHand.NONE;
            if (isOnLeftHand)
            {
                buttonTriggerHand = Commands.Command.TriggerHand.LEFT;
            }
            else
            {
                buttonTriggerHand = Commands.Command.TriggerHand.RIGHT;
            }

            // Both commands go to the same hand, one for the trigger button and one for pinch. The
            // flag stops a second registration while they are still registered.
            if (!isRegisteredLaserPenCmd)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(
                   this.triggerLaserPenCommand,
                   buttonTriggerHand);

                VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(
                    this.handTrackingTriggerLaserPenCommand,
                    buttonTriggerHand);

                isRegisteredLaserPenCmd = true;
            }
            else
            {
                Debug.LogError("[LaserPenDevice][DelayRegisterTriggerLaserPenCommand] The triggerLaserPenCommand is registered but tried to register again");
            }
        }

        private void UnregisterLaserPenCommand()
        {
            // The hand is recomputed from isOnLeftHand. It matches the one used at registration
            // only if isOnLeftHand has not changed since RegisterLaserPenCommand.
            VRMeeting.Commands.Command.TriggerHand buttonTriggerHand = Commands.Command.TriggerHand.NONE;
            if (isOnLeftHand)
            {
                buttonTriggerHand = Commands.Command.TriggerHand.LEFT;
            }
            else
            {
                buttonTriggerHand = Commands.Command.TriggerHand.RIGHT;
            }

            // Before the first DelayRegisterTriggerLaserPenCommand has run, there is nothing to
            // unregister, so this only logs.
            if (this.triggerLaserPenCommand != null)
            {
                if (isRegisteredLaserPenCmd)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(
                        this.triggerLaserPenCommand,
                        buttonTriggerHand);

                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(
                        this.handTrackingTriggerLaserPenCommand,
                        buttonTriggerHand);

                    isRegisteredLaserPenCmd = false;
                }
                else
                {
                    Debug.LogError("[LaserPenDevice][DestroySelfLaserPen] The triggerLaserPenCommand is not registered yet");
                }
            }
            else
            {
                Debug.Log("[LaserPenDevice][DestroySelfLaserPen] The triggerLaserPenCommand is not created yet");
            }
        }

        /// <summary>
        /// Ignored until the commands exist and the local pen is active. A TouchStart pauses and
        /// unregisters both commands; any other touch state re-registers and resumes them. Pausing
        /// happens before unregistering, and registering before resuming.
        /// </summary>
        private void OnHandshakeSyncEvent(HandshakeSyncEvent inEvent)
        {
            if (triggerLaserPenCommand == null || !isSelfLaserPenCreated)
            {
                return;
            }

            isPauseState = inEvent.touchState == AvatarCollider.TouchState.TouchStart;
            if (isPauseState)
            {
                triggerLaserPenCommand.Pause();
                handTrackingTriggerLaserPenCommand.Pause();
                UnregisterLaserPenCommand();
            }
            else
            {
                RegisterLaserPenCommand();
                triggerLaserPenCommand.Resume();
                handTrackingTriggerLaserPenCommand.Resume();
            }
        }
    }
}
