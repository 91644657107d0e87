/*
 * Lets a VR user pick up an object with either controller, carry it as a child of that controller,
 * and throw it with the hand's measured motion on release. Awake wires the base class's press and
 * hover events to StartDragging, StopDragging and the grip-button highlight, records the spawn
 * pose and turns on velocity sampling. Each Update samples linear and angular velocity, runs the
 * idle-reset timer and chooses the hover layer by whether hand tracking is detected. While the
 * object is held, Owner holds the local user's id, and it is cleared on release. OnOwnerChanged
 * drops the local hold and disables interaction while another user owns it. Respawn, reached from
 * the timer or a ResetDraggableObjectEvent, restores the recorded pose.
 */
using CommonComponent;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events;

namespace VRMeeting.ObjectInteraction
{
    public class DraggableObject : VRInteractionBase
    {
        // Essential parameter
        #region Essential parameter
        protected InteractionHand draggingHand;
        /// <summary>
        /// Made kinematic while held, so physics does not fight the parenting, and given the throw
        /// velocity on release.
        /// </summary>
        protected Rigidbody myRigidBody;
        private Collider myCollider;
        /// <summary>
        /// Parent captured in Awake; restored on release, on respawn and when another user takes
        /// ownership.
        /// </summary>
        protected Transform originalParent;

        // Timer parameter
        protected bool doMeasureVelocity;
        /// <summary>
        /// Averaged linear velocity in world units per second, refreshed each Update while
        /// doMeasureVelocity is set; StopDragging uses it as the throw velocity.
        /// </summary>
        protected Vector3 velocity;
        protected float velocityMagnitude;
        /// <summary>
        /// Position in camera-rig local space last frame, used while dragging so that motion of the
        /// rig itself is not counted as motion of the object.
        /// </summary>
        private Vector3 previousRoomSpacePosition;
        /// <summary>
        /// World position last frame, used when not dragging or when there is no camera rig.
        /// </summary>
        private Vector3 previousPosition;
        /// <summary>
        /// Smoothed angular velocity in radians per second from MeasureSelfAngularVelocity.
        /// </summary>
        private Vector3 angularVelocity;
        private Quaternion previousRotation;
        /// <summary>
        /// Seconds the object has waited toward a reset; UpdateTimer compares it with
        /// secondsToReset.
        /// </summary>
        protected float currentTimer;
        /// <summary>
        /// Set on each grab and cleared by Respawn. Once it is set, the reset timer runs whenever
        /// no one owns the object, wherever it lies.
        /// </summary>
        protected bool isMoved;

        // Parameter from hand interaction
        protected bool isDragging;
        protected float distanceToHand = 0.2f; // How close to the hand the dragged object is pulled
        #endregion

        // Reset transform parameters
        #region Reset transform parameters
        private Vector3 originalPosition;
        /// <summary>
        /// Spawn pose in world space, taken in Awake and restored by Respawn.
        /// </summary>
        private Quaternion originalRotation;
        #endregion

        // Events callback parameters
        #region Events callback parameters
        protected UnityAction startDraggingCallback;
        protected UnityAction stopDraggingCallback;
        protected UnityAction respawnCallback;
        protected UnityAction<Collision> onImpactCallback;
        #endregion

        #region Others
        /// <summary>
        /// True while AttachTowardHandCoroutine is still pulling the object in. StopDragging then
        /// releases it with zero velocity instead of throwing it.
        /// </summary>
        private bool tooFar;
        /// <summary>
        /// Handle kept so a running pull can be stopped before a new grab or on release.
        /// </summary>
        private IEnumerator attachTowardHandCoroutine;
        #endregion

        #region Do Throw Settings
        [Header("Throwing parameters")]
        [SerializeField]
        private float velocityScale = 1.2f;
        [SerializeField]
        private float angularVelocityScale = 1.0f;
        #endregion

        #region Position Tracking
        /// <summary>
        /// Holds up to 10 recent per-frame velocity samples. Together with sumOfVelocity it gives a
        /// running mean without re-summing the queue each frame.
        /// </summary>
        private Queue<Vector3> velocityQueue = new Queue<Vector3>();
        private Vector3 sumOfVelocity = Vector3.zero;
        #endregion

