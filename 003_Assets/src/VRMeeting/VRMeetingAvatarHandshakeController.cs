/*
 * Runs a two-party avatar handshake for a multiplayer VR meeting as a per-frame state machine
 * driven by hand collider contacts, controller button presses and network messages. Contact
 * between two same-side hand colliders moves the local player from Idle to TouchingOthersHand. The
 * first player to press grip or trigger sends TouchStart and waits, while the receiver waits for
 * its own press; once both have pressed, each side drives the partner's hand from a dummy
 * transform on its own avatar and plays gestures, effects and haptics. Releasing the button,
 * losing contact before the shake, or events such as opening the menu, teleport searching,
 * entering a safe zone or the partner leaving return the state to Idle with matching cleanup. The
 * side with the master role also broadcasts a sync message so third parties can pair the two
 * avatars' hands and gestures, and all paths share one HandshakeMatchData record and one
 * handshakeState field, so one handshake per avatar is tracked at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRAvatar;
using AvatarCreator = VRAvatar.AvatarCreator;
using VRMeeting.AvatarCollider;
using VRMeeting.Commands;
using VRMeeting.Events;
using VRMeeting.Events.Handshake;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.SafeZone;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Handshake;
using VRMeeting.Multiplayer;
using VRMeeting.UI;

namespace VRMeeting
{
    /// <summary>
    /// Attached per meeting avatar and set up through Initialize, which supplies the avatar and
    /// collider manager the other methods use. Every instance builds the two hand dummy transforms,
    /// but only the local avatar's instance creates the tip object and button commands and
    /// registers collider callbacks and event bus listeners. A remote instance therefore stays
    /// Idle, because only those registered handlers can move it out of Idle.
    /// </summary>
    public class VRMeetingAvatarHandshakeController : MonoBehaviour
    {
        /// <summary>
        /// Describes the one handshake this avatar is involved in: which of its own hand colliders
        /// is in contact, the partner's user id, and whether this side holds the master role. The
        /// whole record is passed to SendAvatarHandshakeMessage. touchUserId starts empty rather
        /// than null and is only assigned ids that were first found as keys in OtherPlayersAvatars,
        /// so the Equals calls made on it have a non-null receiver.
        /// </summary>
        [System.Serializable]
        public class HandshakeMatchData
        {
            public AvatarColliderType colliderType;
            public string touchUserId = string.Empty;
            /// <summary>
            /// Set on the side that pressed first; if both sides pressed before hearing from each
            /// other, OnHandshakeEvent keeps it only on the side whose user id compares lower.
            /// DetachHandshake and most paths back to Idle clear it.
            /// </summary>
            public bool isMaster;
        }
        /// <summary>
        /// Created once and changed in place; colliderType and touchUserId are not reset when the
        /// state returns to Idle, so they keep the last partner's values until the next contact or
        /// invite overwrites them.
        /// </summary>
        private HandshakeMatchData handshakeMatchData = new HandshakeMatchData();

        /// <summary>
        /// Progress of the local player's handshake; every transition is made by
        /// UpdateHandshakeBehavior, the collider callbacks, OnHandshakeEvent or InterruptHandshake.
        /// </summary>
        private enum HandshakeState
        {
            /// <summary>
            /// No handshake is being tracked; only in this state are wrong-hand presses reported.
            /// </summary>
            Idle,
            /// <summary>
            /// This hand is in valid contact with the partner's same-side hand and neither side has
            /// pressed yet.
            /// </summary>
            TouchingOthersHand,
            /// <summary>
            /// This side pressed first, sent TouchStart and is waiting for the partner's
            /// TouchStart.
            /// </summary>
            WaitForResponse,
            /// <summary>
            /// The partner pressed first; the invite haptic loop runs until this side presses or
            /// the invite is dropped.
            /// </summary>
            WaitForPressButton,
            /// <summary>
            /// Both sides pressed; the partner's hand follows this avatar's dummy until a button
            /// release, a TouchEnd from the partner or an interrupt.
            /// </summary>
            Handshaking
        }

        private VRMeetingAvatar selfMeetingAvatar;
        private AvatarColliderManager colliderManager;
        /// <summary>
        /// Read-only access to the dummy transforms made by InitialHandDummy; they are null until
        /// Initialize has run.
        /// </summary>
        public Transform LeftHandshakeDummyTrans => leftHandDummyTrans;
        public Transform RightHandshakeDummyTrans => rightHandDummyTrans;

        /// <summary>
        /// Debug-menu switch that makes Update simulate presses; autoMatchTimer holds the Time.time
        /// at which a simulated press fires, with 0 meaning none is scheduled.
        /// </summary>
        private bool isAutoMatch = false;
        private float autoMatchTimer = 0f;
        private HandshakeState handshakeState = HandshakeState.Idle;
        /// <summary>
        /// Handle of the running haptic loop, kept so StopControllerHapticPulse can cancel it; set
        /// back to null once stopped.
        /// </summary>
        private Coroutine controllerHapticPulseCoroutine;
        private HandshakeTip handshakeTip;
        private Transform leftHandDummyTrans;
        private Transform rightHandDummyTrans;
        /// <summary>
        /// Held state of each hand's tracked button, written by UpdateBtnPress and, in auto-match
        /// mode, by Update itself.
        /// </summary>
        private bool isLeftButtonPress = false;
        private bool isRightButtonPress = false;
        /// <summary>
        /// Set while a hand touches a partner's opposite-side hand, so that a press in Idle shows
        /// the wrong-hand notification.
        /// </summary>
        private bool isInWrongLeftHand = false;
        private bool isInWrongRightHand = false;
        /// <summary>
        /// Contact per hand, tracked independently of handshakeState, so that releasing the button
        /// after a shake can tell whether to fall back to TouchingOthersHand or to Idle.
        /// </summary>
        [SerializeField]
        private bool isTouchingLeftHand = false;
        [SerializeField]
        private bool isTouchingRightHand = false;
        /// <summary>
        /// Copied from the avatar in Initialize; when false, Initialize returns before any
        /// registrations and OnDestroy returns before undoing them.
        /// </summary>
        private bool isIsLocal = true;

        /// <summary>
        /// The same two command objects serve whichever hand is in contact; the per-hand flags
        /// below make RegisterCommand and UnregisterCommand do nothing when that hand is already in
        /// the requested state.
        /// </summary>
        private HandshakeBtnCommand triggerBtnCommand;
        private HandshakeBtnCommand gripBtnCommand;
        private bool isRegisterLeftHandCommand = false;
        private bool isRegisterRightHandCommand = false;
        /// <summary>
        /// The button that first went down on each hand and is still tracked;
        /// NOT_IMPLEMENTED_BUTTON marks that no button is tracked.
        /// </summary>
        private ButtonId lastLeftPressBtnId = ButtonId.NOT_IMPLEMENTED_BUTTON;
        private ButtonId lastRightPressBtnId = ButtonId.NOT_IMPLEMENTED_BUTTON;

        /// <summary>
        /// Each pulse is passed ControllerHapticPulseTime, and the repeating loop waits
        /// ControllerHapticPulseInterval, 0.2 seconds, between pulse starts.
        /// </summary>
        private const float ControllerHapticPulseTime = 0.1f;
        private const float ControllerHapticPulseInterval = 0.2f;
        private static string TAG = "VRMeetingAvatarHandshakeController";

        /// <summary>
        /// Falls back to UNITY when the avatar has no NewGenAvatarData; used as this side's type
        /// whenever a dummy offset is assigned.
        /// </summary>
        private AvatarCreator.AvatarType selfAvatarType;

        /// <summary>
        /// Stores the avatar and collider manager and derives the avatar type before anything else
        /// reads them. Same-side collider pairs route to OnHandTouchEvent and mixed pairs to
        /// OnWrongHandTouchEvent, so a left hand meeting a partner's right hand can only raise the
        /// wrong-hand notice and never starts a handshake.
        /// </summary>
        public void Initialize(VRMeetingAvatar vrMeetingAvatar, AvatarColliderManager colliderManager)
        {
            selfMeetingAvatar = vrMeetingAvatar;
            this.colliderManager = colliderManager;

            isIsLocal = vrMeetingAvatar.isLocal;
            if (selfMeetingAvatar.NewGenAvatarData == null)
            {
                selfAvatarType = AvatarCreator.AvatarType.UNITY;
            }
            else
            {
                selfAvatarType = selfMeetingAvatar.NewGenAvatarData.DataType;
            }
            // Dummies are built before the local check, so remote avatars get them as well.
            InitialHandDummy();

            // Remote avatars stop here with only their dummies built; no tip, commands or
            // listeners exist for them.
            if (!isIsLocal)
            {
                return;
            }
            InitialCommands();
            // The tip is created as a separate root object rather than a child of this one, which
            // is why OnDestroy destroys it explicitly.
            this.handshakeTip = new GameObject("HandshakeTip").AddComponent<HandshakeTip>();
            this.colliderManager.RegisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.LeftHandCollider, OnHandTouchEvent);
            this.colliderManager.RegisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.RightHandCollider, OnHandTouchEvent);
            this.colliderManager.RegisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.RightHandCollider, OnWrongHandTouchEvent);
            this.colliderManager.RegisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.LeftHandCollider, OnWrongHandTouchEvent);
            // Each listener added here is removed in OnDestroy, which relies on the same isIsLocal
            // check to know they exist.
            EventBus.StartListeningEvent<VRMeetingMultiplayerHandshakeEvent>(OnHandshakeEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerSyncHandshakeEvent>(OnSyncHandshakeEvent);
            EventBus.StartListeningEvent<MenuOpenEvent>(OnGenieOpen);
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<EnterSafeZoneEvent>(OnEnterSafeZoneEvent);
            // Debug menu entry keyed by the name Handshake; OnDestroy removes it by the same key.
            DebugGUIMenuManager.RegisterGUIMenuFunc("Handshake", UpdateGUIMenu);
        }

        /// <summary>
        /// Parents an empty transform to each animator hand bone at a fixed local offset, turned
        /// 180 degrees about Y, with the left offset mirroring the right one in z. Expects the
        /// avatar object to carry an Animator with humanoid hand bones. These are starting values
        /// only: HandshakeHandDummyUtils.AssignDummyOffset is applied to the dummies before every
        /// hint, effect or hand replacement.
        /// </summary>
        private void InitialHandDummy()
        {
            Animator avatarAnimator = selfMeetingAvatar.avatarObj.GetComponent<Animator>();
            var rightHand = avatarAnimator.GetBoneTransform(HumanBodyBones.RightHand);
            rightHandDummyTrans = new GameObject("R_HandshakeDummy").transform;
            rightHandDummyTrans.SetParent(rightHand);
            rightHandDummyTrans.localPosition = new Vector3(-0.1604f, 0f, -0.071f);
            rightHandDummyTrans.localEulerAngles = new Vector3(0f, 180f, 0f);

            var leftHand = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            leftHandDummyTrans = new GameObject("L_HandshakeDummy").transform;
            leftHandDummyTrans.SetParent(leftHand);
            leftHandDummyTrans.localPosition = new Vector3(-0.1604f, 0f, 0.071f);
            leftHandDummyTrans.localEulerAngles = new Vector3(0f, 180f, 0f);
        }

        /// <summary>
        /// Undoes the local-only setup from Initialize, in the same registration pairs.
        /// </summary>
        private void OnDestroy()
        {
            if (!isIsLocal)
            {
                return;
            }

            if (this.handshakeTip != null)
            {
                Destroy(this.handshakeTip.gameObject);
                this.handshakeTip = null;
            }

            // Ends the haptic loop, along with any other coroutine on this component.
            StopAllCoroutines();
            this.colliderManager.UnregisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.LeftHandCollider, OnHandTouchEvent);
            this.colliderManager.UnregisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.RightHandCollider, OnHandTouchEvent);
            this.colliderManager.UnregisterCollideEvent(AvatarColliderType.LeftHandCollider, AvatarColliderType.RightHandCollider, OnWrongHandTouchEvent);
            this.colliderManager.UnregisterCollideEvent(AvatarColliderType.RightHandCollider, AvatarColliderType.LeftHandCollider, OnWrongHandTouchEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHandshakeEvent>(OnHandshakeEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSyncHandshakeEvent>(OnSyncHandshakeEvent);
            EventBus.StopListeningEvent<MenuOpenEvent>(OnGenieOpen);
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<EnterSafeZoneEvent>(OnEnterSafeZoneEvent);
            DebugGUIMenuManager.UnregisterGUIMenuFunc("Handshake");
        }

        /// <summary>
        /// Order matters: buttons are sampled first, auto-match may then overwrite the press flags,
        /// and only then does UpdateHandshakeBehavior act on them, so a simulated press takes
        /// effect in the same frame.
        /// </summary>
        private void Update()
        {
            UpdateBtnPress(Hand.LEFT, ref this.lastLeftPressBtnId, ref this.isLeftButtonPress);
            UpdateBtnPress(Hand.RIGHT, ref this.lastRightPressBtnId, ref this.isRightButtonPress);

            // Debug auto-match: in TouchingOthersHand a press is scheduled 1 to 3 seconds ahead,
            // in WaitForPressButton 0.5 to 1.5 seconds, and in WaitForResponse and Handshaking the
            // press is held every frame so the release branches never fire. Example: first seen in
            // TouchingOthersHand at Time.time 10 with a roll of 2, the timer becomes 12, and the
            // first frame at or after 12 presses the matched hand and zeroes the timer. The timer
            // is shared, so one not yet fired when the state changes is honoured in the new state
            // instead of a fresh roll.
            if (this.isAutoMatch)
            {
                bool isMatch = false;
                switch (this.handshakeState)
                {
                    case HandshakeState.TouchingOthersHand:
                        {
                            if (this.autoMatchTimer == 0f)
                            {
                                this.autoMatchTimer = Time.time + Random.Range(1f, 3f);
                            }
                            else
                            {
                                if (Time.time >= this.autoMatchTimer)
                                {
                                    isMatch = true;
                                    this.autoMatchTimer = 0f;
                                }
                            }

                        }
                        break;
                    case HandshakeState.WaitForPressButton:
                        {
                            if (this.autoMatchTimer == 0f)
                            {
                                this.autoMatchTimer = Time.time + Random.Range(0.5f, 1.5f);
                            }
                            else
                            {
                                if (Time.time >= this.autoMatchTimer)
                                {
                                    isMatch = true;
                                    this.autoMatchTimer = 0f;
                                }
                            }
                        }
                        break;
                    case HandshakeState.WaitForResponse:
                    case HandshakeState.Handshaking:
                        isMatch = true;
                        break;
                    default:
                        break;
                }

                // The simulated flag is not cleared here; UpdateBtnPress leaves it alone while no
                // real button is tracked, so it stays set until a real press and release or the
                // debug menu clears it.
                if (isMatch)
                {
                    if (this.handshakeMatchData.colliderType == AvatarColliderType.LeftHandCollider)
                    {
                        this.isLeftButtonPress = true;
                    }
                    else if (this.handshakeMatchData.colliderType == AvatarColliderType.RightHandCollider)
                    {
                        this.isRightButtonPress = true;
                    }
                }
            }
            // Remote instances also run this, but their state stays Idle, so it makes no
            // transition for them.
            UpdateHandshakeBehavior();
            // Wrong-hand presses are reported only while no handshake is in progress.
            if (this.handshakeState == HandshakeState.Idle)
            {
                UpdateWrongHandBehavior();
            }
        }

        /// <summary>
        /// Latches onto whichever of grip or trigger goes down first on the hand, checking grip
        /// first, then follows only that button until it is released. Example: grip down sets GRIP
        /// and true; pressing trigger while grip is held changes nothing; releasing grip gives
        /// false and clears the latch even if trigger is still held, and the held trigger is not
        /// picked up because only a fresh press-down starts tracking. While nothing is tracked and
        /// nothing goes down, isBtnPress keeps its previous value.
        /// </summary>
        private void UpdateBtnPress(Hand hand, ref ButtonId pressBtnId, ref bool isBtnPress)
        {
            if (pressBtnId == ButtonId.NOT_IMPLEMENTED_BUTTON)
            {
                if (VRSystem.instance.Input.GetPressDown(ButtonId.GRIP, hand))
                {
                    pressBtnId = ButtonId.GRIP;
                    isBtnPress = true;
                    return;
                }
                else if (VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, hand))
                {
                    pressBtnId = ButtonId.TRIGGER;
                    isBtnPress = true;
                    return;
                }
            }
            else
            {
                isBtnPress = VRSystem.instance.Input.GetPress(pressBtnId, hand);
                if (!isBtnPress)
                {
                    pressBtnId = ButtonId.NOT_IMPLEMENTED_BUTTON;
                }
            }
        }

        /// <summary>
        /// Debug menu drawn through DebugGUIMenuManager. Disabling auto-match also clears both
        /// press flags, since UpdateBtnPress does not release a simulated press while no real
        /// button is tracked, and the held flag would keep a handshake going.
        /// </summary>
        private void UpdateGUIMenu()
        {
            if (this.isAutoMatch)
            {
                if (GUILayout.Button("Disable AutoMatch"))
                {
                    this.isAutoMatch = false;
                    this.isLeftButtonPress = false;
                    this.isRightButtonPress = false;
                }
            }
            else
            {
                if (GUILayout.Button("Enable AutoMatch"))
                {
                    this.isAutoMatch = true;
                }
            }
            GUILayout.Label("HandShakeState:" + this.handshakeState.ToString());
            GUILayout.Label(this.handshakeMatchData.isMaster ? "Master" : "Slave");
            GUILayout.Label("ColliderType:" + this.handshakeMatchData.colliderType.ToString());
            GUILayout.Label("TouchUserId:" + this.handshakeMatchData.touchUserId);
        }

        /// <summary>
        /// Evaluated every frame against the hand recorded in handshakeMatchData, so only that
        /// hand's button matters. Pressed in TouchingOthersHand means this side is first: it claims
        /// master, shows the waiting hint, hides that hand's controller and sends TouchStart.
        /// Pressed in WaitForPressButton means the partner already pressed, so the shake attaches
        /// at once. Held presses in other states change nothing, and if colliderType is neither
        /// hand, neither branch runs.
        /// </summary>
        private void UpdateHandshakeBehavior()
        {
            if ((this.handshakeMatchData.colliderType == AvatarColliderType.LeftHandCollider && this.isLeftButtonPress)
                || (this.handshakeMatchData.colliderType == AvatarColliderType.RightHandCollider && this.isRightButtonPress))
            {
                switch (this.handshakeState)
                {
                    case HandshakeState.TouchingOthersHand:
                        this.handshakeState = HandshakeState.WaitForResponse;
                        // Claimed before the partner answers; OnHandshakeEvent settles the case
                        // where both sides claim it.
                        this.handshakeMatchData.isMaster = true;
                        ShowHandshakeTipOnWaiting(this.handshakeMatchData.colliderType, this.handshakeMatchData.touchUserId);
                        HideControllerModel(this.handshakeMatchData.colliderType);
                        VRMeetingMultiplayerManager.instance.SendAvatarHandshakeMessage(this.handshakeMatchData, TouchState.TouchStart);
                        break;
                    case HandshakeState.WaitForPressButton:
                        // The state is set before AttachHandshake so that its haptic loop sees
                        // Handshaking and keeps running.
                        this.handshakeState = HandshakeState.Handshaking;
                        AttachHandshake();
                        // The partner, already in WaitForResponse, enters Handshaking on this
                        // message; this path does not set isMaster, so the partner normally keeps
                        // the master role.
                        VRMeetingMultiplayerManager.instance.SendAvatarHandshakeMessage(this.handshakeMatchData, TouchState.TouchStart);
                        break;
                }
            }
            else if ((this.handshakeMatchData.colliderType == AvatarColliderType.LeftHandCollider && !this.isLeftButtonPress)
                || (this.handshakeMatchData.colliderType == AvatarColliderType.RightHandCollider && !this.isRightButtonPress))
            {
                switch (this.handshakeState)
                {
                    // Checked every frame the button is up: the invite is dropped locally, without
                    // a message to the partner, once this hand is no longer touching.
                    case HandshakeState.WaitForPressButton:
                        {
                            if ((this.handshakeMatchData.colliderType == AvatarColliderType.LeftHandCollider && !this.isTouchingLeftHand)
                                 || (this.handshakeMatchData.colliderType == AvatarColliderType.RightHandCollider && !this.isTouchingRightHand))
                            {
                                this.handshakeState = HandshakeState.Idle;
                                this.handshakeMatchData.isMaster = false;
                                HideHandshakeTip(this.handshakeMatchData.colliderType);
                                ShowControllerModel(this.handshakeMatchData.colliderType);
                                UnregisterCommand(this.handshakeMatchData.colliderType);
                            }
                            break;
                        }
                    // Releasing before the partner answers withdraws the request, and the TouchEnd
                    // lets the partner leave WaitForPressButton.
                    case HandshakeState.WaitForResponse:
                        {
                            VRMeetingMultiplayerManager.instance.SendAvatarHandshakeMessage(this.handshakeMatchData, TouchState.TouchEnd);
                            this.handshakeState = HandshakeState.Idle;
                            this.handshakeMatchData.isMaster = false;
                            HideHandshakeTip(this.handshakeMatchData.colliderType);
                            ShowControllerModel(this.handshakeMatchData.colliderType);
                            UnregisterCommand(this.handshakeMatchData.colliderType);
                            break;
                        }    
                        
                    // Releasing ends the shake on both sides. If this hand is still in contact,
                    // the touch prompt, commands and a single pulse come back so another press can
                    // start over with the same recorded partner.
                    case HandshakeState.Handshaking:
                        {
                            DetachHandshake();
                            VRMeetingMultiplayerManager.instance.SendAvatarHandshakeMessage(this.handshakeMatchData, TouchState.TouchEnd);
                            if ((this.handshakeMatchData.colliderType == AvatarColliderType.LeftHandCollider && this.isTouchingLeftHand)
                                || (this.handshakeMatchData.colliderType == AvatarColliderType.RightHandCollider && this.isTouchingRightHand))
                            {
                                this.handshakeState = HandshakeState.TouchingOthersHand;
                                ShowHandshakeTipOnTouch(this.handshakeMatchData.colliderType);
                                RegisterCommand(this.handshakeMatchData.colliderType);
                                ControllerHapticPulseOnce(this.handshakeMatchData.colliderType);
                            }
                            else
                            {
                                this.handshakeState = HandshakeState.Idle;
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the wrong-hand notification once per contact: the flag is cleared after showing,
        /// and only a new TouchStart in OnWrongHandTouchEvent sets it again. The left hand is
        /// checked first, so when both qualify in one frame the right hand's flag waits for a later
        /// frame.
        /// </summary>
        private void UpdateWrongHandBehavior()
        {
            if (this.isInWrongLeftHand && this.isLeftButtonPress)
            {
                this.ShowWrongHandTip();
                this.isInWrongLeftHand = false;
            }
            else if (this.isInWrongRightHand && this.isRightButtonPress)
            {
                this.ShowWrongHandTip();
                this.isInWrongRightHand = false;
            }
        }

        /// <summary>
        /// Callback for same-side hand contact on either hand. On TouchStart, contacts with users
        /// not in OtherPlayersAvatars, or with either hand at or above its headset, are dropped
        /// without even setting the touching flag. Only an Idle controller adopts the contact as
        /// its match; a contact while busy just marks the hand as touching. On TouchEnd, a matching
        /// contact sends pending states back to Idle locally, while an active shake is left for the
        /// button release or an interrupt to end.
        /// </summary>
        private void OnHandTouchEvent(AvatarColliderType selfColliderType, string otherUserId, AvatarColliderType otherColliderType, TouchState touchState)
        {
            Debug.Log("OnHandTouchEvent selfColliderType:" + selfColliderType.ToString() + " otherUserId:" + otherUserId + " touchState:" + touchState.ToString());
            if (touchState == TouchState.TouchStart)
            {
                Dictionary<string, VRMeetingAvatar> otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
                if (!otherPlayersAvatar.ContainsKey(otherUserId))
                {
                    return;
                }
                var otherAvatar = otherPlayersAvatar[otherUserId];

                if (!IsHandAtValidPos(selfColliderType, otherAvatar, otherColliderType))
                {
                    return;
                }

                if (this.handshakeState == HandshakeState.Idle)
                {
                    this.handshakeState = HandshakeState.TouchingOthersHand;
                    this.handshakeMatchData.colliderType = selfColliderType;
                    this.handshakeMatchData.touchUserId = otherUserId;
                    ShowHandshakeTipOnTouch(this.handshakeMatchData.colliderType);
                    RegisterCommand(this.handshakeMatchData.colliderType);
                    ControllerHapticPulseOnce(this.handshakeMatchData.colliderType);
                }

                if (selfColliderType == AvatarColliderType.LeftHandCollider)
                {
                    this.isTouchingLeftHand = true;
                }
                else if (selfColliderType == AvatarColliderType.RightHandCollider)
                {
                    this.isTouchingRightHand = true;
                }
            }
            else if (touchState == TouchState.TouchEnd)
            {
                if (this.handshakeState != HandshakeState.Idle)
                {
                    if (this.CheckHandshakeMatchData(selfColliderType, otherUserId))
                    {
                        if (this.handshakeState != HandshakeState.Handshaking)
                        {
                            this.handshakeState = HandshakeState.Idle;
                            HideHandshakeTip(this.handshakeMatchData.colliderType);
                            ShowControllerModel(this.handshakeMatchData.colliderType);
                            UnregisterCommand(this.handshakeMatchData.colliderType);
                        }
                    }
                }

                // The touching flags are per hand, not per partner, so any contact ending on that
                // hand clears it.
                if (selfColliderType == AvatarColliderType.LeftHandCollider)
                {
                    this.isTouchingLeftHand = false;
                }
                else if (selfColliderType == AvatarColliderType.RightHandCollider)
                {
                    this.isTouchingRightHand = false;
                }
            }
        }

        /// <summary>
        /// Tracks mixed-side contact per hand with the same user and height checks as
        /// OnHandTouchEvent; it only raises or lowers the flags read by UpdateWrongHandBehavior and
        /// never changes handshakeState.
        /// </summary>
        private void OnWrongHandTouchEvent(AvatarColliderType selfColliderType, string otherUserId, AvatarColliderType otherColliderType, TouchState touchState)
        {
            Debug.Log("OnWrongHandTouchEvent selfColliderType:" + selfColliderType.ToString() + " otherUserId:" + otherUserId + " touchState:" + touchState.ToString());
            if (touchState == TouchState.TouchStart)
            {
                Dictionary<string, VRMeetingAvatar> otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
                if (!otherPlayersAvatar.ContainsKey(otherUserId))
                {
                    return;
                }
                var otherAvatar = otherPlayersAvatar[otherUserId];

                if (!IsHandAtValidPos(selfColliderType, otherAvatar, otherColliderType))
                {
                    return;
                }

                if (selfColliderType == AvatarColliderType.LeftHandCollider)
                {
                    if (!this.isInWrongLeftHand)
                    {
                        this.isInWrongLeftHand = true;
                    }
                }
                else if (selfColliderType == AvatarColliderType.RightHandCollider)
                {
                    if (!this.isInWrongRightHand)
                    {
                        this.isInWrongRightHand = true;
                    }
                }
            }
            else if (touchState == TouchState.TouchEnd)
            {
                if (selfColliderType == AvatarColliderType.LeftHandCollider)
                {
                    if (this.isInWrongLeftHand)
                    {
                        this.isInWrongLeftHand = false;
                    }
                }
                else if (selfColliderType == AvatarColliderType.RightHandCollider)
                {
                    if (this.isInWrongRightHand)
                    {
                        this.isInWrongRightHand = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a contact when either participating controller is at or above its owner's
        /// headset in world y. Example: headset y 1.6 with left controller y 1.65 returns false for
        /// a left-hand contact, while 1.2 passes. Collider types other than the two hands are not
        /// height-checked.
        /// </summary>
        private bool IsHandAtValidPos(AvatarColliderType selfColliderType, VRMeetingAvatar otherAvatar, AvatarColliderType otherColliderType)
        {
            if (selfColliderType == AvatarColliderType.LeftHandCollider && this.selfMeetingAvatar.leftController.position.y >= this.selfMeetingAvatar.hmd.position.y)
            {
                return false;
            }
            else if (selfColliderType == AvatarColliderType.RightHandCollider && this.selfMeetingAvatar.rightController.position.y >= this.selfMeetingAvatar.hmd.position.y)
            {
                return false;
            }

            if (otherColliderType == AvatarColliderType.LeftHandCollider && otherAvatar.leftController.position.y >= otherAvatar.hmd.position.y)
            {
                return false;
            }
            else if (otherColliderType == AvatarColliderType.RightHandCollider && otherAvatar.rightController.position.y >= otherAvatar.hmd.position.y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the partner's TouchStart and TouchEnd messages; senders missing from
        /// OtherPlayersAvatars are ignored.
        /// </summary>
        private void OnHandshakeEvent(VRMeetingMultiplayerHandshakeEvent handshakeEvent)
        {
            Debug.Log("OnHandshakeEvent senderUserId: " + handshakeEvent.senderPlayerId + " colliderType:" + handshakeEvent.colliderType.ToString() + " otherUserId:" + handshakeEvent.otherUserId + " touchState:" + handshakeEvent.touchState.ToString());

            string senderUserId = handshakeEvent.senderPlayerId;
            var otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
            if (!otherPlayersAvatar.ContainsKey(senderUserId))
            {
                return;
            }

            if (handshakeEvent.touchState == TouchState.TouchStart)
            {
                switch (this.handshakeState)
                {
                    // An invite while Idle adopts the sender's collider type and id directly, with
                    // no local contact required, and starts the invite haptic loop.
                    case HandshakeState.Idle:
                        this.handshakeMatchData.colliderType = handshakeEvent.colliderType;
                        this.handshakeMatchData.touchUserId = senderUserId;
                        // The state must be set before ShowHandshakeInviteTip starts the haptic
                        // loop, whose condition checks for WaitForPressButton; reversed, the loop
                        // would exit before its first pulse.
                        this.handshakeState = HandshakeState.WaitForPressButton;
                        ShowHandshakeInviteTip(this.handshakeMatchData.colliderType);
                        break;

                    case HandshakeState.TouchingOthersHand:
                        {
                            // Only the partner and hand already in contact can upgrade a touch
                            // into an invite.
                            if (!CheckHandshakeMatchData(handshakeEvent))
                            {
                                return;
                            }
                            this.handshakeState = HandshakeState.WaitForPressButton;
                            ShowHandshakeInviteTip(this.handshakeMatchData.colliderType);
                        }
                        break;
                    case HandshakeState.WaitForResponse:
                        {
                            if (!CheckHandshakeMatchData(handshakeEvent))
                            {
                                return;
                            }

                            this.handshakeState = HandshakeState.Handshaking;
                            // Both sides pressed. If both claimed master, the one whose user id
                            // sorts first under string.Compare keeps it. Example: self a and
                            // sender b gives a result below 0, so self stays master, while the
                            // other side computes Compare of b and a above 0 and drops it, leaving
                            // one master when both run this comparison.
                            if (this.handshakeMatchData.isMaster && handshakeEvent.isMaster)
                            {
                                this.handshakeMatchData.isMaster = string.Compare(selfMeetingAvatar.userId, senderUserId) < 0;
                            }
                            AttachHandshake();
                            // Only the master broadcasts the sync message for observers; the
                            // attach made in UpdateHandshakeBehavior sends none.
                            if (this.handshakeMatchData.isMaster)
                            {
                                VRMeetingMultiplayerManager.instance.SendAvatarSyncHandshakeMessage(this.selfMeetingAvatar.userId, this.handshakeMatchData.touchUserId, this.handshakeMatchData.colliderType, TouchState.TouchStart);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            else if (handshakeEvent.touchState == TouchState.TouchEnd)
            {
                // Only a message from the recorded partner about the recorded hand is acted on.
                // Pending states are cleaned up; an active shake is detached without replying,
                // since the partner sent this after ending it. A matching TouchEnd in Idle or
                // TouchingOthersHand, or any mismatch, is only logged.
                if (CheckHandshakeMatchData(handshakeEvent))
                {
                    switch (this.handshakeState)
                    {
                        case HandshakeState.WaitForResponse:
                        case HandshakeState.WaitForPressButton:
                            this.handshakeState = HandshakeState.Idle;
                            this.handshakeMatchData.isMaster = false;
                            HideHandshakeTip(this.handshakeMatchData.colliderType);
                            ShowControllerModel(this.handshakeMatchData.colliderType);
                            UnregisterCommand(this.handshakeMatchData.colliderType);
                            break;
                        case HandshakeState.Handshaking:
                            // Idle is set before DetachHandshake, which also makes the haptic
                            // loop's condition false.
                            this.handshakeState = HandshakeState.Idle;
                            DetachHandshake();
                            break;
                        default:
                            Debug.LogError("OnHandshakeEvent state not match!!" + "senderUserId: " + handshakeEvent.senderPlayerId + " colliderType:" + handshakeEvent.colliderType.ToString() + " otherUserId:" + handshakeEvent.otherUserId + " touchState:" + handshakeEvent.touchState.ToString());
                            break;
                    }
                }
                else
                {
                    Debug.LogError("OnHandshakeEvent not match!!" + "senderUserId: " + handshakeEvent.senderPlayerId + " colliderType:" + handshakeEvent.colliderType.ToString() + " otherUserId:" + handshakeEvent.otherUserId + " touchState:" + handshakeEvent.touchState.ToString()
                    + " handshakeState: " + this.handshakeState.ToString() + " colliderType:" + this.handshakeMatchData.colliderType.ToString() + " touchUserId:" + this.handshakeMatchData.touchUserId + " isMaster:" + this.handshakeMatchData.isMaster.ToString());
                }
            }
        }

        /// <summary>
        /// Reproduces another pair's handshake for an observer. Both ids must be in
        /// OtherPlayersAvatars. On TouchStart the slave's hand follows the master's dummy and both
        /// play the handshake gesture; on TouchEnd that replacement is removed and both gestures
        /// revert.
        /// </summary>
        private void OnSyncHandshakeEvent(VRMeetingMultiplayerSyncHandshakeEvent syncHandshakeEvent)
        {
            Debug.Log("OnSyncHandshakeEvent masterUserId: " + syncHandshakeEvent.masterUserId + " slaveUserId:" + syncHandshakeEvent.slaveUserId + " colliderType:" + syncHandshakeEvent.colliderType.ToString() + " touchState:" + syncHandshakeEvent.touchState.ToString());
            // The slave side attaches through its own handshake path, so applying the sync there
            // as well would duplicate it.
            if (this.selfMeetingAvatar.userId.Equals(syncHandshakeEvent.slaveUserId))
            {
                return;
            }

            Dictionary<string,VRMeetingAvatar> otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
            if (!otherPlayersAvatar.ContainsKey(syncHandshakeEvent.masterUserId) || !otherPlayersAvatar.ContainsKey(syncHandshakeEvent.slaveUserId))
            {
                return;
            }
            var masterPlayerAvatar = otherPlayersAvatar[syncHandshakeEvent.masterUserId];
            var slavePlayerAvatar = otherPlayersAvatar[syncHandshakeEvent.slaveUserId];

            if (syncHandshakeEvent.touchState == TouchState.TouchStart)
            {
                // The master goes in the first position, so the slave's hand is the one replaced.
                AddReplaceTransformData(masterPlayerAvatar, syncHandshakeEvent.colliderType, slavePlayerAvatar);
                masterPlayerAvatar.avatarController.SetGesture(GestureType.HANDSHAKE);
                slavePlayerAvatar.avatarController.SetGesture(GestureType.HANDSHAKE);

            }
            else if (syncHandshakeEvent.touchState == TouchState.TouchEnd)
            {
                // Removal targets the slave, the avatar that received the replacement on
                // TouchStart.
                RemoveReplaceTransformData(slavePlayerAvatar, syncHandshakeEvent.colliderType);
                masterPlayerAvatar.SetDefaultGesture();
                slavePlayerAvatar.SetDefaultGesture();
            }
        }

        /// <summary>
        /// Starting to aim a teleport abandons any handshake in progress.
        /// </summary>
        private void OnStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            InterruptHandshake();
        }

        /// <summary>
        /// Opening the menu abandons any handshake in progress.
        /// </summary>
        private void OnGenieOpen(MenuOpenEvent theEvent)
        {
            InterruptHandshake();
        }

        /// <summary>
        /// Interrupts only when the leaving user is the recorded partner. touchUserId survives a
        /// return to Idle, but a match then does nothing, since InterruptHandshake ignores Idle.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            var senderId = theEvent.user.Profile.Id;
            if (!this.handshakeMatchData.touchUserId.Equals(senderId))
            {
                return;
            }
            InterruptHandshake();
        }

        /// <summary>
        /// Entering a safe zone abandons any handshake in progress.
        /// </summary>
        private void OnEnterSafeZoneEvent(EnterSafeZoneEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnEnterSafeZoneEvent]");
            InterruptHandshake();
        }

        /// <summary>
        /// Local abort used by the event handlers. From Handshaking it detaches and sends TouchEnd
        /// so the partner detaches too; from any pending state it only restores the local tip,
        /// controller and commands, and sends no message.
        /// </summary>
        private void InterruptHandshake()
        {
            if (this.handshakeState == HandshakeState.Handshaking)
            {
                this.handshakeState = HandshakeState.Idle;
                DetachHandshake();
                VRMeetingMultiplayerManager.instance.SendAvatarHandshakeMessage(this.handshakeMatchData, TouchState.TouchEnd);
            }
            else if (this.handshakeState != HandshakeState.Idle)
            {
                this.handshakeState = HandshakeState.Idle;
                HideHandshakeTip(this.handshakeMatchData.colliderType);
                ShowControllerModel(this.handshakeMatchData.colliderType);
                UnregisterCommand(this.handshakeMatchData.colliderType);
            }
        }

        /// <summary>
        /// Checks a network event's collider type and sender against the recorded match.
        /// </summary>
        private bool CheckHandshakeMatchData(VRMeetingMultiplayerHandshakeEvent handshakeEvent)
        {
            return CheckHandshakeMatchData(handshakeEvent.colliderType, handshakeEvent.senderPlayerId);
        }
        
        /// <summary>
        /// True only when both the hand and the partner id equal the recorded ones; the same
        /// partner on the other hand does not match.
        /// </summary>
        private bool CheckHandshakeMatchData(AvatarColliderType colliderType, string userId)
        {
            return (handshakeMatchData.colliderType == colliderType
                && handshakeMatchData.touchUserId.Equals(userId));
        }

        /// <summary>
        /// Switches this side into the shake. Both controller models are hidden, a local
        /// HandshakeSyncEvent start is raised, and the tip and commands are removed before the
        /// partner lookup, so these happen even if the partner is gone. HideHandshakeTip also stops
        /// the invite haptic loop, which StartControllerHapticPulse then replaces with the
        /// handshake loop. The partner's hand follows this avatar's dummy whichever side is master.
        /// </summary>
        private void AttachHandshake()
        {
            HideAllControllerModel();
            EventBus.TriggerEvent(new HandshakeSyncEvent(handshakeMatchData.colliderType, TouchState.TouchStart));
            HideHandshakeTip(this.handshakeMatchData.colliderType);
            UnregisterCommand(this.handshakeMatchData.colliderType);
            var otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
            if (!otherPlayersAvatar.ContainsKey(this.handshakeMatchData.touchUserId))
            {
                return;
            }
            VRMeetingAvatar touchUserAvatar = otherPlayersAvatar[this.handshakeMatchData.touchUserId];

            AddReplaceTransformData(selfMeetingAvatar, this.handshakeMatchData.colliderType, touchUserAvatar);
            ShowHandshakeVfx(this.handshakeMatchData.colliderType, touchUserAvatar);

            selfMeetingAvatar.avatarController.SetGesture(GestureType.HANDSHAKE);
            touchUserAvatar.avatarController.SetGesture(GestureType.HANDSHAKE);

            StartControllerHapticPulse(this.handshakeMatchData.colliderType);
        }

        /// <summary>
        /// Undoes AttachHandshake and copes with a partner who has already left: the partner's
        /// gesture and hand replacement are reverted only while it is still listed. The master's
        /// sync end goes out before isMaster is cleared, because that flag decides whether to send
        /// it.
        /// </summary>
        private void DetachHandshake()
        {
            ShowAllControllerModel();
            EventBus.TriggerEvent(new HandshakeSyncEvent(handshakeMatchData.colliderType, TouchState.TouchEnd));

            var otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;
            VRMeetingAvatar touchUserAvatar = null;
            if (otherPlayersAvatar.ContainsKey(this.handshakeMatchData.touchUserId))
            {
                touchUserAvatar = otherPlayersAvatar[this.handshakeMatchData.touchUserId];
            }

            if (this.handshakeMatchData.isMaster)
            {
                VRMeetingMultiplayerManager.instance.SendAvatarSyncHandshakeMessage(this.selfMeetingAvatar.userId, this.handshakeMatchData.touchUserId, this.handshakeMatchData.colliderType, TouchState.TouchEnd);
            }
            this.handshakeMatchData.isMaster = false;
            HideHandshakeVfx();
            selfMeetingAvatar.SetDefaultGesture();
            if (touchUserAvatar != null)
            {
                touchUserAvatar.SetDefaultGesture();
                RemoveReplaceTransformData(touchUserAvatar, this.handshakeMatchData.colliderType);
            }
            StopControllerHapticPulse();
        }

        /// <summary>
        /// Maps a hand collider to its controller manager; any other type yields null, which each
        /// caller checks.
        /// </summary>
        private IControllerManager GetControllerManager(AvatarColliderType colliderType)
        {
            IControllerManager controllerManager = null;
            switch (colliderType)
            {
                case AvatarColliderType.LeftHandCollider:
                    {
                        controllerManager = VRSystem.instance.LeftControllerManager;
                        break;
                    }

                case AvatarColliderType.RightHandCollider:
                    {
                        controllerManager = VRSystem.instance.RightControllerManager;
                        break;
                    }
            }
            return controllerManager;
        }

        private void ShowAllControllerModel()
        {
            ShowControllerModel(AvatarColliderType.LeftHandCollider);
            ShowControllerModel(AvatarColliderType.RightHandCollider);
        }

        private void HideAllControllerModel()
        {
            HideControllerModel(AvatarColliderType.RightHandCollider);
            HideControllerModel(AvatarColliderType.LeftHandCollider);
        }

        private void ShowControllerModel(AvatarColliderType colliderType)
        {
            var controllerManager = GetControllerManager(colliderType);
            if (controllerManager != null)
            {
                controllerManager.ShowControllerModel();
            }
        }

        private void HideControllerModel(AvatarColliderType colliderType)
        {
            var controllerManager = GetControllerManager(colliderType);
            if (controllerManager != null)
            {
                controllerManager.HideControllerModel();
            }
        }

        /// <summary>
        /// Single pulse used when a contact is adopted or when a shake ends with the hand still
        /// touching.
        /// </summary>
        private void ControllerHapticPulseOnce(AvatarColliderType colliderType)
        {
            var controllerManager = GetControllerManager(colliderType);
            if (controllerManager != null)
            {
                controllerManager.HapticPulse(ControllerHapticPulseTime);
            }
        }

        /// <summary>
        /// Stops any previous loop first, so only one haptic coroutine runs and the stored handle
        /// refers to it.
        /// </summary>
        private void StartControllerHapticPulse(AvatarColliderType colliderType)
        {
            StopControllerHapticPulse();
            controllerHapticPulseCoroutine = StartCoroutine(ContinueControllerHapticPulse(colliderType));
        }

        private void StopControllerHapticPulse()
        {
            if (controllerHapticPulseCoroutine != null)
            {
                StopCoroutine(controllerHapticPulseCoroutine);
                controllerHapticPulseCoroutine = null;
            }
        }

        /// <summary>
        /// Pulses while the state is Handshaking or WaitForPressButton and ends by itself in any
        /// other state. The first pulse fires during StartCoroutine itself, then one every 0.2
        /// seconds, so callers set the state before starting the loop.
        /// </summary>
        IEnumerator ContinueControllerHapticPulse(AvatarColliderType colliderType)
        {
            var controllerManager = GetControllerManager(colliderType);
            if (controllerManager == null)
            {
                yield break;
            }
            while (this.handshakeState == HandshakeState.Handshaking || this.handshakeState == HandshakeState.WaitForPressButton)
            {
                controllerManager.HapticPulse(ControllerHapticPulseTime);
                yield return new WaitForSeconds(ControllerHapticPulseInterval);
            }
        }

        /// <summary>
        /// Enables the prompt on the touching hand; the boolean selects the right hand when true.
        /// </summary>
        private void ShowHandshakeTipOnTouch(AvatarColliderType colliderType)
        {
            var isRightHand = colliderType == AvatarColliderType.RightHandCollider;
            this.handshakeTip.SetHandshakeTipEnable(isRightHand, true);
        }

        /// <summary>
        /// Shown to the side that pressed first. Positions this avatar's and the partner's
        /// same-side dummies for the pair of avatar types, each from its own side (isSelf true for
        /// this avatar, false for the partner), then draws the hint effect between them. Returns
        /// without a hint when the partner is not listed or its entry is null.
        /// </summary>
        private void ShowHandshakeTipOnWaiting(AvatarColliderType colliderType, string otherUserId)
        {
            var isRightHand = (colliderType == AvatarColliderType.RightHandCollider);

            var otherPlayersAvatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars;

            if (!otherPlayersAvatar.ContainsKey(otherUserId))
            {
                return;
            }

            var otherAvatar = otherPlayersAvatar[otherUserId];

            if (otherAvatar == null)
            {
                return;
            }

            // A partner without NewGenAvatarData is treated as UNITY, the same default used for
            // selfAvatarType.
            AvatarCreator.AvatarType otherAvatarType;
            if (otherAvatar.NewGenAvatarData == null)
            {
                otherAvatarType = AvatarCreator.AvatarType.UNITY;
            }
            else
            {
                otherAvatarType = otherAvatar.NewGenAvatarData.DataType;
            }

            var selfDummyTrans = isRightHand ? this.rightHandDummyTrans : this.leftHandDummyTrans;
            HandshakeHandDummyUtils.AssignDummyOffset(
                selfDummyTrans,
                isRightHand,
                selfAvatarType,
                otherAvatarType,
                isSelf: true);
            var otherDummyTrans = isRightHand ? otherAvatar.RightHandshakeDummyTrans : otherAvatar.LeftHandshakeDummyTrans;
            HandshakeHandDummyUtils.AssignDummyOffset(
                otherDummyTrans,
                isRightHand,
                otherAvatarType,
                selfAvatarType,
                isSelf: false);

            this.handshakeTip.ShowHintVfxOnHand(selfDummyTrans, otherDummyTrans);
        }

        /// <summary>
        /// Clears every tip element for the hand and stops any haptic loop. It is the shared
        /// cleanup on each path back to Idle except ending a shake, and AttachHandshake relies on
        /// it to stop the invite pulses.
        /// </summary>
        private void HideHandshakeTip(AvatarColliderType colliderType)
        {
            var isRightHand = colliderType == AvatarColliderType.RightHandCollider;
            this.handshakeTip.SetHandshakeTipEnable(isRightHand, false);
            this.handshakeTip.HideOthersControllerHint(isRightHand);
            this.handshakeTip.HideHintVfx();
            this.handshakeTip.HideNotification();
            StopControllerHapticPulse();
        }

        /// <summary>
        /// Passed to ShowHandshakeVfxOnHand as the play duration of the attach effect.
        /// </summary>
        private const float HandshakeVfxPlayDuration = 2f;
        /// <summary>
        /// An invite shows no visible tip; it is signalled only by the repeating haptic loop on
        /// that hand.
        /// </summary>
        private void ShowHandshakeInviteTip(AvatarColliderType colliderType)
        {
            StartControllerHapticPulse(colliderType);
        }

        private void ShowWrongHandTip()
        {
            this.handshakeTip.ShowGrabWrongHandNotification();
        }

        /// <summary>
        /// Same dummy alignment as ShowHandshakeTipOnWaiting, but plays the handshake effect for
        /// HandshakeVfxPlayDuration instead of the hint.
        /// </summary>
        private void ShowHandshakeVfx(AvatarColliderType colliderType, VRMeetingAvatar otherAvatar)
        {
            var isRightHand = (colliderType == AvatarColliderType.RightHandCollider);

            AvatarCreator.AvatarType otherAvatarType;
            if (otherAvatar.NewGenAvatarData == null)
            {
                otherAvatarType = AvatarCreator.AvatarType.UNITY;
            }
            else
            {
                otherAvatarType = otherAvatar.NewGenAvatarData.DataType;
            }

            var selfDummyTrans = isRightHand ? this.rightHandDummyTrans : this.leftHandDummyTrans;
            HandshakeHandDummyUtils.AssignDummyOffset(
                selfDummyTrans,
                isRightHand, 
                selfAvatarType, 
                otherAvatarType, 
                isSelf: true);
            var otherDummyTrans = isRightHand ? otherAvatar.RightHandshakeDummyTrans : otherAvatar.LeftHandshakeDummyTrans;
            HandshakeHandDummyUtils.AssignDummyOffset(
                otherDummyTrans,
                isRightHand, 
                otherAvatarType, 
                selfAvatarType,
                isSelf: false);

            this.handshakeTip.ShowHandshakeVfxOnHand(selfDummyTrans, otherDummyTrans, HandshakeVfxPlayDuration);
        }

        private void HideHandshakeVfx()
        {
            this.handshakeTip.HideHandshakeVfx();
        }

        /// <summary>
        /// Makes slaveAvatar's hand on the given side follow masterAvatar's dummy on that side. The
        /// slave's avatar type is read into masterAvatarType and passed as the other type, with
        /// this controller's selfAvatarType as the own type, when the dummy offset is assigned. If
        /// the master has no dummy for that side, nothing is replaced.
        /// </summary>
        private void AddReplaceTransformData(VRMeetingAvatar masterAvatar, AvatarColliderType colliderType, VRMeetingAvatar slaveAvatar)
        {
            AvatarCreator.AvatarType masterAvatarType;
            if (slaveAvatar.NewGenAvatarData == null)
            {
                masterAvatarType = AvatarCreator.AvatarType.UNITY;
            }
            else
            {
                masterAvatarType = slaveAvatar.NewGenAvatarData.DataType;
            }

            switch (colliderType)
            {
                case AvatarColliderType.LeftHandCollider:
                    {
                        if (masterAvatar.LeftHandshakeDummyTrans != null)
                        {
                            var dummy = masterAvatar.LeftHandshakeDummyTrans;
                            HandshakeHandDummyUtils.AssignDummyOffset(
                                dummy,
                                isRightHand: false, 
                                selfAvatarType, 
                                masterAvatarType, 
                                isSelf: true);
                            slaveAvatar.AddReplaceTransformData(AvatarReplacedTransformData.ReplacedPart.LeftHand, AvatarReplacedTransformData.ReplacedMethod.ReplaceTrans, dummy);
                        }
                    }
                    break;

                case AvatarColliderType.RightHandCollider:
                    {
                        if (masterAvatar.RightHandshakeDummyTrans != null)
                        {
                            var dummy = masterAvatar.RightHandshakeDummyTrans;
                            HandshakeHandDummyUtils.AssignDummyOffset(
                                dummy,
                                isRightHand: true, 
                                selfAvatarType, 
                                masterAvatarType, 
                                isSelf: true);
                            slaveAvatar.AddReplaceTransformData(AvatarReplacedTransformData.ReplacedPart.RightHand, AvatarReplacedTransformData.ReplacedMethod.ReplaceTrans, dummy);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes only that side's replacement from the slave; the master's dummy keeps its last
        /// offset.
        /// </summary>
        private void RemoveReplaceTransformData(VRMeetingAvatar slaveAvatar, AvatarColliderType colliderType)
        {
            switch (colliderType)
            {
                case AvatarColliderType.LeftHandCollider:
                    {
                        slaveAvatar.RemoveReplaceTransformData(AvatarReplacedTransformData.ReplacedPart.LeftHand);
                    }
                    break;

                case AvatarColliderType.RightHandCollider:
                    {
                        slaveAvatar.RemoveReplaceTransformData(AvatarReplacedTransformData.ReplacedPart.RightHand);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the local controller creates these; one pair serves both hands.
        /// </summary>
        private void InitialCommands()
        {
            this.triggerBtnCommand = new HandshakeBtnCommand();
            this.gripBtnCommand = new HandshakeBtnCommand();
        }

        /// <summary>
        /// Hooks the trigger and grip commands to the hot key manager for one hand only, guarded by
        /// a per-hand flag so repeated contact does not register them twice.
        /// </summary>
        private void RegisterCommand(AvatarColliderType colliderType)
        {
            if (colliderType == AvatarColliderType.LeftHandCollider && !this.isRegisterLeftHandCommand)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(this.triggerBtnCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(this.gripBtnCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                this.isRegisterLeftHandCommand = true;
            }
            else if (colliderType == AvatarColliderType.RightHandCollider && !this.isRegisterRightHandCommand)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(this.triggerBtnCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(this.gripBtnCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                this.isRegisterRightHandCommand = true;
            }
        }

        /// <summary>
        /// Uses two independent checks; for a non-hand collider type neither applies and nothing is
        /// unregistered.
        /// </summary>
        private void UnregisterCommand(AvatarColliderType colliderType)
        {
            if (colliderType == AvatarColliderType.LeftHandCollider && this.isRegisterLeftHandCommand)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(this.triggerBtnCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(this.gripBtnCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                this.isRegisterLeftHandCommand = false;
            }
            if (colliderType == AvatarColliderType.RightHandCollider && this.isRegisterRightHandCommand)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(this.triggerBtnCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(this.gripBtnCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                this.isRegisterRightHandCommand = false;
            }
        }
    }
}
