/*
 * Keeps one interactive VR object consistent between players in a multiplayer room. The local
 * player who drags or moves the object becomes its master: it announces this, sends start and stop
 * syncing messages when its motion starts or settles, and hands packed pose and velocity data to
 * MultiplayerObjectDataSyncManager on that manager's schedule. Other clients feed the received
 * data into predictors and, while flagged as syncing, copy the predicted pose and velocity onto
 * their own object every frame. Ownership, master changes, final snapshots and interaction
 * commands travel as separate event-bus messages matched by objectId. Everything is registered in
 * Start and unregistered in OnDestroy, and only when vrInteractionObject is assigned.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.Multiplayer;
using CommonComponent.Events.Multiplayer;
using VRMeeting.Events.Multiplayer;
using VRMeeting.ObjectInteraction;

namespace VRMeeting.Multiplayer
{
    public class MultiplayerInteraction : MonoBehaviour
    {
        /// <summary>
        /// Numeric ids sent as the interactionId of object interaction messages. The receiver casts
        /// the id back to this enum, so each value must stay the same on every client.
        /// </summary>
        protected enum MultiplayerInteractionEvent
        {
            StartSyncingTransform           = 1001,
            StopSyncingTransform            = 1002,
            InteractionCommand              = 1003,
            UpdateLatestTransform           = 1004,
        }
        /// <summary>
        /// Holds the latest pose this client sent or received. Its IsValid result decides whether a
        /// pose is applied locally or offered to a newly joined player.
        /// </summary>
        MultiplayerTransformPredictor predictor = new MultiplayerTransformPredictor();
        VelocityPredictor velocityPredictor = new VelocityPredictor();
        /// <summary>
        /// Reused buffers: objectTransform and the send message are refilled on each outgoing sync,
        /// while the receive field is replaced by whatever message arrives.
        /// </summary>
        TransformData objectTransform = new TransformData();
        MultiplayerSyncObjectTransformAndVelocityMessage snedSyncObjectTransformMessage = new MultiplayerSyncObjectTransformAndVelocityMessage();
        MultiplayerSyncObjectTransformAndVelocityMessage recvSyncObjectTransformMessage = new MultiplayerSyncObjectTransformAndVelocityMessage();
        MessageInfo syncObjectTransformUnreliableMessage = new MessageInfo();
        /// <summary>
        /// While master, the object keeps streaming after a drag or move ends until its speed falls
        /// below this value. For example, 0.05 against the default 0.1 stops syncing, while 0.1
        /// keeps it going.
        /// </summary>
        [SerializeField]
        float velocityThresholdOfSyncing = 0.1f;
        [SerializeField]
        float angularVelocityThresholdOfSyncing = 0.1f;
        /// <summary>
        /// Passed to the sync manager only once, at registration in Start, so later changes in the
        /// inspector do not alter the send rate.
        /// </summary>
        [SerializeField]
        float sendObjectTransformInterval = 0.05f;
        /// <summary>
        /// True on a non-master client while a remote master is streaming. Update applies predicted
        /// data to the object only in that state.
        /// </summary>
        bool beingSyncing = false;
        /// <summary>
        /// Result of the sync-out check in the previous frame, used to detect the frames where
        /// streaming starts or stops.
        /// </summary>
        bool doSyncingOut = false;
        bool isMasterObject = false;
        /// <summary>
        /// Player id of the current master of this object. Empty means no master is known, which
        /// affects who answers a newly joined player.
        /// </summary>
        string masterObjectPlayerId;
        /// <summary>
        /// Last owner id sent or received, used to suppress duplicate owner-changed messages.
        /// </summary>
        string currentOwnerPlayerId;

        /// <summary>
        /// Every message is matched against this id, so it must be the same for this object on all
        /// clients.
        /// </summary>
        [SerializeField]
        private string objectId;
        [SerializeField]
        private VRInteractionBase vrInteractionObject;

        #region Unity Event Functions

        /// <summary>
        /// Sets the predictor lerp speed and fills objectId when it is empty. The fallback combines
        /// the object name with the hash of its start position, so it only matches across clients
        /// when both the name and the starting position are the same.
        /// </summary>
        void Awake()
        {
            predictor.SetLerpSpeed(0.5f);
            if (string.IsNullOrEmpty(objectId))
                objectId = gameObject.name + transform.position.GetHashCode().ToString();
        }

        void Start()
        {
            if (vrInteractionObject != null)
            {
                // register multi-room events
                RegisterMultiplayerRoomEvent();

                // register multi-interaction events
                RegisterMultiplayerInteractionEvent();

                // register interaction object callbacks
                RegisterInteractionObjectCallback();

                // register to object data sync. manager
                RegisterObjectDataSyncManager();
            }
            else
            {
                // Without an interaction object nothing is registered, so the object never sends
                // or receives multiplayer data.
                Debug.LogWarning("[MultiplayerInteraction][Start] vrInteractionObject not found.");
            }
        }

        private void OnDestroy()
        {
            if (vrInteractionObject != null)
            {
                // unregister multi-room events
                UnregisterMultiplayerRoomEvent();

                // unregister multi-interaction events
                UnregisterMultiplayerInteractionEvent();

                // unregister interaction object callbacks
                UnregisterInteractionObjectCallback();

                //unregister to object data sync. manager
                UnregisterObjectDataSyncManager();
            }
        }

        /// <summary>
        /// Runs each frame: first edge detection for outgoing streaming, then application of remote
        /// data. The second step only acts on a non-master client.
        /// </summary>
        void Update()
        {
            CheckSyncOutConditionAndSendEvent();
            UpdateTransformDataToLocalObject();
        }
        #endregion

        #region Multiplayer environment settings
        private void RegisterMultiplayerRoomEvent()
        {
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        private void UnregisterMultiplayerRoomEvent()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }
        #endregion

        #region Multiplayer Interaction Functions
        private void RegisterMultiplayerInteractionEvent()
        {
            EventBus.StartListeningEvent<MultiplayerObjectInteractionEvent>(OnReceiveObjectInteractionMessage);
            EventBus.StartListeningEvent<MultiplayerObjectOwnerChangedEvent>(OnOtherPlayerChangeOwner);
            EventBus.StartListeningEvent<MultiplayerMasterObjectChangedEvent>(OnOtherPlayerChangedMasterObject);
            EventBus.StartListeningEvent<MultiplayerObjectLatestTransformEvent>(OnReceiveObjectLatestTransform);
        }

        private void UnregisterMultiplayerInteractionEvent()
        {
            EventBus.StopListeningEvent<MultiplayerObjectInteractionEvent>(OnReceiveObjectInteractionMessage);
            EventBus.StopListeningEvent<MultiplayerObjectOwnerChangedEvent>(OnOtherPlayerChangeOwner);
            EventBus.StopListeningEvent<MultiplayerMasterObjectChangedEvent>(OnOtherPlayerChangedMasterObject);
            EventBus.StopListeningEvent<MultiplayerObjectLatestTransformEvent>(OnReceiveObjectLatestTransform);
        }

        void RegisterInteractionObjectCallback()
        {
            if (vrInteractionObject != null)
            {
                // Every local interaction command is forwarded to other players through
                // SyncInteractionCommand.
                vrInteractionObject.InteractEventCallback += SyncInteractionCommand;

                // The casts rely on InteractionType matching the concrete class. Other interaction
                // types get command syncing but no drag, impact or movement hooks.
                switch (vrInteractionObject.InteractionType)
                {
                    case InteractionType.Draggable:
                        DraggableObject draggableObject = (DraggableObject)vrInteractionObject;
                        draggableObject.StartDraggingCallback += OnLocalStartDragging;
                        draggableObject.StopDraggingCallback += OnLocalStopDragging;
                        draggableObject.OnImpactCallback += OnLocalImpact;
                        break;
                    case InteractionType.PetAI:
                        PetAIObject petAIObject = (PetAIObject)vrInteractionObject;
                        petAIObject.StartMovingCallback += OnStartMoving;
                        petAIObject.StopMovingCallback += OnStopMoving;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors the registration, so the same delegates are removed and the interaction object
        /// no longer calls into a destroyed component.
        /// </summary>
        void UnregisterInteractionObjectCallback()
        {
            if (vrInteractionObject != null)
            {
                vrInteractionObject.InteractEventCallback -= SyncInteractionCommand;

                switch (vrInteractionObject.InteractionType)
                {
                    case InteractionType.Draggable:
                        DraggableObject draggableObject = (DraggableObject)vrInteractionObject;                        
                        draggableObject.StartDraggingCallback -= OnLocalStartDragging;
                        draggableObject.StopDraggingCallback -= OnLocalStopDragging;
                        draggableObject.OnImpactCallback -= OnLocalImpact;
                        break;
                    case InteractionType.PetAI:
                        PetAIObject petAIObject = (PetAIObject)vrInteractionObject;
                        petAIObject.StartMovingCallback -= OnStartMoving;
                        petAIObject.StopMovingCallback -= OnStopMoving;
                        break;
                }
            }
        }

        void RegisterObjectDataSyncManager()
        {
            // When the sync manager is missing, no periodic transform data is sent or received for
            // this object.
            if (MultiplayerObjectDataSyncManager.instance)
                MultiplayerObjectDataSyncManager.instance.RegisterObject(objectId, PrepareMessageData, ReceiveMessageData, "", sendObjectTransformInterval);
        }

        void UnregisterObjectDataSyncManager()
        {
            if (MultiplayerObjectDataSyncManager.instance)
                MultiplayerObjectDataSyncManager.instance.UnregisterObject(objectId);
        }

        /// <summary>
        /// Announces mastership only on the change from non-master to master, so repeated calls
        /// send nothing. Velocity measurement on a Draggable is switched on only while this client
        /// is master.
        /// </summary>
        void SetMasterObject(bool isMaster)
        {
            // send master object changed event if turn into master object
            if (isMaster && isMasterObject != isMaster)
                SendMasterObjectChangedMessage();

            // set interaction object to do measuring velocity when setting to master object
            if (vrInteractionObject.InteractionType == InteractionType.Draggable)
                ((DraggableObject)vrInteractionObject).DoMeasureVelocity = isMaster;
            
            isMasterObject = isMaster;
        }

        /// <summary>
        /// Sends messages only when the condition changes. If it is false in one frame and true in
        /// the next, a start message goes out. On a later change from true to false, a stop message
        /// goes out, followed by the final transform so receivers settle on the exact resting pose.
        /// </summary>
        void CheckSyncOutConditionAndSendEvent()
        {
            bool prevDoSyncingOut = doSyncingOut;
            doSyncingOut = CheckSyncOutCondition();
            if (doSyncingOut != prevDoSyncingOut)
            {
                if(doSyncingOut)
                    SendStartSyncingTransformMessage();
                else
                {
                    SendStopSyncingTransformMessage();
                    SendObjectLatestTransform();
                }
            }
        }

        /// <summary>
        /// True only on the master. For a draggable the object must be dragging or above either
        /// threshold; for a pet it must be moving or above the linear threshold. Every other case
        /// returns false.
        /// </summary>
        bool CheckSyncOutCondition()
        {
            if (isMasterObject && vrInteractionObject != null)
            {
                switch (vrInteractionObject.InteractionType)
                {
                    case InteractionType.Draggable:
                        if (((DraggableObject)vrInteractionObject).IsDragging)
                            return true;
                        if (((DraggableObject)vrInteractionObject).Velocity.magnitude >= velocityThresholdOfSyncing)
                            return true;
                        if (((DraggableObject)vrInteractionObject).AngularVelocity.magnitude >= angularVelocityThresholdOfSyncing)
                            return true;
                        return false;
                    case InteractionType.PetAI:
                        if (((PetAIObject)vrInteractionObject).IsMoving)
                            return true;
                        if (((PetAIObject)vrInteractionObject).Velocity.magnitude >= velocityThresholdOfSyncing)
                            return true;
                        return false;
                }
            }

            return false;
        }

        #region Handle local interaction event

        /// <summary>
        /// Grabbing the object makes this client master and clears beingSyncing, so its own Update
        /// no longer overwrites the pose with remote data. The owner change is then broadcast.
        /// </summary>
        void OnLocalStartDragging()
        {
            masterObjectPlayerId = vrInteractionObject.Owner;
            SetMasterObject(true);
            beingSyncing = false;
            SendOwnerChangedMessage(vrInteractionObject.Owner);
        }

        /// <summary>
        /// Only the owner is re-announced. Mastership stays with this client, and streaming
        /// continues until CheckSyncOutCondition turns false as the object slows.
        /// </summary>
        void OnLocalStopDragging()
        {
            SendOwnerChangedMessage(vrInteractionObject.Owner);
        }

        /// <summary>
        /// When this non-master, non-syncing object is hit by an object mastered by this client, it
        /// takes that master's player id and becomes master too. The motion caused by the collision
        /// is then streamed from here.
        /// </summary>
        void OnLocalImpact(Collision collision)
        {
            // ask current master if being an outside collide force to this object
            if (!isMasterObject && !beingSyncing)
            {
                MultiplayerInteraction masterMultiInteractionObj = collision.gameObject.GetComponent<MultiplayerInteraction>();
                if (masterMultiInteractionObj != null && masterMultiInteractionObj.isMasterObject)
                {
                    masterObjectPlayerId = masterMultiInteractionObj.masterObjectPlayerId;
                    SetMasterObject(true);
                    beingSyncing = false;
                }
            }

            // also send transform if being in collision
            if (isMasterObject && !beingSyncing)
            {
                MultiplayerObjectDataSyncManager.instance.ForceSendObjectTransformData(objectId);
            }
        }

        /// <summary>
        /// Same takeover sequence as starting a drag, triggered by the pet starting to move.
        /// </summary>
        void OnStartMoving()
        {
            masterObjectPlayerId = vrInteractionObject.Owner;
            SetMasterObject(true);
            beingSyncing = false;
            SendOwnerChangedMessage(vrInteractionObject.Owner);
        }

        /// <summary>
        /// Gives up mastership when the pet stops. The next frame's sync-out check then returns
        /// false and sends the stop message and final transform.
        /// </summary>
        void OnStopMoving()
        {
            SetMasterObject(false);
        }
        #endregion

        #region Send sync owner message
        /// <summary>
        /// Compares with the last known owner so that repeated calls with the same id send nothing.
        /// </summary>
        void SendOwnerChangedMessage(string ownerUserId)
        {
            if (ownerUserId != currentOwnerPlayerId)
            {
                Debug.Log($"[MultiplayerInteraction][SendOwnerChangedMessage] Object: {objectId}, Owner: {ownerUserId}");
                currentOwnerPlayerId = ownerUserId;
                VRMeetingMultiplayerManager.instance.SendObjectOwnerChangedMessage(objectId, ownerUserId);
            }
        }
        #endregion

        /// <summary>
        /// Stores the remote owner in currentOwnerPlayerId as well, so a later local call with the
        /// same id does not echo it back.
        /// </summary>
        void OnOtherPlayerChangeOwner(MultiplayerObjectOwnerChangedEvent theEvent)
        {
            if (theEvent.objectId == objectId)
            {
                Debug.Log($"[MultiplayerInteraction][OnOtherPlayerChangeOwner] Owner of object {objectId} is changed to {theEvent.ownerId}");
                currentOwnerPlayerId = theEvent.ownerId;
                vrInteractionObject.Owner = theEvent.ownerId;
            }
        }

        #region Send master object change message
        /// <summary>
        /// An empty targetUserId is passed to the manager unchanged, while OnOtherPlayerJoinedRoom
        /// passes the new player's id.
        /// </summary>
        void SendMasterObjectChangedMessage(string targetUserId = "")
        {
            Debug.Log($"[MultiplayerInteraction][SendMasterObjectChangedMessage] ObjectId: {objectId}");
            VRMeetingMultiplayerManager.instance.SendMasterObjectChangedMessage(objectId, targetUserId);
        }
        #endregion

        #region Handle received master object change message
        /// <summary>
        /// Any other player's master claim for this object demotes the local copy and records who
        /// the master is now.
        /// </summary>
        void OnOtherPlayerChangedMasterObject(MultiplayerMasterObjectChangedEvent theEvent)
        {
            if (theEvent.objectId == objectId)
            {
                Debug.Log($"[MultiplayerInteraction][OnOtherPlayerChangedMasterObject] ObjectId: {theEvent.objectId}, sender Id: {theEvent.senderPlayerId}");
                masterObjectPlayerId = theEvent.senderPlayerId;
                SetMasterObject(false);
            }
        }
        #endregion

        #region Handle start syncing transform message
        /// <summary>
        /// An empty target sends a broadcast; a given user id sends only to that player, as when a
        /// new player joins mid-motion.
        /// </summary>
        void SendStartSyncingTransformMessage(string targetUserId = "")
        {
            if (string.IsNullOrEmpty(targetUserId))
            {
                SendObjectInteractionMessage((int)MultiplayerInteractionEvent.StartSyncingTransform);
            }
            else
            {
                SendObjectInteractionMessageToSpecificPlayer((int)MultiplayerInteractionEvent.StartSyncingTransform, targetUserId);
            }
        }

        /// <summary>
        /// A master ignores this so it never gives up its own motion. A non-master draggable turns
        /// kinematic, so its physics does not fight the streamed pose.
        /// </summary>
        void OnOtherPlayerStartSyncingTransform()
        {
            if (isMasterObject)
            {
                Debug.LogWarning("[MultiplayerInteraction][OnOtherPlayerStartSyncingTransform] Ignore StartSyncingTransform message because I am master object.");
                return;
            }

            if (vrInteractionObject != null && vrInteractionObject.InteractionType == InteractionType.Draggable)
                ((DraggableObject)vrInteractionObject).SetKinematic(true);

            beingSyncing = true;
        }
        #endregion

        #region Handle stop syncing transform message
        void SendStopSyncingTransformMessage()
        {
            SendObjectInteractionMessage((int)MultiplayerInteractionEvent.StopSyncingTransform);
        }

        /// <summary>
        /// Restores physics on a non-master draggable and ends syncing, so Update stops applying
        /// remote data.
        /// </summary>
        void OnOtherPlayerStopSyncingTransform()
        {
            if (isMasterObject)
            {
                Debug.LogWarning("[MultiplayerInteraction][OnOtherPlayerStopSyncingTransform] Ignore StopSyncingTransform message because I am master object.");
                return;
            }

            if (vrInteractionObject != null)
            {
                if (vrInteractionObject.InteractionType == InteractionType.Draggable && !isMasterObject)
                    ((DraggableObject)vrInteractionObject).SetKinematic(false);

                beingSyncing = false;
            }
        }
        #endregion

        #region Send and receive latest transform message
        /// <summary>
        /// Scale is sent as well, but the receiver applies only position and rotation.
        /// </summary>
        void SendObjectLatestTransform(string targetUserId = "")
        {
            if (vrInteractionObject != null)
            {
                VRMeetingMultiplayerManager.instance.SendObjectLatestTransform(objectId, vrInteractionObject.gameObject.transform.position, vrInteractionObject.gameObject.transform.rotation, vrInteractionObject.gameObject.transform.localScale, targetUserId);
            }
        }

        /// <summary>
        /// Seeds the predictor with the received pose and the object's current local velocity, then
        /// snaps the transform directly. That way the object is placed correctly even when no
        /// syncing is active.
        /// </summary>
        void OnReceiveObjectLatestTransform(MultiplayerObjectLatestTransformEvent theEvent)
        {
            if (theEvent.objectId == objectId)
            {
                Vector3 velocity = Vector3.zero;
                switch (vrInteractionObject.InteractionType)
                {
                    case InteractionType.Draggable:
                        velocity = ((DraggableObject)vrInteractionObject).Velocity;
                        break;
                    case InteractionType.PetAI:
                        velocity = ((PetAIObject)vrInteractionObject).Velocity;
                        break;
                }
                UpdateObjectTransformPredictor(objectId, new TransformData(theEvent.transformData.position, theEvent.transformData.rotation, Vector3.one), velocity);
                vrInteractionObject.gameObject.transform.position = theEvent.transformData.position;
                vrInteractionObject.gameObject.transform.rotation = theEvent.transformData.rotation;
            }
        }
        #endregion

        #region Sync Interaction Command
        /// <summary>
        /// Parameter order here, the command string followed by the value, is what the receiving
        /// switch expects at parameters[0] and parameters[1].
        /// </summary>
        void SyncInteractionCommand(string commandString, object value)
        {
            VRMeetingMultiplayerManager.instance.SendObjectInteractionMessage(objectId, (int)MultiplayerInteractionEvent.InteractionCommand, commandString, value);
        }

        void OnSyncInteractionCommand(string commandOwner, string commandString, object value)
        {
            if (vrInteractionObject != null)
                vrInteractionObject.OnReceiveCommand(commandOwner, commandString, value);
        }
        #endregion

        #region Object interaction message
        void SendObjectInteractionMessage(int interactionId, params object[] parameters)
        {
            VRMeetingMultiplayerManager.instance.SendObjectInteractionMessage(objectId, interactionId, parameters);
        }

        void SendObjectInteractionMessageToSpecificPlayer(int interactionId, string targetUserId, params object[] parameters)
        {
            VRMeetingMultiplayerManager.instance.SendObjectInteractionMessageToSpecificPlayer(objectId, interactionId, targetUserId, parameters);
        }

        /// <summary>
        /// Ignores messages for other objects and ids not listed in the switch. A start message
        /// records its sender as master before the handler runs.
        /// </summary>
        void OnReceiveObjectInteractionMessage(MultiplayerObjectInteractionEvent theEvent)
        {
            if (theEvent.objectId == objectId)
            {
                switch ((MultiplayerInteractionEvent)theEvent.interactionId)
                {
                    case MultiplayerInteractionEvent.StartSyncingTransform:
                        masterObjectPlayerId = theEvent.senderPlayerId;
                        OnOtherPlayerStartSyncingTransform();
                        break;
                    case MultiplayerInteractionEvent.StopSyncingTransform:
                        OnOtherPlayerStopSyncingTransform();
                        break;
                    case MultiplayerInteractionEvent.InteractionCommand:
                        {
                            // The command string must be at index 0 and the value at index 1,
                            // matching SyncInteractionCommand and the join-time command.
                            OnSyncInteractionCommand(theEvent.senderPlayerId, (string)theEvent.parameters[0], theEvent.parameters[1]);
                        }
                        break;
                }
            }
        }
        #endregion
        #endregion

        #region Handle multi-room event functions
        /// <summary>
        /// A master tells the newcomer it is master, then either starts streaming to them or sends
        /// one snapshot when the object is at rest. When no master is known, only the room's master
        /// client sends the snapshot, so only one client answers.
        /// </summary>
        void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
        {
            if (vrInteractionObject != null)
            {
                if (isMasterObject)
                {
                    SendMasterObjectChangedMessage(eventArg.userId);
                    if (doSyncingOut)
                        SendStartSyncingTransformMessage(eventArg.userId);
                    else 
                    {
                        if (predictor.IsValid())
                            SendObjectLatestTransform(eventArg.userId);
                    }
                }
                //  in case there is no master object, the master client will ask this object to send latest 
                else if (string.IsNullOrEmpty(masterObjectPlayerId) && VRMeetingMultiplayerManager.instance.IsMasterClient())
                {
                    if (predictor.IsValid())
                        SendObjectLatestTransform(eventArg.userId);
                }

                // send current event status command to new join user
                if (VRMeetingMultiplayerManager.instance.IsMasterClient() && !string.IsNullOrEmpty(vrInteractionObject.CurrentEventStatusCommand))
                {
                    SendObjectInteractionMessageToSpecificPlayer((int)MultiplayerInteractionEvent.InteractionCommand, eventArg.userId, vrInteractionObject.CurrentEventStatusCommand, Hand.RIGHT);
                }
            }           
        }

        /// <summary>
        /// Fires only when the departing player was this object's master. Clearing the master id
        /// lets the master client answer later joiners, stopping syncing restores local physics,
        /// and the owner is cleared.
        /// </summary>
        void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
        {
            if (masterObjectPlayerId == eventArg.user.Profile.Id)
            {
                Debug.Log("[MultiplayerInteraction][OnOtherPlayerLeftRoom] Player of master object left the room, stop syncing transform.");
                masterObjectPlayerId = string.Empty;
                OnOtherPlayerStopSyncingTransform();
                vrInteractionObject.Owner = string.Empty;
            }
        }
        #endregion

        #region Sync transform between all player functions
        /// <summary>
        /// Called by the sync manager to get an outgoing payload. It returns null unless this
        /// client is streaming. It also feeds its own predictor, so IsValid reflects the last sent
        /// pose when answering a new player.
        /// </summary>
        byte[] PrepareMessageData()
        {
            if (doSyncingOut)
            {
                objectTransform.position = vrInteractionObject.gameObject.transform.position;
                objectTransform.rotation = vrInteractionObject.gameObject.transform.rotation;
                Vector3 velocity = Vector3.zero;
                switch (vrInteractionObject.InteractionType)
                {
                    case InteractionType.Draggable:
                        velocity = ((DraggableObject)vrInteractionObject).Velocity;
                        break;
                    case InteractionType.PetAI:
                        velocity = ((PetAIObject)vrInteractionObject).Velocity;
                        break;
                }
                snedSyncObjectTransformMessage.objectId = objectId;
                snedSyncObjectTransformMessage.objectTransformData = objectTransform;
                snedSyncObjectTransformMessage.objectVelocity = velocity;
                UpdateObjectTransformPredictor(objectId, objectTransform, velocity);
                return snedSyncObjectTransformMessage.PackDataToBytes(null);
            }
            else
                return null;
        }

        /// <summary>
        /// Receives sync messages. Filtering by objectId happens in UpdateObjectTransformPredictor,
        /// not here.
        /// </summary>
        void ReceiveMessageData(MultiplayerSyncObjectTransformAndVelocityMessage message)
        {
            recvSyncObjectTransformMessage = message;
            UpdateObjectTransformPredictor(recvSyncObjectTransformMessage.objectId, recvSyncObjectTransformMessage.objectTransformData, recvSyncObjectTransformMessage.objectVelocity);
        }

        /// <summary>
        /// The objectId parameter shadows the field, so the check uses this.objectId. Messages with
        /// a null transform or for other objects are dropped, and scale is always fixed at one.
        /// </summary>
        void UpdateObjectTransformPredictor(string objectId, TransformData transformData, Vector3 velocity)
        {
            if (objectId == this.objectId && vrInteractionObject != null && transformData != null)
            {
                predictor.SetCurrentPosition(transformData.position);
                predictor.SetCurrentRotation(transformData.rotation);
                predictor.SetCurrentScale(Vector3.one);
                velocityPredictor.SetCurrentVelocity(velocity);
            }
        }

        /// <summary>
        /// Applies remote state only on a syncing non-master. Pose and velocity are each applied
        /// only once their predictor holds valid data.
        /// </summary>
        void UpdateTransformDataToLocalObject()
        {
            if ((!isMasterObject) && beingSyncing)
            {
                if (predictor.IsValid())
                {
                    vrInteractionObject.gameObject.transform.position = predictor.GetCurrentPosition();
                    vrInteractionObject.gameObject.transform.rotation = predictor.GetCurrentRotation();
                }
                if (velocityPredictor.IsValid())
                {
                    switch (vrInteractionObject.InteractionType)
                    {
                        case InteractionType.Draggable:
                            ((DraggableObject)vrInteractionObject).Velocity = velocityPredictor.GetCurrentVelocity();
                            break;
                        case InteractionType.PetAI:
                            ((PetAIObject)vrInteractionObject).Velocity = velocityPredictor.GetCurrentVelocity();
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