        protected float density = 1.0f;

        /// <summary>
        /// Prefix of the network command string. BroadcastSound appends the speed, and
        /// OnReceiveCommand parses the part after the underscore.
        /// </summary>
        public readonly string PlaySoundPrefix = "ImpactSound_";
        /// <summary>
        /// A negative value switches the reset timer off entirely.
        /// </summary>
        protected float secondsToReset = 10f; // How many seconds until the objects position is reset

        // Getters and Setters
        #region Getters and Setters
        public bool IsDragging { get { return isDragging; } }
        public Vector3 Velocity { get => velocity; set => velocity = value; }
        public Vector3 AngularVelocity { get => angularVelocity; }
        public float Density { get => density; }

        #region Event Callback getters and setters      
        /// <summary>
        /// Switching measurement from off to on first re-snapshots the previous position and
        /// rotation, so the first sample does not include all the motion made while measurement was
        /// off.
        /// </summary>
        public virtual bool DoMeasureVelocity
        {
            set
            {
                if (!doMeasureVelocity && value == true)
                {
                    previousPosition = transform.position;
                    previousRotation = transform.rotation;
                }
                doMeasureVelocity = value;
            }
            get { return doMeasureVelocity; }
        }
        public UnityAction StartDraggingCallback
        {
            get => startDraggingCallback;
            set => startDraggingCallback = value;
        }
        public UnityAction StopDraggingCallback
        {
            get => stopDraggingCallback;
            set => stopDraggingCallback = value;
        }
        public UnityAction RespawnCallback
        {
            get => respawnCallback;
            set => respawnCallback = value;
        }
        public UnityAction<Collision> OnImpactCallback
        {
            get => onImpactCallback;
            set => onImpactCallback = value;
        }
        #endregion
        #endregion

        #region MonoBehaviour implementation

        /// <summary>
        /// Assigns new event objects to the base class's press and hover fields and subscribes this
        /// class's handlers to them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            interactionType = InteractionType.Draggable;
            myRigidBody = GetComponent<Rigidbody>();
            myCollider = GetComponent<Collider>();
            originalParent = transform.parent;

            pressDownEvent = new VRMeeting.ObjectInteraction.PressDownEvent();
            pressDownEvent.AddListener(StartDragging);
            pressUpNoMatterHoveringEvent = new VRMeeting.ObjectInteraction.PressUpEvent();
            pressUpNoMatterHoveringEvent.AddListener(StopDragging);
            everySingleHandHoverEnterEvent = new VRMeeting.ObjectInteraction.HoverEvent();
            everySingleHandHoverEnterEvent.AddListener(ShowGripButtonHighlight);
            everySingleHandHoverExitEvent = new VRMeeting.ObjectInteraction.HoverEvent();
            everySingleHandHoverExitEvent.AddListener(HideGripButtonHighlight);

            // The pose recorded here is the one Respawn returns to.
            RecordOriginalTransform();
            // Goes through the property rather than the field, so that the previous-position and
            // previous-rotation snapshots are taken before the first Update.
            DoMeasureVelocity = true;
        }

        protected virtual void OnEnable()
        {
            // Subscribed only while enabled, so a disabled object ignores global reset requests.
            EventBus.StartListeningEvent<ResetDraggableObjectEvent>(OnResetDraggableObject);
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<ResetDraggableObjectEvent>(OnResetDraggableObject);
        }

