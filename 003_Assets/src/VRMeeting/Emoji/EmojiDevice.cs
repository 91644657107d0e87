/*
 * Runs the emoji feature of a multi-user VR meeting for the local user and for each remote user.
 * Local input comes in through bus events and through trigger, pinch and grip commands registered
 * with the hotkey manager. Each local change is sent to the room as a status message that carries,
 * per hand, a spawning flag and an emoji type, where EmojiType.None means the hand is off.
 * Incoming messages update per-user EmojiStatus records, which own remote spawners that are
 * created lazily and destroyed when the user leaves. Each frame, Update checks menu pointing
 * first, then moves local and remote spawners to their tracked poses.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting.AvatarCollider;
using VRMeeting.Commands;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.Handshake;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;
using VRMeeting.HandTracking;
using VRMeeting.Menu;
using VRMeeting.Menu.Emoji;
using VRMeeting.Multiplayer;

namespace VRMeeting.Emoji
{
    /// <summary>
    /// The per-hand dictionaries that are initialized with both Hand.RIGHT and Hand.LEFT keep both
    /// keys for their whole life, because no code here removes those keys, so indexing them with
    /// either hand cannot throw. The per-user, per-location and option-menu maps start empty and
    /// are probed with ContainsKey or TryGetValue before use.
    /// </summary>
    public class EmojiDevice : MonoBehaviour
    {
        /// <summary>
        /// Holds the local user's hand spawners. A slot stays null until that hand's emoji
        /// controller is first enabled. Only DestroySelfEmojiSpawner sets it back to null, so a
        /// disable followed by an enable reuses the same object.
        /// </summary>
        private Dictionary<Hand, EmojiSpawner> selfHandEmojiSpawner = new Dictionary<Hand, EmojiSpawner>
        {
            { Hand.RIGHT, null },
            { Hand.LEFT, null },
        };
        /// <summary>
        /// Per-hand gate read by OnStartSpawningSelfEmojiCommand. For each started hand,
        /// CheckAllowSpawnEmoji rewrites it every frame: false while the hand points at sync-menu
        /// UI, true otherwise. DisableEmojiController also clears it.
        /// </summary>
        private Dictionary<Hand, bool> selfAllowSpawnEmoji = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// An entry may exist with enable false and a null spawner when the first message handled
        /// for that user already reported the hand as off.
        /// </summary>
        private Dictionary<string, EmojiStatus> otherUserRightHandEmojiStatus = new Dictionary<string, EmojiStatus>();   // userID, Emoji Status
        private Dictionary<string, EmojiStatus> otherUserLeftHandEmojiStatus = new Dictionary<string, EmojiStatus>();   // userID, Emoji Status

        /// <summary>
        /// Holds remote head-location spawners per user, keyed by the spawn location index from the
        /// network message. UpdateOtherEmojiSpawnerAtLocation repositions only index 0 each frame.
        /// </summary>
        private Dictionary<string, Dictionary<int, EmojiStatus>> otherUserEmojiStatus = new Dictionary<string, Dictionary<int, EmojiStatus>>();    // userID, <spawnLocationIndex, EmojiStatus>
        /// <summary>
        /// Only OnSpawnSelfEmojiAtLocationEvent writes this map, and ResetEmoji clears it. One-shot
        /// spawns leave it untouched.
        /// </summary>
        private Dictionary<int, bool> isSelfSpawningEmojiAtLocation = new Dictionary<int, bool>();  // spawnLocationIndex, bool (ex. 1) Startspawning emoji-> set to true. 2) Stopspawning emoji -> set to false)
        /// <summary>
        /// Holds local spawners per location index. Each index gets its spawner once, and no code
        /// here removes them. Index 0 follows the headset in UpdateSelfEmojiSpawner.
        /// </summary>
        private Dictionary<int, EmojiSpawner> selfEmojiSpawnerAtLocation = new Dictionary<int, EmojiSpawner>(); // spawnLocationIndex, EmojiSpawner

        /// <summary>
        /// Outer on/off switch per hand, set by EnableSelfEmojiEvent. While it is true,
        /// CheckAllowSpawnEmoji toggles the hand's controller every frame, so
        /// emojiControllerEnabled acts as the inner, per-frame state under this switch.
        /// </summary>
        private Dictionary<Hand, bool> emojiFunctionStart = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// Selected emoji per hand. It defaults to Happy, and ResetEmoji restores Happy. Its enum
        /// value also serves as the index into emojiSprites.
        /// </summary>
        private Dictionary<Hand, EmojiType> currentEmoji = new Dictionary<Hand, EmojiType>
        {
            { Hand.RIGHT, EmojiType.Happy },
            { Hand.LEFT, EmojiType.Happy },
        };

        /// <summary>
        /// True while the hand's spawner exists and its trigger and pinch commands are registered.
        /// Every outgoing status message sends EmojiType.None for a hand whose flag is false.
        /// </summary>
        private Dictionary<Hand, bool> emojiControllerEnabled = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// True between a start and a stop spawn command for the hand. Every status message sends
        /// these two values as its spawning flags.
        /// </summary>
        private Dictionary<Hand, bool> isSpawningEmoji = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// Lets the grip command toggle the menu per hand. DestroyEmojiOptionMenu clears it even
        /// when no menu has been created.
        /// </summary>
        private Dictionary<Hand, bool> isOptionsMenuOpened = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// Offset in the follow target's local space, applied with TransformDirection, so it
        /// rotates with the target but ignores scale. With the target yawed 90 degrees about y, it
        /// becomes (0.03, 0, 0) in world space.
        /// </summary>
        private Vector3 emojiSpawnerLocalPosition = new Vector3(0f, 0f, 0.03f);
        /// <summary>
        /// Offset used for location index 0: half a unit along the head's local up. A head at (0,
        /// 1.6, 0) with no rotation puts the spawner at (0, 2.1, 0).
        /// </summary>
        private Vector3 emojiSpawnerLocalPositionHead = new Vector3(0f, 0.5f, 0f);

        /// <summary>
        /// Trigger-button spawn commands, one per hand. InitCommands creates them, and they stay
        /// registered only while the hand's controller is enabled.
        /// </summary>
        private Dictionary<Hand, SpawnEmojiCommand> spawnEmojiCommands = new Dictionary<Hand, SpawnEmojiCommand>
        {
            { Hand.RIGHT, null },
            { Hand.LEFT, null }
        };

        /// <summary>
        /// Separate command instances for the hand-pinch gesture. They route to the same start and
        /// stop handlers as the trigger commands, so either input drives the same per-hand state.
        /// </summary>
        private Dictionary<Hand, SpawnEmojiCommand> handTrackingSpawnEmojiCommands = new Dictionary<Hand, SpawnEmojiCommand>
        {
            { Hand.RIGHT, null },
            { Hand.LEFT, null }
        };
        /// <summary>
        /// A single grip command shared by both hands. RegisterGripCommand overwrites its
        /// CurrentTriggerHand with whichever hand registered last.
        /// </summary>
        private OpenEmojiOptioMenuCommand openEmojiOptioMenuCommand;

        /// <summary>
        /// A controller is created on the first open for each hand and kept afterwards. Closing a
        /// menu leaves its entry in place.
        /// </summary>
        private Dictionary<Hand, EmojiOptionMenuController> emojiOptionMenuControllers = new Dictionary<Hand, EmojiOptionMenuController>();

        /// <summary>
        /// Scratch outputs for GetOtherPlayerPose. Each remote user in each update loop overwrites
        /// them, so they only hold the pose of the last user queried and carry no meaning between
        /// calls.
        /// </summary>
        private TransformData rigData;
        private TransformData hmdData;
        private TransformData leftControllerData;
        private TransformData rightControllerData;
        private Vector3? leftElbowPosition;
        private Vector3? rightElbowPosition;
        private AvatarFacialData facialData;
        private AvatarHandPoseData leftHandPoseData;
        private AvatarHandPoseData rightHandPoseData;

        /// <summary>
        /// Factory that builds the visible EmojiTool for local and remote hands.
        /// </summary>
        [SerializeField] private EmojiDeviceHelper deviceHelper;
        /// <summary>
        /// Indexed by the EmojiType enum value, so the array must be long enough for every type
        /// that can be selected. A null slot means no pinch-indicator icon is set for that emoji.
        /// </summary>
        [SerializeField] private Sprite[] emojiSprites;

        /// <summary>
        /// Records which hand was switched off when a handshake began, so OnHandshakeSyncEvent can
        /// switch it back on when the touch ends.
        /// </summary>
        private Dictionary<Hand, bool> isEmojiEnabledBeforePause = new Dictionary<Hand, bool>
        {
            { Hand.RIGHT, false },
            { Hand.LEFT, false },
        };

        /// <summary>
        /// Scratch result that each call to IsUsingHandTracking overwrites. Read it only through
        /// that method.
        /// </summary>
        private bool isUsingHandTracking = false;
        /// <summary>
        /// Shared scratch target for UpdateSelfEmojiSpawner. It is reassigned before each use for
        /// the right hand, the left hand and the head.
        /// </summary>
        private Transform selfEmojiSpawnerFollowTargetTransform;

        /// <summary>
        /// Commands are built once per component lifetime, before the first OnEnable, so the
        /// callbacks are attached before any registration can happen.
        /// </summary>
        private void Awake()
        {
            InitCommands();
        }

        private void OnEnable()
        {
            // Resets the selection and spawning flags on every enable. It leaves
            // emojiFunctionStart, selfAllowSpawnEmoji and existing spawner objects as they were.
            ResetEmoji();
            // Each subscription in this list has a matching unsubscription in OnDisable. A new
            // handler has to be added to both lists.
            EventBus.StartListeningEvent<EnableSelfEmojiEvent>(OnReceiveEnableSelfEmojiEvent);
            EventBus.StartListeningEvent<ChangeSelfEmojiEvent>(OnReceiveChangeSelfEmojiEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateEmojiStatusEvent>(OnReceiveOtherUserUpdateEmojiStatusEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerSpawnEmojiEvent>(OnReceiveOtherUserSpawnEmojiEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<CreateEmojiOptionMenuEvent>(OnReceiveCreateEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyEmojiOptionMenuEvent>(OnReceiveDestroyEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<MenuOpenEvent>(OnGenieOpen);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerSpawnEmojiOneShotEvent>(OnReceiveOtherUserSpawnEmojiOneShotEvent);
            EventBus.StartListeningEvent<SpawnSelfEmojiAtLocationEvent>(OnSpawnSelfEmojiAtLocationEvent);
            EventBus.StartListeningEvent<SpawnSelfEmojiAtLocationOneShotEvent>(OnSpawnSelfEmojiAtLocationOneShotEvent);
        }

        private void OnDisable()
        {
            // Stopping coroutines drops any pending delayed status message to a newly joined user
            // and any deferred one-shot spawn.
            StopAllCoroutines();
            EventBus.StopListeningEvent<EnableSelfEmojiEvent>(OnReceiveEnableSelfEmojiEvent);
            EventBus.StopListeningEvent<ChangeSelfEmojiEvent>(OnReceiveChangeSelfEmojiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateEmojiStatusEvent>(OnReceiveOtherUserUpdateEmojiStatusEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSpawnEmojiEvent>(OnReceiveOtherUserSpawnEmojiEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<CreateEmojiOptionMenuEvent>(OnReceiveCreateEmojiOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyEmojiOptionMenuEvent>(OnReceiveDestroyEmojiOptionMenuEvent);
            EventBus.StopListeningEvent<MenuOpenEvent>(OnGenieOpen);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSpawnEmojiOneShotEvent>(OnReceiveOtherUserSpawnEmojiOneShotEvent);
            EventBus.StopListeningEvent<SpawnSelfEmojiAtLocationEvent>(OnSpawnSelfEmojiAtLocationEvent);
            EventBus.StopListeningEvent<SpawnSelfEmojiAtLocationOneShotEvent>(OnSpawnSelfEmojiAtLocationOneShotEvent);
        }

        /// <summary>
        /// Order matters: CheckAllowSpawnEmoji may enable a hand's controller (creating its
        /// spawner) or disable it (stopping its spawner) before the positioning passes run in the
        /// same frame.
        /// </summary>
        private void Update()
        {
            CheckAllowSpawnEmoji();
            UpdateSelfEmojiSpawner();
            UpdateOtherEmojiSpawner();
            UpdateOtherEmojiSpawnerAtLocation();
        }

        /// <summary>
        /// Wires both command sets to the same two handlers. The handlers act on the Hand they are
        /// called with, so trigger and pinch input change the same per-hand state.
        /// </summary>
        private void InitCommands()
        {
            Debug.Log($"[EmojiDevice][InitCommands] Init commands for emoji tool.");
            // Register Spawn Emoji commands
            spawnEmojiCommands[Hand.RIGHT] = new SpawnEmojiCommand();
            spawnEmojiCommands[Hand.RIGHT].CurrentTriggerHand = Command.TriggerHand.RightOnly;
            spawnEmojiCommands[Hand.RIGHT].StartSpawningEmojiCallback += OnStartSpawningSelfEmojiCommand;
            spawnEmojiCommands[Hand.RIGHT].StopSpawningEmojiCallback += OnStopSpawningSelfEmojiCommand;

            spawnEmojiCommands[Hand.LEFT] = new SpawnEmojiCommand();
            spawnEmojiCommands[Hand.LEFT].CurrentTriggerHand = Command.TriggerHand.LeftOnly;
            spawnEmojiCommands[Hand.LEFT].StartSpawningEmojiCallback += OnStartSpawningSelfEmojiCommand;
            spawnEmojiCommands[Hand.LEFT].StopSpawningEmojiCallback += OnStopSpawningSelfEmojiCommand;

            // Register Hand Tracking Spawn Emoji commands
            handTrackingSpawnEmojiCommands[Hand.RIGHT] = new SpawnEmojiCommand();
            handTrackingSpawnEmojiCommands[Hand.RIGHT].CurrentTriggerHand = Command.TriggerHand.RightOnly;
            handTrackingSpawnEmojiCommands[Hand.RIGHT].StartSpawningEmojiCallback += OnStartSpawningSelfEmojiCommand;
            handTrackingSpawnEmojiCommands[Hand.RIGHT].StopSpawningEmojiCallback += OnStopSpawningSelfEmojiCommand;

            handTrackingSpawnEmojiCommands[Hand.LEFT] = new SpawnEmojiCommand();
            handTrackingSpawnEmojiCommands[Hand.LEFT].CurrentTriggerHand = Command.TriggerHand.LeftOnly;
            handTrackingSpawnEmojiCommands[Hand.LEFT].StartSpawningEmojiCallback += OnStartSpawningSelfEmojiCommand;
            handTrackingSpawnEmojiCommands[Hand.LEFT].StopSpawningEmojiCallback += OnStopSpawningSelfEmojiCommand;

            // Register Open Emoji Menu command
            openEmojiOptioMenuCommand = new OpenEmojiOptioMenuCommand();
            // The grip command toggles the option menu. Its trigger hand is set later, at
            // registration.
            openEmojiOptioMenuCommand.OpenEmojiOptionMenuCallback += ToggleEmojiOptionMenu;
        }

        /// <summary>
        /// Returns the stored record for a remote user's hand. Returns null when no status message
        /// has been handled for that user, or after the user has left.
        /// </summary>
        public EmojiStatus GetOtherUserEmojiStatus(string userId, Hand hand)
        {
            Dictionary<string, EmojiStatus> temp = (hand == Hand.RIGHT ? otherUserRightHandEmojiStatus : otherUserLeftHandEmojiStatus);
            EmojiStatus retEmojiStatus = null;
            temp.TryGetValue(userId, out retEmojiStatus);
            return retEmojiStatus;
            // If cannot find the emoji status, return null.
        }

        // Handle Self Events

        private void OnReceiveEnableSelfEmojiEvent(EnableSelfEmojiEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][OnReceiveEnableSelfEmojiEvent] Hand: {theEvent.handId}, enable: {theEvent.enable}, emoji: ");
            // Records the outer switch first, because CheckAllowSpawnEmoji reads it from the next
            // frame on and may disable the controller again at once if the hand points at menu UI.
            emojiFunctionStart[theEvent.handId] = theEvent.enable;
            EnableSelfEmoji(theEvent.handId, theEvent.enable);
            // The grip command follows the outer switch, not the per-frame controller state.
            // DisableEmojiController does not unregister it, so the menu stays reachable while the
            // hand points at UI.
            if (emojiFunctionStart[theEvent.handId])
            {
                RegisterGripCommand(theEvent.handId);
            }
            else
            {
                UnregisterGripCommand(theEvent.handId);
            }
        }

        /// <summary>
        /// Both branches act only when emojiControllerEnabled actually changes, which matters
        /// because CheckAllowSpawnEmoji calls this every frame. On a change, it sets up or tears
        /// down input and the pinch indicator, sends the new status to the room, and raises
        /// EnableSelfEmojiControllerEvent locally.
        /// </summary>
        private void EnableSelfEmoji(Hand handId, bool enable)
        {
            Debug.Log($"[EmojiDevice][EnableSelfEmoji] Hand: {handId}, enable: {enable}, emoji: {currentEmoji[handId]}");

            if (enable)
            {
                if (!emojiControllerEnabled[handId])
                {
                    // EnableEmojiController sets emojiControllerEnabled before the status message
                    // below is built, so the message already reports this hand's emoji instead of
                    // None.
                    EnableEmojiController(handId);
                    CreateSelfHandTrackingIcon(handId);

                    // Trigger Message with the Updated Emoji Status (Not Spawning to any point)
                    VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                        emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None, emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None);

                    EventBus.TriggerEvent(new EnableSelfEmojiControllerEvent(handId, enable, currentEmoji[handId]));
                }
            }
            else // disable
            {
                if (emojiControllerEnabled[handId])
                {
                    // DisableEmojiController clears the flag and the spawning state first, so this
                    // hand is sent as None with spawning false.
                    DisableEmojiController(handId);
                    // Turns off the emoji pinch indicator on both hands, not only on handId.
                    DestroySelfHandTrackingIcon();

                    // Trigger Message with the Updated Emoji Status (Not Spawning to any point)
                    VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                        emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None, emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None);

                    EventBus.TriggerEvent(new EnableSelfEmojiControllerEvent(handId, enable, currentEmoji[handId]));
                }
            }
        }

        private void OnReceiveChangeSelfEmojiEvent(ChangeSelfEmojiEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][OnReceiveChangeSelfEmojiEvent] Hand: {theEvent.handId}, change emoji to: {theEvent.emojiType}");

            // Selecting the emoji that is already active does nothing and sends no message.
            if (currentEmoji[theEvent.handId] != theEvent.emojiType)
            {
                currentEmoji[theEvent.handId] = theEvent.emojiType;
                // While spawning, a stop followed by a start switches the running spawner to the
                // new emoji and sends two status messages. If selfAllowSpawnEmoji is false at that
                // moment, the start is refused and the hand is left not spawning.
                if (isSpawningEmoji[theEvent.handId])
                {
                    OnStopSpawningSelfEmojiCommand(theEvent.handId);
                    OnStartSpawningSelfEmojiCommand(theEvent.handId);
                }
                else
                {
                    // Trigger Message with the Updated Emoji Status (Not Spawning to any point)
                    VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                        emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None,
                        emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None);
                }
                // Indexes emojiSprites by the new enum value. The indicator icon changes only when
                // a sprite exists for that type.
                if (emojiSprites[(int)currentEmoji[theEvent.handId]] != null)
                {
                    VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorEmojiIcon(currentEmoji[theEvent.handId], theEvent.handId);
                }
            }
        }

        /// <summary>
        /// Applies a remote user's full two-hand status. Messages from senders not listed as online
        /// are dropped. For each hand, the previous enable state is read before the record is
        /// updated, so enable, disable and change events fire only on transitions. The record is
        /// created or updated before spawning starts, because the start lookup needs the record's
        /// spawner.
        /// </summary>
        private void OnReceiveOtherUserUpdateEmojiStatusEvent(VRMeetingMultiplayerUpdateEmojiStatusEvent theEvent)
        {
            string senderId = theEvent.senderPlayerId;
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(senderId) == null)
            {
                Debug.LogError($"[EmojiDevice::OnReceiveOtherUserUpdateEmojiStatusEvent] The sender with id {senderId} is not registered. Please debug...");
                return;
            }

            Debug.Log($"[EmojiDevice][OnReceiveOtherUserUpdateEmojiStatusEvent] User: {theEvent.senderPlayerId}, right hand spawning: {theEvent.isRightHandSpawning}, " +
                      $"left hand spawning: {theEvent.isLeftHandSpawning}, right hand emoji: {theEvent.rightHandEmojiType}, left hand emoji: {theEvent.leftHandEmojiType}");

            // Start to Update
            if (theEvent.rightHandEmojiType == EmojiType.None)
            {
                // Only a change from enabled to disabled raises the disable event. The spawner is
                // stopped but kept, and the record stays with enable false.
                if (IsOtherUserRightHandEmojiEnabled(senderId))
                {
                    EventBus.TriggerEvent(new EnableOtherUserEmojiControllerEvent(senderId, Hand.RIGHT, false, theEvent.rightHandEmojiType));
                    StopSpawningOtherUserRightHandEmoji(senderId);
                }
                CreateOrUpdateOtherRightHandEmojiStatus(senderId, false, theEvent.rightHandEmojiType, theEvent.isRightHandSpawning);
            }
            else
            {
                if (IsOtherUserRightHandEmojiEnabled(senderId))
                {
                    // Direct indexing works here because IsOtherUserRightHandEmojiEnabled returns
                    // true only when the key exists with a non-null record.
                    if (otherUserRightHandEmojiStatus[senderId].emojiType != theEvent.rightHandEmojiType)
                    {
                        EventBus.TriggerEvent(new ChangeOtherUserEmojiEvent(senderId, theEvent.rightHandEmojiType, Hand.RIGHT));
                    }
                }
                else
                {
                    EventBus.TriggerEvent(new EnableOtherUserEmojiControllerEvent(senderId, Hand.RIGHT, true, theEvent.rightHandEmojiType));
                }
                CreateOrUpdateOtherRightHandEmojiStatus(senderId, true, theEvent.rightHandEmojiType, theEvent.isRightHandSpawning);
                // The spawning flag is applied on every message, so a repeated message with
                // spawning true calls StartSpawningEmoji again on the same spawner.
                if (theEvent.isRightHandSpawning)
                {
                    StartSpawningOtherUserRightHandEmoji(senderId, theEvent.rightHandEmojiType);
                }
                else
                {
                    StopSpawningOtherUserRightHandEmoji(senderId);
                }
            }

            // Mirrors the right-hand branch above, using the left-hand map and left-hand events.
            if (theEvent.leftHandEmojiType == EmojiType.None)
            {
                if (IsOtherUserLeftHandEmojiEnabled(senderId))
                {
                    EventBus.TriggerEvent(new EnableOtherUserEmojiControllerEvent(senderId, Hand.LEFT, false, theEvent.leftHandEmojiType));
                    StopSpawningOtherUserLeftHandEmoji(senderId);
                }
                CreateOrUpdateOtherLeftHandEmojiStatus(senderId, false, theEvent.leftHandEmojiType, theEvent.isLeftHandSpawning);
            }
            else
            {
                if (IsOtherUserLeftHandEmojiEnabled(senderId))
                {
                    if (otherUserLeftHandEmojiStatus[senderId].emojiType != theEvent.leftHandEmojiType)
                    {
                        EventBus.TriggerEvent(new ChangeOtherUserEmojiEvent(senderId, theEvent.leftHandEmojiType, Hand.LEFT));
                    }
                }
                else
                {
                    EventBus.TriggerEvent(new EnableOtherUserEmojiControllerEvent(senderId, Hand.LEFT, true, theEvent.leftHandEmojiType));
                }
                CreateOrUpdateOtherLeftHandEmojiStatus(senderId, true, theEvent.leftHandEmojiType, theEvent.isLeftHandSpawning);
                if (theEvent.isLeftHandSpawning)
                {
                    StartSpawningOtherUserLeftHandEmoji(senderId, theEvent.leftHandEmojiType);
                }
                else
                {
                    StopSpawningOtherUserLeftHandEmoji(senderId);
                }
            }
        }

        /// <summary>
        /// Handles continuous spawning at a numbered location for a remote user. A start ensures
        /// the record and spawner exist, then starts it. A stop never creates anything and does
        /// nothing when the user has no location records.
        /// </summary>
        private void OnReceiveOtherUserSpawnEmojiEvent(VRMeetingMultiplayerSpawnEmojiEvent theEvent)
        {
            string senderId = theEvent.senderPlayerId;
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(senderId) == null)
            {
                Debug.LogError($"[EmojiDevice::OnReceiveOtherUserSpawnEmojiEvent] The sender with id {senderId} is not registered. Please debug...");
                return;
            }

            Debug.Log($"[EmojiDevice][OnReceiveOtherUserSpawnEmojiEvent] User: {theEvent.senderPlayerId}, spawning: {theEvent.isSpawning}, emoji: {theEvent.emojiType}, location index: {theEvent.spawnLocationIndex}");

            if (theEvent.isSpawning)
            {
                // A start with None is rejected before any spawner is created.
                if (theEvent.emojiType == EmojiType.None)
                {
                    Debug.LogError($"[EmojiDevice::OnReceiveOtherUserSpawnEmojiEvent] Can not spawn NONE emoji.");
                    return;
                }
                // Has to run before the start, which only looks records up and never creates them.
                CreateOtherUserEmojiAtLocationStatus(senderId, theEvent.spawnLocationIndex);
                StartSpawningOtherUserEmojiAtLocation(senderId, theEvent.emojiType, theEvent.spawnLocationIndex);
            }
            else
            {
                StopSpawningOtherUserEmojiAtLocation(senderId, theEvent.spawnLocationIndex);
            }
        }

        /// <summary>
        /// One-shot variant. It makes the same sender and None checks, then defers the spawn to the
        /// end of the frame through a coroutine, and records no spawning state.
        /// </summary>
        private void OnReceiveOtherUserSpawnEmojiOneShotEvent(VRMeetingMultiplayerSpawnEmojiOneShotEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][OnReceiveOtherUserSpawnEmojiOneShotEvent] Emoji type: {theEvent.emojiType}, location index: {theEvent.spawnLocationIndex}");
            string senderId = theEvent.senderPlayerId;
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(senderId) == null)
            {
                Debug.LogError($"[EmojiDevice::OnReceiveOtherUserSpawnEmojiOneShotEvent] The sender with id {senderId} is not registered. Please debug...");
                return;
            }

            if (theEvent.emojiType == EmojiType.None)
            {
                Debug.LogError($"[EmojiDevice::OnReceiveOtherUserSpawnEmojiOneShotEvent] Can not spawn NONE emoji.");
                return;
            }
            // The record and spawner are created now so that the deferred spawn can find them.
            CreateOtherUserEmojiAtLocationStatus(senderId, theEvent.spawnLocationIndex);
            StartCoroutine(DelayStartSpawningOtherUserEmojiAtLocationOneShot(senderId, theEvent.emojiType, theEvent.spawnLocationIndex));
        }

        /// <summary>
        /// Opens the menu either at an explicit pose supplied by the event, or at the default pose
        /// in front of the hand's controller.
        /// </summary>
        private void OnReceiveCreateEmojiOptionMenuEvent(CreateEmojiOptionMenuEvent theEvent)
        {
            if (theEvent.setSpawnLocation)
            {
                CreateEmojiOptionMenu(theEvent.handId, theEvent.spawnPosition, theEvent.spawnRotation, theEvent.spawnScale);
            }
            else
            {
                CreateEmojiOptionMenu(theEvent.handId);
            }
        }

        /// <summary>
        /// Closes the menus of both hands, whichever hand the event names.
        /// </summary>
        private void OnReceiveDestroyEmojiOptionMenuEvent(DestroyEmojiOptionMenuEvent theEvent)
        {
            DestroyEmojiOptionMenu(Hand.LEFT);
            DestroyEmojiOptionMenu(Hand.RIGHT);
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][OnOtherPlayerJoinedRoom] User {theEvent.userId} joined room, send my emoji status to the user.");
            // Send message to notify the other user who just enter the room
            StartCoroutine(DelayNotifyUserWhoJustEnterRoom(theEvent.userId));
        }

        /// <summary>
        /// Waits ten seconds, then sends the local status only to the joining user. The values are
        /// read after the wait, so they are current at send time, and OnDisable cancels a send that
        /// is still pending.
        /// </summary>
        private IEnumerator DelayNotifyUserWhoJustEnterRoom(string userId)
        {
            yield return new WaitForSeconds(10.0f);
            // Add this section to update other self emoji status to early join user
            VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                        emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None,
                        emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None, userId);
        }

        /// <summary>
        /// Tears down everything held for the leaving user. Hand spawners are stopped, then their
        /// records are removed and their objects destroyed, for both hands and for all locations.
        /// Each step accepts a user that has no entries.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            StopSpawningOtherUserRightHandEmoji(theEvent.user.Profile.Id);
            RemoveOtherUserRightHandEmojiStatus(theEvent.user.Profile.Id);
            StopSpawningOtherUserLeftHandEmoji(theEvent.user.Profile.Id);
            RemoveOtherUserLeftHandEmojiStatus(theEvent.user.Profile.Id);
            StopSpawningOtherUserEmojiAtAllLocation(theEvent.user.Profile.Id);
            RemoveOtherUserEmojiStatus(theEvent.user.Profile.Id);
        }

        /// <summary>
        /// Resets only the local selection and spawning flags. It does not stop spawners,
        /// unregister commands or send a status message.
        /// </summary>
        public void ResetEmoji()
        {
            currentEmoji[Hand.RIGHT] = EmojiType.Happy;
            currentEmoji[Hand.LEFT] = EmojiType.Happy;
            isSpawningEmoji[Hand.RIGHT] = false;
            isSpawningEmoji[Hand.LEFT] = false;
            emojiControllerEnabled[Hand.RIGHT] = false;
            emojiControllerEnabled[Hand.LEFT] = false;
            isSelfSpawningEmojiAtLocation.Clear();
        }

        /// <summary>
        /// Creates the hand's spawner only when the slot is empty, so repeated enables reuse the
        /// existing object. The spawner and the local EmojiTool are both parented under this
        /// device; unlike remote hands, the tool is not parented to the spawner.
        /// </summary>
        private void CreateSelfEmojiSpawner(Hand handId)
        {
            if (selfHandEmojiSpawner[handId] == null)
            {
                Debug.Log($"[EmojiDevice][CreateSelfEmojiSpawner] Instantiate my own hand emoji spawner. Hand: {handId}");
                // Self emojiSpawner
                GameObject emojiSpawner = Instantiate(VRMeetingPrefabManager.instance.ToolPrefabsCategory.emojiSpawnerPrefab);
                // Starts as right; only Hand.LEFT switches the tool to the left-hand version.
                bool isRightEmojiTool = true;

                if (handId == Hand.RIGHT)
                {
                    emojiSpawner.name = "MyRightEmojiSpawner-" + VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }
                else if (handId == Hand.LEFT)
                {
                    isRightEmojiTool = false;
                    emojiSpawner.name = "MyLeftEmojiSpawner-" + VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }

                emojiSpawner.transform.SetParent(transform);
                selfHandEmojiSpawner[handId] = emojiSpawner.GetComponent<EmojiSpawner>();
                selfHandEmojiSpawner[handId].UserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                selfHandEmojiSpawner[handId].HandId = handId;
                EmojiTool emojiTool = deviceHelper.CreateEmojiTool(true, VRMeetingDataManager.instance.UsersData.Me.Profile.Id, isRightEmojiTool);
                if (emojiTool != null)
                {
                    emojiTool.rootTransform.SetParent(transform);
                }
            }
        }

        /// <summary>
        /// Binds the hand's trigger command to the matching trigger-only hand slot in the hotkey
        /// manager.
        /// </summary>
        private void RegisterSpawnEmojiCommand(Hand handId)
        {
            Command.TriggerHand targetTriggerHand = (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly;
            VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(spawnEmojiCommands[handId], targetTriggerHand);
        }

        private void UnregisterSpawnEmojiCommand(Hand handId)
        {
            VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(spawnEmojiCommands[handId], (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly);
        }

        /// <summary>
        /// Makes the same binding for the pinch gesture, using the hand-tracking command instance.
        /// </summary>
        private void RegisterHandTrackingSpawnEmojiCommand(Hand handId)
        {
            Command.TriggerHand targetTriggerHand = (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly;
            VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(handTrackingSpawnEmojiCommands[handId], targetTriggerHand);
        }

        private void UnregisterHandTrackingSpawnEmojiCommand(Hand handId)
        {
            VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handTrackingSpawnEmojiCommands[handId], (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly);
        }

        /// <summary>
        /// Performs the same registration as RegisterSpawnEmojiCommand, one frame later.
        /// </summary>
        private IEnumerator DelayRegisterSpawnEmojiCommand(Hand handId)
        {
            yield return null;
            Command.TriggerHand targetTriggerHand = (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly;
            VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(spawnEmojiCommands[handId], targetTriggerHand);
        }

        /// <summary>
        /// Sets the shared grip command's trigger hand before registering, so the command carries
        /// the hand that registered most recently.
        /// </summary>
        private void RegisterGripCommand(Hand handId)
        {
            Command.TriggerHand targetTriggerHand = (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly;
            openEmojiOptioMenuCommand.CurrentTriggerHand = targetTriggerHand;
            VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(openEmojiOptioMenuCommand, targetTriggerHand);
        }

        /// <summary>
        /// The null check covers a call made before InitCommands has run.
        /// </summary>
        private void UnregisterGripCommand(Hand handId)
        {
            if (openEmojiOptioMenuCommand != null)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(openEmojiOptioMenuCommand, (handId == Hand.RIGHT) ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly);
            }
        }

        /// <summary>
        /// Destroys the hand's spawner object and unregisters both spawn commands. The checks are
        /// on the command instances, which InitCommands creates for both hands, so unregistration
        /// is attempted even for a hand that was never registered.
        /// </summary>
        private void DestroySelfEmojiSpawner(Hand handId)
        {
            if (selfHandEmojiSpawner[handId] != null)
            {
                Destroy(selfHandEmojiSpawner[handId].gameObject);
                selfHandEmojiSpawner[handId] = null;
            }

            if (spawnEmojiCommands[handId] != null)
            {
                UnregisterSpawnEmojiCommand(handId);
            }

            if (handTrackingSpawnEmojiCommands[handId] != null)
            {
                UnregisterHandTrackingSpawnEmojiCommand(handId);
            }
        }

        /// <summary>
        /// Local spawns pass true for both flags. When the spawner is missing, this only logs an
        /// error.
        /// </summary>
        private void StartSpawningSelfEmoji(EmojiType emojiType, Hand handId)
        {
            if (selfHandEmojiSpawner[handId] != null)
            {
                selfHandEmojiSpawner[handId].StartSpawningEmoji(emojiType, true, true);
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StartSpawningSelfEmoji] EmojiSpawner not found for hand: {handId}");
            }
        }

        private void StopSpawningSelfEmoji(Hand handId)
        {
            if (selfHandEmojiSpawner[handId] != null)
            {
                selfHandEmojiSpawner[handId].StopSpawningEmoji();
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StopSpawningSelfEmoji] EmojiSpawner not found for hand: {handId}");
            }
        }

        /// <summary>
        /// Ignored while selfAllowSpawnEmoji is false, which CheckAllowSpawnEmoji sets when the
        /// hand points at sync-menu UI. Otherwise it marks the hand as spawning, starts its
        /// spawner, sends the new status to the room and raises SpawnSelfEmojiEvent locally.
        /// </summary>
        public void OnStartSpawningSelfEmojiCommand(Hand handId)
        {
            if (selfAllowSpawnEmoji[handId] == false)
            {
                return;
            }
            isSpawningEmoji[handId] = true;
            StartSpawningSelfEmoji(currentEmoji[handId], handId);

            // Trigger Message with the Updated Emoji Status (Now Spawning to certain point)
            VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None, emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None);
            EventBus.TriggerEvent(new SpawnSelfEmojiEvent(handId, isSpawningEmoji[handId], currentEmoji[handId]));
        }

        /// <summary>
        /// Not gated: a stop always clears the spawning flag and sends the status. Unlike the
        /// start, it raises no local event.
        /// </summary>
        public void OnStopSpawningSelfEmojiCommand(Hand handId)
        {
            isSpawningEmoji[handId] = false;
            StopSpawningSelfEmoji(handId);

            // Trigger Message with the Updated Emoji Status (Not Spawning to other point)
            VRMeetingMultiplayerManager.instance.SendUpdateEmojiStatusMessage(isSpawningEmoji[Hand.RIGHT], isSpawningEmoji[Hand.LEFT],
                emojiControllerEnabled[Hand.RIGHT] ? currentEmoji[Hand.RIGHT] : EmojiType.None, emojiControllerEnabled[Hand.LEFT] ? currentEmoji[Hand.LEFT] : EmojiType.None);
        }

        /// <summary>
        /// True only when a record exists, is not null and is enabled. A user with no record counts
        /// as disabled.
        /// </summary>
        public bool IsOtherUserRightHandEmojiEnabled(string userId)
        {
            return otherUserRightHandEmojiStatus.ContainsKey(userId) && otherUserRightHandEmojiStatus[userId] != null && otherUserRightHandEmojiStatus[userId].enable;
        }

        public bool IsOtherUserLeftHandEmojiEnabled(string userId)
        {
            return otherUserLeftHandEmojiStatus.ContainsKey(userId) && otherUserLeftHandEmojiStatus[userId] != null && otherUserLeftHandEmojiStatus[userId].enable;
        }

        /// <summary>
        /// Updates the record in place when one exists, otherwise adds a new one. A spawner and an
        /// EmojiTool are instantiated only when enable is true and no spawner exists yet. A
        /// disabled first message therefore stores a record with a null spawner and tool, and a
        /// later enable creates them. Disabling never destroys them;
        /// RemoveOtherUserRightHandEmojiStatus does.
        /// </summary>
        private void CreateOrUpdateOtherRightHandEmojiStatus(string senderId, bool enable, EmojiType emojiType, bool isSpawning)
        {
            GameObject emojiSpawnerPrefab = VRMeetingPrefabManager.instance.ToolPrefabsCategory.emojiSpawnerPrefab;

            if (otherUserRightHandEmojiStatus.ContainsKey(senderId))
            {
                otherUserRightHandEmojiStatus[senderId].enable = enable;
                otherUserRightHandEmojiStatus[senderId].emojiType = emojiType;
                otherUserRightHandEmojiStatus[senderId].isSpawning = isSpawning;
                if (otherUserRightHandEmojiStatus[senderId].emojiSpawner == null && enable == true)
                {
                    // Create emoji spawner.
                    GameObject emojiSpawner = Instantiate(emojiSpawnerPrefab);
                    emojiSpawner.name = "OtherUserRightEmojiSpawner-" + senderId;
                    emojiSpawner.transform.SetParent(transform);

                    EmojiSpawner newEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();

                    newEmojiSpawner.UserId = senderId;
                    newEmojiSpawner.HandId = Hand.RIGHT;
                    EmojiTool emojiTool = deviceHelper.CreateEmojiTool(false, senderId, true);
                    if (emojiTool != null)
                    {
                        // The tool is parented to the spawner with an identity local rotation. It
                        // follows the spawner that UpdateOtherEmojiSpawner moves to the remote
                        // hand each frame, and it is destroyed with the spawner.
                        emojiTool.rootTransform.SetParent(emojiSpawner.transform);
                        emojiTool.rootTransform.localRotation = Quaternion.identity;
                        // SetEmoji runs only when the tool is created.
                        emojiTool.SetEmoji(emojiType);
                        otherUserRightHandEmojiStatus[senderId].emojiTool = emojiTool;
                    }
                    otherUserRightHandEmojiStatus[senderId].emojiSpawner = newEmojiSpawner;
                }
            }
            else
            {
                EmojiSpawner newEmojiSpawner = null;
                EmojiTool newEmojiTool = null;
                if (enable == true)
                {
                    // Create emoji spawner.
                    GameObject emojiSpawner = Instantiate(emojiSpawnerPrefab);
                    emojiSpawner.name = "OtherUserRightEmojiSpawner-" + senderId;
                    emojiSpawner.transform.SetParent(transform);

                    newEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();

                    newEmojiSpawner.UserId = senderId;
                    newEmojiSpawner.HandId = Hand.RIGHT;
                    EmojiTool emojiTool = deviceHelper.CreateEmojiTool(false, senderId, true);
                    if (emojiTool != null)
                    {
                        emojiTool.rootTransform.SetParent(emojiSpawner.transform);
                        emojiTool.rootTransform.localRotation = Quaternion.identity;
                        emojiTool.SetEmoji(emojiType);

                        newEmojiTool = emojiTool;
                    }
                }
                otherUserRightHandEmojiStatus.Add(senderId, new EmojiStatus(enable, emojiType, newEmojiSpawner, isSpawning, newEmojiTool));
            }
        }

        /// <summary>
        /// Left-hand counterpart of CreateOrUpdateOtherRightHandEmojiStatus, with the same creation
        /// rules and a left-hand tool.
        /// </summary>
        private void CreateOrUpdateOtherLeftHandEmojiStatus(string senderId, bool enable, EmojiType emojiType, bool isSpawning)
        {
            GameObject emojiSpawnerPrefab = VRMeetingPrefabManager.instance.ToolPrefabsCategory.emojiSpawnerPrefab;

            if (otherUserLeftHandEmojiStatus.ContainsKey(senderId))
            {
                otherUserLeftHandEmojiStatus[senderId].enable = enable;
                otherUserLeftHandEmojiStatus[senderId].emojiType = emojiType;
                otherUserLeftHandEmojiStatus[senderId].isSpawning = isSpawning;
                if (otherUserLeftHandEmojiStatus[senderId].emojiSpawner == null && enable == true)
                {
                    // Create emoji spawner.
                    GameObject emojiSpawner = Instantiate(emojiSpawnerPrefab);
                    emojiSpawner.name = "OtherUserLeftEmojiSpawner-" + senderId;
                    emojiSpawner.transform.SetParent(transform);

                    EmojiSpawner newEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();

                    newEmojiSpawner.UserId = senderId;
                    newEmojiSpawner.HandId = Hand.LEFT;
                    EmojiTool emojiTool = deviceHelper.CreateEmojiTool(false, senderId, false);
                    if (emojiTool != null)
                    {
                        emojiTool.rootTransform.SetParent(emojiSpawner.transform);
                        emojiTool.rootTransform.localRotation = Quaternion.identity;
                        emojiTool.SetEmoji(emojiType);
                        otherUserLeftHandEmojiStatus[senderId].emojiTool = emojiTool;
                    }
                    otherUserLeftHandEmojiStatus[senderId].emojiSpawner = newEmojiSpawner;
                }
            }
            else
            {
                EmojiSpawner newEmojiSpawner = null;
                EmojiTool newEmojiTool = null;
                if (enable == true)
                {
                    // Create emoji spawner.
                    GameObject emojiSpawner = Instantiate(emojiSpawnerPrefab);
                    emojiSpawner.name = "OtherUserLeftEmojiSpawner-" + senderId;
                    emojiSpawner.transform.SetParent(transform);

                    newEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();

                    newEmojiSpawner.UserId = senderId;
                    newEmojiSpawner.HandId = Hand.LEFT;
                    EmojiTool emojiTool = deviceHelper.CreateEmojiTool(false, senderId, false);
                    if (emojiTool != null)
                    {
                        emojiTool.rootTransform.SetParent(emojiSpawner.transform);
                        emojiTool.rootTransform.localRotation = Quaternion.identity;
                        emojiTool.SetEmoji(emojiType);

                        newEmojiTool = emojiTool;
                    }
                }
                otherUserLeftHandEmojiStatus.Add(senderId, new EmojiStatus(enable, emojiType, newEmojiSpawner, isSpawning, newEmojiTool));
            }
        }

        /// <summary>
        /// Destroys the spawner's GameObject, which also destroys the tool parented under it, then
        /// drops the record. Unknown users are ignored.
        /// </summary>
        private void RemoveOtherUserRightHandEmojiStatus(string userId)
        {
            if (otherUserRightHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus temp = null;
                otherUserRightHandEmojiStatus.TryGetValue(userId, out temp);
                if (temp != null && temp.emojiSpawner != null)
                {
                    Destroy(temp.emojiSpawner.gameObject);
                }
                otherUserRightHandEmojiStatus.Remove(userId);
                Debug.Log($"[EmojiDevice::RemoveOtherUserRightHandEmojiStatus] Successfully remove right hand emoji status for the user id: {userId}");
            }
        }

        private void RemoveOtherUserLeftHandEmojiStatus(string userId)
        {
            if (otherUserLeftHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus temp = null;
                otherUserLeftHandEmojiStatus.TryGetValue(userId, out temp);
                if (temp != null && temp.emojiSpawner != null)
                {
                    Destroy(temp.emojiSpawner.gameObject);
                }
                otherUserLeftHandEmojiStatus.Remove(userId);
                Debug.Log($"[EmojiDevice][RemoveOtherUserLeftHandEmojiStatus] Successfully remove left hand emoji status for the user id: {userId}");
            }
        }

        /// <summary>
        /// Destroys every location spawner for the user, then drops the inner map. A record without
        /// a spawner only logs an error and does not stop the removal.
        /// </summary>
        private void RemoveOtherUserEmojiStatus(string userId)
        {
            Debug.Log($"[EmojiDevice][RemoveOtherUserEmojiStatus] User: {userId}");
            Dictionary<int, EmojiStatus> temp = null;
            otherUserEmojiStatus.TryGetValue(userId, out temp);
            if (temp != null)
            {
                foreach (KeyValuePair<int, EmojiStatus> thePair in temp)
                {
                    if (thePair.Value != null && thePair.Value.emojiSpawner != null)
                    {
                        Destroy(thePair.Value.emojiSpawner.gameObject);
                    }
                    else
                    {
                        Debug.LogError($"[EmojiDevice][RemoveOtherUserEmojiStatus] EmojiSpawner not found.");
                    }
                }
                otherUserEmojiStatus.Remove(userId);
                Debug.Log($"[EmojiDevice][RemoveOtherUserEmojiStatus] Successfully remove emoji status for the user id: {userId}");
            }
        }

        /// <summary>
        /// Ensures a record and a spawner exist for the user's location index, and replaces a null
        /// inner map. A new record starts enabled, with type None, isSpawning true and no tool;
        /// StartSpawningOtherUserEmojiAtLocation then sets the real type. An index that already
        /// exists is left untouched.
        /// </summary>
        private void CreateOtherUserEmojiAtLocationStatus(string userId, int spawnLocationIndex)
        {
            Debug.Log($"[EmojiDevice][CreateOtherUserEmojiAtLocationStatus] User: {userId}, location index: {spawnLocationIndex}");
            GameObject emojiSpawnerPrefab = VRMeetingPrefabManager.instance.ToolPrefabsCategory.emojiSpawnerPrefab;
            if (!otherUserEmojiStatus.ContainsKey(userId))
            {
                otherUserEmojiStatus.Add(userId, new Dictionary<int, EmojiStatus>());
            }

            if (otherUserEmojiStatus[userId] == null)
            {
                otherUserEmojiStatus[userId] = new Dictionary<int, EmojiStatus>();
            }

            if (!otherUserEmojiStatus[userId].ContainsKey(spawnLocationIndex))
            {
                Debug.Log($"[EmojiDevice][StartSpawningOtherUserEmojiAtLocation] instantiate emoji spawner.");
                // Create emoji spawner.
                GameObject emojiSpawner = Instantiate(emojiSpawnerPrefab);
                emojiSpawner.name = "OtherUserEmojiSpawner-" + spawnLocationIndex.ToString() + "-" + userId;
                emojiSpawner.transform.SetParent(transform);

                EmojiSpawner newEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();
                newEmojiSpawner.UserId = userId;

                otherUserEmojiStatus[userId].Add(spawnLocationIndex, new EmojiStatus(true, EmojiType.None, newEmojiSpawner, true, null));
            }
        }

        /// <summary>
        /// Stops and then restarts the spawner, so a location that is already spawning switches to
        /// the new emoji, then records the type and spawning flag. A user without location records
        /// is skipped silently; a missing index logs an error.
        /// </summary>
        private void StartSpawningOtherUserEmojiAtLocation(string userId, EmojiType emojiType, int spawnLocationIndex)
        {
            Debug.Log($"[EmojiDevice][StartSpawningOtherUserEmojiAtLocation] User: {userId}, emoji type: {emojiType}, location index: {spawnLocationIndex}");
            // If the emojiSpawner exists
            Dictionary<int, EmojiStatus> userEmojiStatus = null;
            otherUserEmojiStatus.TryGetValue(userId, out userEmojiStatus);
            if (userEmojiStatus != null)
            {
                EmojiStatus emojiStatus = null;
                userEmojiStatus.TryGetValue(spawnLocationIndex, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StopSpawningEmoji();
                    emojiStatus.emojiSpawner.StartSpawningEmoji(emojiType, false, VRMeetingUserSubregionManager.instance.IsLocalUserSameSubregionWithOtherUser(userId));

                    // Written through the dictionary, which holds the same object as emojiStatus.
                    userEmojiStatus[spawnLocationIndex].emojiType = emojiType;
                    userEmojiStatus[spawnLocationIndex].isSpawning = true;
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StartSpawningOtherUserEmojiAtLocation] EmojiSpawner not found.");
                }
            }
        }

        /// <summary>
        /// Keeps the spawner for reuse and resets the record to None and not spawning.
        /// </summary>
        private void StopSpawningOtherUserEmojiAtLocation(string userId, int spawnLocationIndex)
        {
            Debug.Log($"[EmojiDevice][StopSpawningOtherUserEmojiAtLocation] User: {userId}, location index: {spawnLocationIndex}");
            Dictionary<int, EmojiStatus> userEmojiStatus = null;
            otherUserEmojiStatus.TryGetValue(userId, out userEmojiStatus);
            if (userEmojiStatus != null)
            {
                EmojiStatus emojiStatus = null;
                userEmojiStatus.TryGetValue(spawnLocationIndex, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StopSpawningEmoji();

                    userEmojiStatus[spawnLocationIndex].emojiType = EmojiType.None;
                    userEmojiStatus[spawnLocationIndex].isSpawning = false;
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StopSpawningOtherUserEmojiAtLocation] EmojiSpawner not found.");
                }
            }
        }

        /// <summary>
        /// Called when a user leaves. Resets each location record the same way a single stop does.
        /// </summary>
        private void StopSpawningOtherUserEmojiAtAllLocation(string userId)
        {
            Debug.Log($"[EmojiDevice][StopSpawningOtherUserEmojiAtAllLocation] User: {userId}");
            Dictionary<int, EmojiStatus> userEmojiStatus = null;
            otherUserEmojiStatus.TryGetValue(userId, out userEmojiStatus);
            if (userEmojiStatus != null)
            {
                foreach (KeyValuePair<int, EmojiStatus> thePair in userEmojiStatus)
                {
                    if (thePair.Value != null && thePair.Value.emojiSpawner != null)
                    {
                        thePair.Value.emojiSpawner.StopSpawningEmoji();

                        thePair.Value.emojiType = EmojiType.None;
                        thePair.Value.isSpawning = false;
                    }
                    else
                    {
                        Debug.LogError($"[EmojiDevice][StopSpawningOtherUserEmojiAtAllLocation] EmojiSpawner not found.");
                    }
                }
            }
        }

        /// <summary>
        /// Fires a single burst and leaves the record's type and spawning flag unchanged.
        /// </summary>
        private void StartSpawningOtherUserEmojiAtLocationOneShot(string userId, EmojiType emojiType, int spawnLocationIndex)
        {
            Debug.Log($"[EmojiDevice][StartSpawningOtherUserEmojiAtLocationOneShot] User: {userId}, emoji type: {emojiType}, location index: {spawnLocationIndex}");
            Dictionary<int, EmojiStatus> userEmojiStatus = null;
            otherUserEmojiStatus.TryGetValue(userId, out userEmojiStatus);
            if (userEmojiStatus != null)
            {
                EmojiStatus emojiStatus = null;
                userEmojiStatus.TryGetValue(spawnLocationIndex, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StartSpawningEmojiOneShot(emojiType, false, VRMeetingUserSubregionManager.instance.IsLocalUserSameSubregionWithOtherUser(userId));
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StartSpawningOtherUserEmojiAtLocation] EmojiSpawner not found.");
                }
            }
        }

        /// <summary>
        /// Defers the one-shot spawn to the end of the current frame instead of running it inside
        /// the event handler.
        /// </summary>
        private IEnumerator DelayStartSpawningOtherUserEmojiAtLocationOneShot(string userId, EmojiType emojiType, int spawnLocationIndex)
        {
            yield return new WaitForEndOfFrame();
            StartSpawningOtherUserEmojiAtLocationOneShot(userId, emojiType, spawnLocationIndex);
        }

        /// <summary>
        /// Both failure cases log errors, because a start is reached only after
        /// CreateOrUpdateOtherRightHandEmojiStatus has run for this user.
        /// </summary>
        private void StartSpawningOtherUserRightHandEmoji(string userId, EmojiType emojiType)
        {
            if (otherUserRightHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus emojiStatus = null;
                otherUserRightHandEmojiStatus.TryGetValue(userId, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StartSpawningEmoji(emojiType, false, VRMeetingUserSubregionManager.instance.IsLocalUserSameSubregionWithOtherUser(userId));
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StartSpawningOtherUserRightHandEmoji] EmojiSpawner not found.");
                }
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StartSpawningOtherUserRightHandEmoji] User not found.");
            }
        }

        private void StartSpawningOtherUserLeftHandEmoji(string userId, EmojiType emojiType)
        {
            if (otherUserLeftHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus emojiStatus = null;
                otherUserLeftHandEmojiStatus.TryGetValue(userId, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StartSpawningEmoji(emojiType, false, VRMeetingUserSubregionManager.instance.IsLocalUserSameSubregionWithOtherUser(userId));
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StartSpawningOtherUserLeftHandEmoji] EmojiSpawner not found.");
                }
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StartSpawningOtherUserLeftHandEmoji] User not found.");
            }
        }

        /// <summary>
        /// A missing user is logged at info level only. OnOtherPlayerLeftRoom calls this for every
        /// leaving user, including users with no right-hand record.
        /// </summary>
        private void StopSpawningOtherUserRightHandEmoji(string userId)
        {
            if (otherUserRightHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus emojiStatus = null;
                otherUserRightHandEmojiStatus.TryGetValue(userId, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StopSpawningEmoji();
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StopSpawningOtherUserRightHandEmoji] EmojiSpawner not found.");
                }
            }
            else
            {
                Debug.Log($"[EmojiDevice][StopSpawningOtherUserRightHandEmoji] User not found.");
            }
        }

        private void StopSpawningOtherUserLeftHandEmoji(string userId)
        {
            if (otherUserLeftHandEmojiStatus.ContainsKey(userId))
            {
                EmojiStatus emojiStatus = null;
                otherUserLeftHandEmojiStatus.TryGetValue(userId, out emojiStatus);
                if (emojiStatus != null && emojiStatus.emojiSpawner != null)
                {
                    emojiStatus.emojiSpawner.StopSpawningEmoji();
                }
                else
                {
                    Debug.LogError($"[EmojiDevice][StopSpawningOtherUserLeftHandEmoji] EmojiSpawner not found.");
                }
            }
            else
            {
                Debug.Log($"[EmojiDevice][StopSpawningOtherUserLeftHandEmoji] User not found.");
            }
        }

        /// <summary>
        /// Moves each local hand spawner only while that hand is spawning. The position is the
        /// follow target plus the rotated local offset, and the rotation is copied from the target.
        /// A missing follow object ends the method for this frame. The head-location spawner at
        /// index 0 then follows the headset whether or not it is spawning.
        /// </summary>
        private void UpdateSelfEmojiSpawner()
        {
            if (selfHandEmojiSpawner[Hand.RIGHT] != null && isSpawningEmoji[Hand.RIGHT] == true)
            {
                if (IsUsingHandTracking(Hand.RIGHT))
                {
                    if (HandTrackingSystem.instance.RightHandManager == null || HandTrackingSystem.instance.RightHandManager.HandRayObj == null)
                    {
                        return;
                    }
                    // The follow source is chosen again every frame, so switching between
                    // controller and hand tracking moves the spawner to the new source at once.
                    selfEmojiSpawnerFollowTargetTransform = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                }
                else
                {
                    if (VRSystem.instance.RightControllerManager == null || VRSystem.instance.RightControllerManager.ControllerObj == null)
                    {
                        return;
                    }
                    selfEmojiSpawnerFollowTargetTransform = VRSystem.instance.RightControllerManager.ControllerObj.transform;
                }

                selfHandEmojiSpawner[Hand.RIGHT].transform.position = selfEmojiSpawnerFollowTargetTransform.position + selfEmojiSpawnerFollowTargetTransform.TransformDirection(emojiSpawnerLocalPosition);
                selfHandEmojiSpawner[Hand.RIGHT].transform.rotation = selfEmojiSpawnerFollowTargetTransform.rotation;
            }
            if (selfHandEmojiSpawner[Hand.LEFT] != null && isSpawningEmoji[Hand.LEFT] == true)
            {
                if (IsUsingHandTracking(Hand.LEFT))
                {
                    if (HandTrackingSystem.instance.LeftHandManager == null || HandTrackingSystem.instance.LeftHandManager.HandRayObj == null)
                    {
                        return;
                    }
                    selfEmojiSpawnerFollowTargetTransform = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
                }
                else
                {
                    if (VRSystem.instance.LeftControllerManager == null || VRSystem.instance.LeftControllerManager.ControllerObj == null)
                    {
                        return;
                    }
                    selfEmojiSpawnerFollowTargetTransform = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                }

                selfHandEmojiSpawner[Hand.LEFT].transform.position = selfEmojiSpawnerFollowTargetTransform.position + selfEmojiSpawnerFollowTargetTransform.TransformDirection(emojiSpawnerLocalPosition);
                selfHandEmojiSpawner[Hand.LEFT].transform.rotation = selfEmojiSpawnerFollowTargetTransform.rotation;
            }

            EmojiSpawner locationEmojiSpawner = null;
            // Location index 0 is the head slot for the local user; other indices are not moved
            // here.
            if (selfEmojiSpawnerAtLocation.TryGetValue(0, out locationEmojiSpawner)
                && VRSystem.instance.HmdManager != null
                && VRSystem.instance.HmdManager.CameraHeadObj != null
                && locationEmojiSpawner != null)
            {
                selfEmojiSpawnerFollowTargetTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

                locationEmojiSpawner.transform.position = selfEmojiSpawnerFollowTargetTransform.position + selfEmojiSpawnerFollowTargetTransform.TransformDirection(emojiSpawnerLocalPositionHead);
                locationEmojiSpawner.transform.rotation = selfEmojiSpawnerFollowTargetTransform.rotation;
            }
        }

        /// <summary>
        /// Moves each remote hand spawner to that user's reported pose. Hand-tracking ray data
        /// takes precedence over controller data. The rotation is set first, so TransformDirection
        /// then applies the offset along the new forward. A user whose pose query fails keeps the
        /// spawner where it was.
        /// </summary>
        private void UpdateOtherEmojiSpawner()
        {
            foreach (KeyValuePair<string, EmojiStatus> thePair in otherUserRightHandEmojiStatus)
            {
                string userId = thePair.Key;
                EmojiStatus otherUserRightEmojiStatus = thePair.Value;

                Quaternion rotation;
                if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData, out leftControllerData, out rightControllerData, out leftElbowPosition, out rightElbowPosition, out facialData, out rotation,
                    out leftHandPoseData, out rightHandPoseData) == true)
                {
                    if (otherUserRightEmojiStatus.emojiSpawner != null)
                    {
                        if (rightHandPoseData != null)
                        {
                            otherUserRightEmojiStatus.emojiSpawner.transform.position = rightHandPoseData.handRayPosition;
                            otherUserRightEmojiStatus.emojiSpawner.transform.rotation = rightHandPoseData.handRayRotation;
                            otherUserRightEmojiStatus.emojiSpawner.transform.position += otherUserRightEmojiStatus.emojiSpawner.transform.TransformDirection(emojiSpawnerLocalPosition);
                        }
                        else if (rightControllerData != null)
                        {
                            Vector3 finalPosition = rightControllerData.position;
                            // A controller position within 0.01 of the origin is treated as no
                            // data, and the spawner is parked far below. For example, (0.005, 0,
                            // 0) has magnitude 0.005, so the spawner goes to (0, -100, 0) before
                            // the offset is added.
                            if (Vector3.Magnitude(finalPosition) < 0.01f)
                            {
                                finalPosition = new Vector3(0f, -100f, 0f);
                            }
                            otherUserRightEmojiStatus.emojiSpawner.transform.position = finalPosition;

                            otherUserRightEmojiStatus.emojiSpawner.transform.rotation = rightControllerData.rotation;
                            otherUserRightEmojiStatus.emojiSpawner.transform.position += otherUserRightEmojiStatus.emojiSpawner.transform.TransformDirection(emojiSpawnerLocalPosition);
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, EmojiStatus> thePair in otherUserLeftHandEmojiStatus)
            {
                string userId = thePair.Key;
                EmojiStatus otherUserLeftEmojiStatus = thePair.Value;

                Quaternion rotation;
                if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData, out leftControllerData, out rightControllerData, out leftElbowPosition, out rightElbowPosition, out facialData, out rotation,
                    out leftHandPoseData, out rightHandPoseData) == true)
                {
                    if (otherUserLeftEmojiStatus.emojiSpawner != null)
                    {
                        if (leftHandPoseData != null)
                        {
                            otherUserLeftEmojiStatus.emojiSpawner.transform.position = leftHandPoseData.handRayPosition;
                            otherUserLeftEmojiStatus.emojiSpawner.transform.rotation = leftHandPoseData.handRayRotation;
                            otherUserLeftEmojiStatus.emojiSpawner.transform.position += otherUserLeftEmojiStatus.emojiSpawner.transform.TransformDirection(emojiSpawnerLocalPosition);
                        }
                        else if (leftControllerData != null)
                        {
                            // Applies the same near-origin check as for the right hand.
                            Vector3 finalPosition = leftControllerData.position;
                            if (Vector3.Magnitude(finalPosition) < 0.01f)
                            {
                                finalPosition = new Vector3(0f, -100f, 0f);
                            }
                            otherUserLeftEmojiStatus.emojiSpawner.transform.position = finalPosition;

                            otherUserLeftEmojiStatus.emojiSpawner.transform.rotation = leftControllerData.rotation;
                            otherUserLeftEmojiStatus.emojiSpawner.transform.position += otherUserLeftEmojiStatus.emojiSpawner.transform.TransformDirection(emojiSpawnerLocalPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places each remote user's location spawners at that user's head, with the 0.5 offset.
        /// The loop bound of 1 means only index 0 moves, so spawners for other indices stay where
        /// they were created.
        /// </summary>
        private void UpdateOtherEmojiSpawnerAtLocation()
        {
            foreach (KeyValuePair<string, Dictionary<int, EmojiStatus>> thePair in otherUserEmojiStatus)
            {
                string userId = thePair.Key;
                Dictionary<int, EmojiStatus> otherUserLocationEmojiStatus = thePair.Value;

                Quaternion rotation;
                if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData, out leftControllerData, out rightControllerData, out leftElbowPosition, out rightElbowPosition, out facialData, out rotation,
                    out leftHandPoseData, out rightHandPoseData) == true)
                {
                    EmojiStatus selectedEmojiStatus = null;
                    for (int theIndex = 0; theIndex < 1; theIndex++)
                    {
                        // For other user in this room.
                        if (otherUserLocationEmojiStatus.TryGetValue(theIndex, out selectedEmojiStatus)
                            && hmdData != null
                            && selectedEmojiStatus != null)
                        {
                            selectedEmojiStatus.emojiSpawner.transform.position = hmdData.position;
                            selectedEmojiStatus.emojiSpawner.transform.rotation = hmdData.rotation;
                            selectedEmojiStatus.emojiSpawner.transform.position += selectedEmojiStatus.emojiSpawner.transform.TransformDirection(emojiSpawnerLocalPositionHead);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs every frame for each hand whose function is started. It casts a ray from the hand
        /// ray object when the hand is detected, otherwise from the controller, up to 1000 units,
        /// against only the two sync-menu UI layers. A hit disables the controller and the spawn
        /// permission; no hit re-enables them. Each change sends a status message, so moving the
        /// pointer onto and off a menu sends one message per crossing.
        /// </summary>
        private void CheckAllowSpawnEmoji()
        {
            if (emojiFunctionStart[Hand.RIGHT])
            {
                bool isValidTarget = false;
                if (IsUsingHandTracking(Hand.RIGHT))
                {
                    isValidTarget = Physics.Raycast(HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position,
                        HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position + HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward * 1000f,
                        1000f,
                        LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture"));
                }
                else
                {
                    isValidTarget = Physics.Raycast(VRSystem.instance.RightControllerManager.ControllerObj.transform.position,
                        VRSystem.instance.RightControllerManager.ControllerObj.transform.position + VRSystem.instance.RightControllerManager.ControllerObj.transform.forward * 1000f,
                        1000f,
                        LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture"));
                }
                if (isValidTarget)
                {
                    if (emojiControllerEnabled[Hand.RIGHT])
                    {
                        EnableSelfEmoji(Hand.RIGHT, false);
                    }
                    selfAllowSpawnEmoji[Hand.RIGHT] = false;
                }
                else
                {
                    if (!emojiControllerEnabled[Hand.RIGHT])
                    {
                        EnableSelfEmoji(Hand.RIGHT, true);
                    }
                    selfAllowSpawnEmoji[Hand.RIGHT] = true;
                }
            }

            if (emojiFunctionStart[Hand.LEFT])
            {
                bool isValidTarget = false;
                if (IsUsingHandTracking(Hand.LEFT))
                {
                    isValidTarget = Physics.Raycast(HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position,
                    HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position + HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward * 1000f,
                    1000f,
                    LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture"));
                }
                else
                {
                    isValidTarget = Physics.Raycast(VRSystem.instance.LeftControllerManager.ControllerObj.transform.position,
                    VRSystem.instance.LeftControllerManager.ControllerObj.transform.position + VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward * 1000f,
                    1000f,
                    LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture"));
                }

                if (isValidTarget)
                {
                    if (emojiControllerEnabled[Hand.LEFT])
                    {
                        EnableSelfEmoji(Hand.LEFT, false);
                    }
                    selfAllowSpawnEmoji[Hand.LEFT] = false;
                }
                else
                {
                    if (!emojiControllerEnabled[Hand.LEFT])
                    {
                        EnableSelfEmoji(Hand.LEFT, true);
                    }
                    selfAllowSpawnEmoji[Hand.LEFT] = true;
                }
            }
        }

        /// <summary>
        /// Order: the spawner first, then both input commands, then the flag.
        /// CreateSelfEmojiSpawner does nothing if the spawner survived an earlier disable.
        /// </summary>
        private void EnableEmojiController(Hand handId)
        {
            CreateSelfEmojiSpawner(handId);
            RegisterSpawnEmojiCommand(handId);
            RegisterHandTrackingSpawnEmojiCommand(handId);
            emojiControllerEnabled[handId] = true;
        }


        /// <summary>
        /// Clears the flag, stops a running spawner, clears spawning and permission, and
        /// unregisters both spawn commands. The spawner object and the grip command stay, so a
        /// later enable reuses the spawner. CheckAllowSpawnEmoji restores the permission on the
        /// next frame the hand does not point at menu UI.
        /// </summary>
        private void DisableEmojiController(Hand handId)
        {
            emojiControllerEnabled[handId] = false;
            if (isSpawningEmoji[handId])
            {
                StopSpawningSelfEmoji(handId);
            }
            isSpawningEmoji[handId] = false;
            selfAllowSpawnEmoji[handId] = false;

            if (spawnEmojiCommands[handId] != null)
            {
                UnregisterSpawnEmojiCommand(handId);
            }

            if (handTrackingSpawnEmojiCommands[handId] != null)
            {
                UnregisterHandTrackingSpawnEmojiCommand(handId);
            }
        }

        /// <summary>
        /// Switches the hand's pinch indicator to the emoji style with white and cyan colours. The
        /// icon is set only when a sprite exists for the current emoji.
        /// </summary>
        private void CreateSelfHandTrackingIcon(Hand targetHand)
        {
            if (emojiSprites[(int)currentEmoji[targetHand]] != null)
            {
                VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorEmojiIcon(currentEmoji[targetHand], targetHand);
            }
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorStyle(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Emoji, Color.white, Color.cyan, targetHand);
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Emoji, targetHand, true);
        }

        private void DestroySelfHandTrackingIcon()
        {
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Emoji, Hand.LEFT, false);
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Emoji, Hand.RIGHT, false);
        }

        /// <summary>
        /// Grip command callback. Closes or opens the hand's menu according to isOptionsMenuOpened,
        /// and raises the matching PDS open or close event with the emoji menu name.
        /// </summary>
        private void ToggleEmojiOptionMenu(Hand handId)
        {
            if (isOptionsMenuOpened[handId])
            {
                DestroyEmojiOptionMenu(handId);
                EventBus.TriggerEvent(new PDSCloseOptionMenuEvent(PDSCloseOptionMenuEvent.EmojiOptionMenuName));
            }
            else
            {
                CreateEmojiOptionMenu(handId);
                EventBus.TriggerEvent(new PDSOpenOptionMenuEvent(PDSOpenOptionMenuEvent.EmojiOptionMenuName));
            }
        }

        /// <summary>
        /// Creates the controller once per hand and reuses it afterwards. Each open selects the
        /// current emoji and places the menu 0.55 units along the controller's forward, turned to
        /// face the headset. The controller pose is used even when the hand is tracked.
        /// </summary>
        private void CreateEmojiOptionMenu(Hand handId)
        {
            if (!emojiOptionMenuControllers.ContainsKey(handId))
            {
                // Create Controller
                GameObject emojiOptionMenuGo = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.emojiOptionMenuPrefab);
                emojiOptionMenuControllers.Add(handId, emojiOptionMenuGo.GetComponent<EmojiOptionMenuController>());
                emojiOptionMenuControllers[handId].SetCurrentHand(handId);
            }

            Debug.Log($"[EmojiDevice][CreateEmojiOptionMenu] Open emoji option menu: {handId}");
            // Open runs on every call, including when the menu is already open.
            emojiOptionMenuControllers[handId].Open();

            // Update options condition
            emojiOptionMenuControllers[handId].SetSelectedEmoji(currentEmoji[handId]);

            SetEmojiOptionMenuPos(emojiOptionMenuControllers[handId].gameObject.transform, handId);

            isOptionsMenuOpened[handId] = true;
        }

        /// <summary>
        /// Same as the default overload, except that the caller supplies the position, rotation and
        /// scale instead of deriving them from the controller.
        /// </summary>
        private void CreateEmojiOptionMenu(Hand handId, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            if (!emojiOptionMenuControllers.ContainsKey(handId))
            {
                // Create Controller
                GameObject emojiOptionMenuGo = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.emojiOptionMenuPrefab);
                emojiOptionMenuControllers.Add(handId, emojiOptionMenuGo.GetComponent<EmojiOptionMenuController>());
                emojiOptionMenuControllers[handId].SetCurrentHand(handId);
            }

            Debug.Log($"[EmojiDevice][CreateEmojiOptionMenu] Open emoji option menu: {handId}");
            emojiOptionMenuControllers[handId].Open();

            // Update options condition
            emojiOptionMenuControllers[handId].SetSelectedEmoji(currentEmoji[handId]);
            emojiOptionMenuControllers[handId].gameObject.transform.position = spawnPosition;
            emojiOptionMenuControllers[handId].gameObject.transform.rotation = spawnRotation;
            emojiOptionMenuControllers[handId].gameObject.transform.localScale = spawnScale;

            isOptionsMenuOpened[handId] = true;
        }

        /// <summary>
        /// Closes only an active menu. The controller stays in the dictionary, and the open flag is
        /// cleared even when no menu was ever created.
        /// </summary>
        private void DestroyEmojiOptionMenu(Hand handId)
        {
            if (emojiOptionMenuControllers.ContainsKey(handId))
            {
                // The close is skipped for an inactive object, so a second call does not close the
                // menu again.
                if (emojiOptionMenuControllers[handId].gameObject.activeInHierarchy)
                {
                    emojiOptionMenuControllers[handId].Close();
                }
            }

            isOptionsMenuOpened[handId] = false;
        }

        /// <summary>
        /// Example: a controller at (0, 1, 0) facing +z places the menu at (0, 1, 0.55) before
        /// FaceHmd turns it, with world up passed as the up axis.
        /// </summary>
        private void SetEmojiOptionMenuPos(Transform emojiOptionMenuTransform, Hand handId)
        {
            if (emojiOptionMenuTransform == null)
            {
                return;
            }

            if (handId == Hand.RIGHT)
            {
                emojiOptionMenuTransform.position = VRSystem.instance.RightControllerManager.ControllerObj.transform.position + VRSystem.instance.RightControllerManager.ControllerObj.transform.forward * 0.55f;
            }
            else if (handId == Hand.LEFT)
            {
                emojiOptionMenuTransform.position = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position + VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward * 0.55f;
            }

            MenuUtil.FaceHmd(emojiOptionMenuTransform, Vector3.up);
        }

        /// <summary>
        /// Any menu-open event closes both emoji option menus. This path raises no PDS close event.
        /// </summary>
        private void OnGenieOpen(MenuOpenEvent theEvent)
        {
            DestroyEmojiOptionMenu(Hand.RIGHT);
            DestroyEmojiOptionMenu(Hand.LEFT);
        }

        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            if (isOptionsMenuOpened[Hand.RIGHT])
            {
                DestroyEmojiOptionMenu(Hand.RIGHT);
            }
            if (isOptionsMenuOpened[Hand.LEFT])
            {
                DestroyEmojiOptionMenu(Hand.LEFT);
            }
        }

        /// <summary>
        /// Pauses emoji during a handshake through the bus, so OnReceiveEnableSelfEmojiEvent does
        /// the work. Any touch state other than TouchEnd records and switches off one started hand,
        /// checking left first, so with both hands on only the left is paused. TouchEnd re-enables
        /// the recorded hand, checking right first. The records are cleared only when the next
        /// state other than TouchEnd arrives.
        /// </summary>
        private void OnHandshakeSyncEvent(HandshakeSyncEvent inEvent)
        {
            if (inEvent.touchState == TouchState.TouchEnd)
            {
                if (isEmojiEnabledBeforePause[Hand.RIGHT])
                {
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.RIGHT, true));
                }
                else if (isEmojiEnabledBeforePause[Hand.LEFT])
                {
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.LEFT, true));
                }
            }
            else
            {
                isEmojiEnabledBeforePause[Hand.LEFT] = false;
                isEmojiEnabledBeforePause[Hand.RIGHT] = false;

                if (emojiFunctionStart[Hand.LEFT])
                {
                    isEmojiEnabledBeforePause[Hand.LEFT] = true;
                    DestroyEmojiOptionMenu(Hand.LEFT);
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.LEFT, false));
                }
                else if (emojiFunctionStart[Hand.RIGHT])
                {
                    DestroyEmojiOptionMenu(Hand.RIGHT);
                    isEmojiEnabledBeforePause[Hand.RIGHT] = true;
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.RIGHT, false));
                }
            }
        }

        /// <summary>
        /// Acts on lock only. Each started hand is switched off through the bus, which also
        /// unregisters its grip command, and the destroy event closes both menus. An unlock request
        /// changes nothing here.
        /// </summary>
        private void OnHostControlBeRequestedToLockEmojiEvent(HostControlBeRequestedToLockEmojiEvent inEvent)
        {
            Debug.Log($"[EmojiDevice][OnHostControlBeRequestedToLockEmojiEvent] lock : {inEvent.isLock}");
            if (inEvent.isLock == true)
            {
                if (emojiFunctionStart[Hand.LEFT])
                {
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.LEFT, false));
                    EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent(Hand.LEFT));
                }

                if (emojiFunctionStart[Hand.RIGHT])
                {
                    EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.RIGHT, false));
                    EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent(Hand.RIGHT));
                }
            }
        }

        /// <summary>
        /// True when the hand's manager exists and reports the hand as detected. A missing manager
        /// counts as controller input.
        /// </summary>
        private bool IsUsingHandTracking(Hand handId)
        {
            if (Hand.RIGHT == handId)
            {
                if (HandTrackingSystem.instance.RightHandManager != null && HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    isUsingHandTracking = true;
                }
                else
                {
                    isUsingHandTracking = false;
                }
            }
            else
            {
                if (HandTrackingSystem.instance.LeftHandManager != null && HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    isUsingHandTracking = true;
                }
                else
                {
                    isUsingHandTracking = false;
                }
            }

            return isUsingHandTracking;
        }

        // Create/Destroy Emoji Spawner at certain location
        private void CreateSelfEmojiSpawnerAtLocation(int spawnLocationIndex)
        {
            // Creates at most one spawner per location index. If the new object has no
            // EmojiSpawner, it is destroyed and nothing is stored, so the next call tries again.
            // HandId is not set on location spawners.
            if (!selfEmojiSpawnerAtLocation.ContainsKey(spawnLocationIndex))
            {
                Debug.Log($"[EmojiDevice][CreateSelfEmojiSpawnerAtLocation] Instantiate my own emoji spawner at location index: {spawnLocationIndex}");
                // Self emojiSpawner
                GameObject emojiSpawner = Instantiate(VRMeetingPrefabManager.instance.ToolPrefabsCategory.emojiSpawnerPrefab);

                if (emojiSpawner == null)
                {
                    Debug.LogError($"[EmojiDevice][CreateSelfEmojiSpawnerAtLocation] Failed to create spawner.");
                    return;
                }

                EmojiSpawner tempEmojiSpawner = emojiSpawner.GetComponent<EmojiSpawner>();
                if (tempEmojiSpawner == null)
                {
                    Debug.LogError($"[EmojiDevice][CreateSelfEmojiSpawnerAtLocation] Failed to get EmojiSpawner.");
                    Destroy(emojiSpawner);
                    return;
                }

                emojiSpawner.name = "MyEmojiSpawner-" + spawnLocationIndex.ToString() + "-" + VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                emojiSpawner.transform.SetParent(transform);
                tempEmojiSpawner.UserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

                selfEmojiSpawnerAtLocation.Add(spawnLocationIndex, tempEmojiSpawner);
            }
        }

        /// <summary>
        /// Restarts a spawner that is already running, so a repeated start with a different emoji
        /// switches the type.
        /// </summary>
        private void StartSpawningSelfEmojiAtLocation(EmojiType emojiType, int spawnLocationIndex)
        {
            EmojiSpawner locationEmojiSpawner = null;
            if (selfEmojiSpawnerAtLocation.TryGetValue(spawnLocationIndex, out locationEmojiSpawner))
            {
                if (locationEmojiSpawner != null)
                {
                    if (locationEmojiSpawner.IsSpawningEmoji())
                    {
                        locationEmojiSpawner.StopSpawningEmoji();
                    }
                    locationEmojiSpawner.StartSpawningEmoji(emojiType, true, true);
                }
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StartSpawningSelfEmojiAtLocation] EmojiSpawner not found for index: {spawnLocationIndex}");
            }
        }

        /// <summary>
        /// Stopping leaves the spawner in place for the next start.
        /// </summary>
        private void StopSpawningSelfEmojiAtLocation(int spawnLocationIndex)
        {
            EmojiSpawner locationEmojiSpawner = null;
            if (selfEmojiSpawnerAtLocation.TryGetValue(spawnLocationIndex, out locationEmojiSpawner))
            {
                if (locationEmojiSpawner != null)
                {
                    locationEmojiSpawner.StopSpawningEmoji();
                }
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StopSpawningSelfEmojiAtLocation] EmojiSpawner not found for index: {spawnLocationIndex}");
            }
        }

        /// <summary>
        /// Unlike the continuous start, it does not stop a running spawner first.
        /// </summary>
        private void StartSpawningSelfEmojiAtLocationOneShot(EmojiType emojiType, int spawnLocationIndex)
        {
            EmojiSpawner locationEmojiSpawner = null;
            if (selfEmojiSpawnerAtLocation.TryGetValue(spawnLocationIndex, out locationEmojiSpawner))
            {
                if (locationEmojiSpawner != null)
                {
                    locationEmojiSpawner.StartSpawningEmojiOneShot(emojiType, true, true);
                }
            }
            else
            {
                Debug.LogError($"[EmojiDevice][StartSpawningSelfEmojiAtLocation] EmojiSpawner not found for index: {spawnLocationIndex}");
            }
        }

        /// <summary>
        /// Runs at the end of the frame, after the handler has already called
        /// CreateSelfEmojiSpawnerAtLocation.
        /// </summary>
        private IEnumerator DelayStartSpawningSelfEmojiAtLocationOneShot(EmojiType emojiType, int spawnLocationIndex)
        {
            yield return new WaitForEndOfFrame();
            StartSpawningSelfEmojiAtLocationOneShot(emojiType, spawnLocationIndex);
        }

        /// <summary>
        /// Handles a local request to start or stop spawning at a location. It acts on the local
        /// spawner, records the flag, then sends the spawn message to the room even if the local
        /// spawner could not be created or found.
        /// </summary>
        private void OnSpawnSelfEmojiAtLocationEvent(SpawnSelfEmojiAtLocationEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][OnSpawnSelfEmojiAtLocationEvent] Emoji type: {theEvent.emojiType}, spawning: {theEvent.spawn}, location index: {theEvent.spawnLocationIndex}");
            if (theEvent.spawn)
            {
                CreateSelfEmojiSpawnerAtLocation(theEvent.spawnLocationIndex);
                StartSpawningSelfEmojiAtLocation(theEvent.emojiType, theEvent.spawnLocationIndex);
            }
            else
            {
                StopSpawningSelfEmojiAtLocation(theEvent.spawnLocationIndex);
            }

            if (isSelfSpawningEmojiAtLocation.ContainsKey(theEvent.spawnLocationIndex))
            {
                isSelfSpawningEmojiAtLocation[theEvent.spawnLocationIndex] = theEvent.spawn;
            }
            else
            {
                isSelfSpawningEmojiAtLocation.Add(theEvent.spawnLocationIndex, theEvent.spawn);
            }

            VRMeetingMultiplayerManager.instance.SendSpawnEmojiMessage(theEvent.spawn, theEvent.emojiType, theEvent.spawnLocationIndex);
        }

        /// <summary>
        /// Creates the spawner if needed, defers the local burst to the end of the frame, and sends
        /// the one-shot message right away.
        /// </summary>
        private void OnSpawnSelfEmojiAtLocationOneShotEvent(SpawnSelfEmojiAtLocationOneShotEvent theEvent)
        {
            Debug.Log($"[EmojiDevice][SpawnSelfEmojiAtLocationOneShotEvent] Emoji type: {theEvent.emojiType}, location index: {theEvent.spawnLocationIndex}");
            CreateSelfEmojiSpawnerAtLocation(theEvent.spawnLocationIndex);
            StartCoroutine(DelayStartSpawningSelfEmojiAtLocationOneShot(theEvent.emojiType, theEvent.spawnLocationIndex));
            VRMeetingMultiplayerManager.instance.SendSpawnEmojiOneShotMessage(theEvent.emojiType, theEvent.spawnLocationIndex);
        }

        /// <summary>
        /// Record shared by the remote hand and location maps. Its public fields are changed in
        /// place by the handlers, and it is a class, so a reference obtained from
        /// GetOtherUserEmojiStatus reflects later updates.
        /// </summary>
        public class EmojiStatus
        {
            public EmojiStatus(bool enable, EmojiType emojiType, EmojiSpawner emojiSpawner, bool isSpawning, EmojiTool emojiTool)
            {
                this.enable = enable;
                this.emojiType = emojiType;
                this.emojiSpawner = emojiSpawner;
                this.isSpawning = isSpawning;
                this.emojiTool = emojiTool;
            }

            /// <summary>
            /// Location records are created with enable set to true.
            /// </summary>
            public bool enable;
            public EmojiType emojiType;
            /// <summary>
            /// Owns the spawner GameObject; the removal methods destroy it through this reference.
            /// </summary>
            public EmojiSpawner emojiSpawner;
            public bool isSpawning;
            public EmojiTool emojiTool;
        }
    }
}