        /// <summary>
        /// Sampling runs before UpdateTimer, so the timer and any later collision in the same frame
        /// see this frame's velocity.
        /// </summary>
        protected virtual void Update()
        {
            if (doMeasureVelocity)
            {
                velocity = MeasureSelfVelocity();
                velocityMagnitude = velocity.magnitude;
                angularVelocity = MeasureSelfAngularVelocity();
            }
            UpdateTimer();

            // Re-checked every frame, so a switch between hand tracking and controllers takes
            // effect on the next frame.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                SetHoverInteractableLayer("Default");
            }
            else
            {
                SetHoverInteractableLayer("UI");
            }
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            // Uses the self-measured velocity, not the rigidbody's. Sound plays only for impacts
            // faster than 0.1 units per second while the object is not held, but the impact
            // callback runs for every collision.
            if (velocity.magnitude > 0.1f && !isDragging)
            {
                PlayImpactSound(collision, velocity.magnitude);
            }
            onImpactCallback?.Invoke(collision);
        }

        #endregion

        #region event callbacks
        private void OnResetDraggableObject(ResetDraggableObjectEvent theEvent)
        {
            Respawn();
        }
        #endregion

        /// <summary>
        /// Empty hook that subclasses fill in. It receives a null collision when the impact comes
        /// from a network command.
        /// </summary>
        protected virtual void PlayImpactSound(Collision collision, float velocityMag)
        {
        }

        #region Position Tracking and Velocity Calculation

        // Calculates the velocity of this object every frame based on delta
        /// <summary>
        /// 计算物体的速度
        /// </summary>
        private Vector3 MeasureSelfVelocity()
        {
            // Returns the mean of the last 10 or fewer per-frame velocities. While dragging, the
            // delta is taken in rig-local space and turned back into a world vector, so moving or
            // turning the rig does not add to the object's velocity. Otherwise the plain world
            // delta is used.
            Vector3 velocity = Vector3.zero;

            if (VRSystem.instance.CameraRigRoot != null)
            {
                Vector3 roomSpacePosition = VRSystem.instance.CameraRigRoot.transform.InverseTransformPoint(transform.position);
                Vector3 relativeDeltaPosition = isDragging ? roomSpacePosition - previousRoomSpacePosition : transform.position - previousPosition;

                // Copare last frame room space position with this frame room space position to get room relative velocity
                velocity = isDragging ? VRSystem.instance.CameraRigRoot.transform.TransformVector(relativeDeltaPosition) : relativeDeltaPosition;

                previousRoomSpacePosition = roomSpacePosition;
                previousPosition = transform.position;
            }
            else
            {
                velocity = transform.position - previousPosition;
                previousPosition = transform.position;
            }

            // The small epsilon keeps the division finite when deltaTime is zero. Example: a 0.02
            // unit move over a 0.01 s frame gives about 2 units per second.
            Vector3 pendingVelocity = velocity / (Time.deltaTime + 0.00001f); // Seconds per frame -> Distance per second

            // Update position tracking and total velocity
            velocityQueue.Enqueue(pendingVelocity);
            sumOfVelocity += pendingVelocity;
            // Example: the 11th sample pushes the count to 11, so the oldest is dequeued and
            // subtracted, keeping a mean of exactly 10. Early on it averages however many samples
            // exist, starting from 1, so the count is never zero here.
            if (velocityQueue.Count > 10)
            {
                Vector3 lastVelocity = velocityQueue.Dequeue();
                sumOfVelocity -= lastVelocity;
            }

            return sumOfVelocity / velocityQueue.Count;
        }

        /// <summary>
        /// 计算物体的角速度
        /// </summary>
        private Vector3 MeasureSelfAngularVelocity()
        {
            // Rotation taken from last frame's orientation to this one, expressed in world space.
            Quaternion rotationDelta = transform.rotation * Quaternion.Inverse(previousRotation);
            // The angle is 2·acos(w), and the clamp keeps acos defined when rounding pushes w past
            // ±1. Angles above π are mapped to the equivalent negative angle, e.g. 2π−0.1 becomes
            // −0.1, so the result turns the short way.
            float angularMagnitude = 2.0f * Mathf.Acos(Mathf.Clamp(rotationDelta.w, -1.0f, 1.0f));
            if (angularMagnitude > Mathf.PI)
            {
                angularMagnitude -= (2.0f * Mathf.PI);
            }

            // The vector part of the quaternion gives the rotation axis. When it is zero (no
            // rotation) the sample stays zero and normalizing is skipped.
            Vector3 pendingAngularVelocity = new Vector3(rotationDelta.x, rotationDelta.y, rotationDelta.z);
            if (pendingAngularVelocity.sqrMagnitude > 0f)
            {
                pendingAngularVelocity = angularMagnitude * pendingAngularVelocity.normalized / (Time.deltaTime + 0.00001f);
            }

            previousRotation = transform.rotation;
            // Blends 60% of the new sample with 40% of the previous result to smooth
            // frame-to-frame jitter.
            return Vector3.Lerp(angularVelocity, pendingAngularVelocity, 0.6f);
        }
        #endregion

        #region Other Functions
        /// <summary>
        /// Returns the rotation r for which start * r equals end, i.e. the change expressed in
        /// start's local frame.
        /// </summary>
        public Quaternion FromToRotation(Quaternion start, Quaternion end)
        {
            return (Quaternion.Inverse(start) * end);
        }

        public void SetKinematic(bool isKinematic)
        {
            myRigidBody.isKinematic = isKinematic;
        }

        /// <summary>
        /// True when Owner equals the local user's profile id.
        /// </summary>
        private bool IsMeOwner()
        {
            var userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            return Owner == userId;
        }
        #endregion

        #region Owner change
        /// <summary>
        /// If another user takes the object, any local hold is dropped and interaction colliders
        /// are switched off. If the owner is cleared, the colliders are switched back on. When the
        /// owner is the local user's own id, nothing changes.
        /// </summary>
        protected override void OnOwnerChanged(string owner)
        {
            Debug.Log("[DraggableObject::OnOwnerChanged] owner: " + owner);
            string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            if ((owner != myId) && !string.IsNullOrEmpty(owner))
            {
                transform.parent = originalParent;
                isDragging = false;
                // Setting None also makes a running AttachTowardHandCoroutine end at its next
                // step.
                draggingHand = InteractionHand.None;
                SetInteractionColliderEnable(false); // 一方拿起物体时，其他玩家无法拿这个物体
            }
            else if (string.IsNullOrEmpty(owner))
            {
                SetInteractionColliderEnable(true); // 物体被放下后，其他玩家可以再拿这个物体
            }
        }
        #endregion

        #region Dragging Implementation

        // Called when the player presses down on the controller trigger button while hovering over the object
        protected virtual void StartDragging(Hand hand)
        {
            // Parents the object to the pressing controller, makes it kinematic with its collider
            // off, claims ownership for the local user and starts pulling it toward the hand. A
            // Hand value other than LEFT or RIGHT leaves the parent and draggingHand as they were
            // but still runs the rest.
            Debug.Log(string.Format("[DraggableObject::StartDragging] Hand: {0}", hand));
            switch (hand)
            {
                case Hand.LEFT:
                    transform.parent = VRSystem.instance.LeftControllerManager.ControllerObj.transform; // Set the player as the parent of this game object to keep it relative to the player model
                    draggingHand = InteractionHand.LeftHand;
                    break;
                case Hand.RIGHT:
                    transform.parent = VRSystem.instance.RightControllerManager.ControllerObj.transform; // Set the player as the parent of this game object to keep it relative to the player model
                    draggingHand = InteractionHand.RightHand;
                    break;
            }
            myRigidBody.isKinematic = true; // Temporarily set kinematic to true, enable later on release
            myCollider.enabled = false; // Disable collider so the rigidbody does not consider it
            // While Owner is set, UpdateTimer holds the reset timer at zero.
            Owner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            isDragging = true;
            // Switches UpdateTimer to the branch that resets after any unowned wait, not only
            // after the object is displaced.
            isMoved = true;

            startDraggingCallback?.Invoke();
            /// 物体靠近判断
            /// 当物体距离手柄比较远时，将物体靠近手柄
            if (attachTowardHandCoroutine != null)
            {
                // Stops a pull left over from an earlier grab, so two coroutines never move the
                // object at once.
                StopCoroutine(attachTowardHandCoroutine);
            }
            // A fresh iterator is made for each grab because a finished IEnumerator cannot be
            // restarted.
            attachTowardHandCoroutine = AttachTowardHandCoroutine();
            StartCoroutine(attachTowardHandCoroutine);
        }

        // Called when the player releases the controller trigger button
        protected virtual void StopDragging(Hand hand)
        {
            // Returns early unless the local user owns the object. Otherwise it unparents the
            // object, restores physics, throws it with the scaled measured velocity and clears
            // ownership.
            Debug.Log(string.Format("[DraggableObject::StopDragging] Hand: {0}", hand));

            if (!IsMeOwner())
            {
                return;
            }

            // 有可能两个手柄按键一起按下
            if ((leftHandPressing && draggingHand == InteractionHand.LeftHand) ||
                (rightHandPressing && draggingHand == InteractionHand.RightHand))
            {
                // A press-up that arrives while the holding hand's button is still down, e.g. from
                // the other hand after both were pressed, is ignored.
                return;
            }

            if (attachTowardHandCoroutine != null)
            {
                // Ends any pull in progress. tooFar keeps its last value, which decides below
                // whether the throw velocity is applied.
                StopCoroutine(attachTowardHandCoroutine);
            }

            transform.parent = originalParent; // Object is no longer a child of the player
            myRigidBody.isKinematic = false; // Enable again to interact with gravity
            myCollider.enabled = true; // Enable again to give it mass
            /// 当物体还在被拉向手柄的时候，将速度设为0; 不用手的速度和角速度
            /// 此处解决了当物体被托向手掌过程中弹飞的问题
            if (tooFar)
            {
                myRigidBody.velocity = Vector3.zero;
                myRigidBody.angularVelocity = Vector3.zero;
            }
            else
            {
                myRigidBody.velocity = velocity * velocityScale; // Apply velocity of player's hand
                myRigidBody.angularVelocity = angularVelocity * angularVelocityScale; // Apply rotation velocity of the player's hand
            }
            // With Owner empty, UpdateTimer begins counting toward a reset.
            Owner = string.Empty;
            isDragging = false;
            stopDraggingCallback?.Invoke();
        }

        #endregion

        #region Focus Tigger Button Highlight
        /// <summary>
        /// Lights the grip button on the hovering hand's controller model. GetUserControllerModel
        /// takes true for the right hand and false for the left, and a missing model is skipped.
        /// </summary>
        private void ShowGripButtonHighlight(Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[DraggableObject::ShowGripButtonHighlight] Hand: " + hand.ToString());

            switch (hand) {
                case Hand.LEFT:
                    ControllerModel controlModelLeft = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
                    if (controlModelLeft != null)
                    {
                        controlModelLeft.SetButtonHighlightVisible(ButtonId.GRIP, true);
                    }
                    break;
                case Hand.RIGHT:
                    ControllerModel controlModelRight = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
                    if (controlModelRight != null)
                    {
                        controlModelRight.SetButtonHighlightVisible(ButtonId.GRIP, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Counterpart of ShowGripButtonHighlight that turns the same grip highlight off.
        /// </summary>
        private void HideGripButtonHighlight(Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[DraggableObject::HideGripButtonHighlight] Hand: " + hand.ToString());

            switch (hand)
            {
                case Hand.LEFT:
                    ControllerModel controlModelLeft = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
                    if (controlModelLeft != null)
                    {
                        controlModelLeft.SetButtonHighlightVisible(ButtonId.GRIP, false);
                    }
                    break;
                case Hand.RIGHT:
                    ControllerModel controlModelRight = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
                    if (controlModelRight != null)
                    {
                        controlModelRight.SetButtonHighlightVisible(ButtonId.GRIP, false);
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Pulls the dragged object toward the dragging hand until it is within distanceToHand
        /// </summary>
        private IEnumerator AttachTowardHandCoroutine()
        {
            // Each frame moves the object 20% of the way toward the hand's current position until
            // it is within distanceToHand. It then places the object exactly distanceToHand from
            // the hand. Example: starting 1.0 away from a still hand, the gap goes 0.8, 0.64,
            // 0.512 and drops under 0.2 after 8 frames (about 0.168).
            Vector3 objectPos = transform.position;
            Vector3 handPos = draggingHand == InteractionHand.LeftHand?
                VRSystem.instance.LeftControllerManager.ControllerObj.transform.position : VRSystem.instance.RightControllerManager.ControllerObj.transform.position; 
            // If the object is already within range, the loop is skipped and only the final
            // placement runs, which pushes a closer object out to the distanceToHand radius.
            tooFar = Vector3.Distance(objectPos, handPos) > distanceToHand;
            while (tooFar)
            {
                if (draggingHand == InteractionHand.None)
                {
                    // Exits when ownership passed to another user or Respawn cleared the hand,
                    // skipping the final placement.
                    yield break;
                }
                objectPos = transform.position;
                handPos = draggingHand == InteractionHand.LeftHand ?
                    VRSystem.instance.LeftControllerManager.ControllerObj.transform.position : VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                transform.position = Vector3.Lerp(objectPos, handPos, 0.2f);
                tooFar = Vector3.Distance(transform.position, handPos) > distanceToHand;
                yield return null;
            }
            handPos = draggingHand == InteractionHand.LeftHand ?
                VRSystem.instance.LeftControllerManager.ControllerObj.transform.position : VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            // Places the object on a sphere of radius distanceToHand around the hand, along the
            // hand-to-object line. An object sitting exactly on the hand has a zero direction and
            // stays there.
            transform.position = handPos + (transform.position - handPos).normalized * distanceToHand;
        }

        #region Reset Implementation

        /// <summary>
        /// Save this trasform's position and rotation to restore later on
        /// </summary>
        private void RecordOriginalTransform()
        {
            // Stored in world space; Respawn reparents to originalParent before applying it.
            originalPosition = transform.position;
            originalRotation = transform.rotation;
        }

        // Update the timer to monitor if the dragged object should be reset if left stationary for longer than "secondsToReset"
        private void UpdateTimer()
        {
            // If the "seconds till reset" is set below 0, do not reset the object
            if (secondsToReset < 0)
            {
                return;
            }

            // A grabbed object resets after secondsToReset of being unowned, wherever it lies. An
            // object that was never grabbed resets only while unowned and more than 0.5 units from
            // its spawn point, e.g. after being knocked away. With the default of 10, the reset
            // happens once 10 seconds have accumulated.
            if (isMoved)
            {
                if (string.IsNullOrEmpty(Owner))
                {
                    // Count up while nobody holds the moved object
                    currentTimer += Time.deltaTime;
                    if (currentTimer >= secondsToReset)
                    {
                        currentTimer = 0f;
                        Respawn();
                    }
                }
                else
                {
                    // Any owner holds the timer at zero, so a held object never resets.
                    currentTimer = 0f;
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Owner) && Vector3.Distance(transform.position, originalPosition) > 0.5f)
                {
                    currentTimer += Time.deltaTime;
                    if (currentTimer >= secondsToReset)
                    {
                        currentTimer = 0f;
                        Respawn();
                    }
                }
                else
                {
                    // An ungrabbed object within 0.5 of its spawn point, or one that is owned,
                    // restarts the count.
                    currentTimer = 0f;
                }
            }
        }

        /// <summary>
        /// Revert this transforms position and rotation
        /// </summary>
        public virtual void Respawn()
        {
            // Reparents first, so the world pose below is applied under the original parent. It
            // then zeroes both the rigidbody's velocities and the measured ones, and clears the
            // grab flags so that the timer returns to its never-grabbed branch.
            transform.parent = originalParent;
            transform.position = originalPosition;
            transform.rotation = originalRotation;

            myRigidBody.velocity = Vector3.zero;
            myRigidBody.angularVelocity = Vector3.zero;
            velocity = Vector3.zero;
            velocityMagnitude = 0;
            angularVelocity = Vector3.zero;

            isMoved = false;
            isDragging = false;
            draggingHand = InteractionHand.None;

            respawnCallback?.Invoke();
        }
        #endregion

        #region sound effects

        protected void BroadcastSound()
        {
            // Produces e.g. "ImpactSound_1.23": the speed with two decimals in invariant culture,
            // so every receiver parses it the same way. The hand argument is always RIGHT.
            string command = PlaySoundPrefix + velocity.magnitude.ToString("n2", CultureInfo.InvariantCulture);
            interactEventCallback?.Invoke(command, Hand.RIGHT);
        }

        public override void OnReceiveCommand(string commandOwner, string commandString, object value)
        {
            if (commandString.Contains(PlaySoundPrefix))
            {
                // Split('_')[1] picks the number because the prefix has exactly one underscore, at
                // its end.
                float velocityMagnitude = float.Parse(commandString.Split('_')[1], CultureInfo.InvariantCulture);
                PlayImpactSound(null, velocityMagnitude);
            }
        }
        #endregion
    }
}
