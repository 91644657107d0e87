/*
 * Runs an avatar's pose state machine and adds corrections to the IK solve. Init builds the helper
 * controllers and a set of replacement input transforms, and converts the left-hand pose recorded
 * by RecordHandToPelvisTransform into a controller pose relative to the pelvis. It then wires
 * closures into the update events of the input modifier, limb mapping and IK solver, and creates
 * and enters the pose states. The closures keep per-limb locals of their own and read shared
 * members (curState, the serialized toggles, isForceFeetStickOntoGround) on every call, so changes
 * to those take effect on the next update. RecordHandToPelvisTransform must run before Init, and
 * InitHandPositionAdjuster after it, because Init assigns ik.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Animations;
using VRAvatar.State;

namespace VRAvatar
{
    /// <summary>
    /// Pose states are MonoBehaviours added to this GameObject and stored in the base class's
    /// states array, indexed by the integer value of AvatarPoseState; curState is the one currently
    /// active.
    /// </summary>
    public class VRAvatarPoseModifier : BaseStateManager
    {
        /// <summary>
        /// Collaborators assigned in Init; avatarController and animator are also assigned by
        /// RecordHandToPelvisTransform, which can run earlier.
        /// </summary>
        private VRAvatarController avatarController;
        private VRAvatarIK ik;
        private Animator animator;
        private VRAvatarAnimationController animationController;
        private VRAvatarTalkingAnimationController talkingController;
        private VRAvatarGestureController gestureController;
        private ArmPoseAbnormalDetector armPoseAbnormalDetector;
        private VRAvatarChairContainer chairContainer;

        /// <summary>
        /// Parentless scene object created in Init to hold the three target transforms; OnDestroy
        /// destroys it, taking its children with it.
        /// </summary>
        private Transform targetInputTransformsRoot;
        /// <summary>
        /// Holds the HMD and controller transforms under targetInputTransformsRoot, each created at
        /// zero local position and identity rotation.
        /// </summary>
        private InputTransforms targetInputTransforms;

        /// <summary>
        /// Hips bone cached by Init; SetLeftHandFreezedPosition turns the stored pelvis-relative
        /// controller pose back into world space with it.
        /// </summary>
        private Transform pelvisBone;
        /// <summary>
        /// Left controller pose in pelvis space, derived in Init from the recorded hand pose and
        /// the avatar's hand-to-anchor offset; the position is already multiplied by the avatar's
        /// local scale.
        /// </summary>
        private Vector3 leftControllerToPelvisPos;
        private Quaternion leftControllerToPelvisRot;
        /// <summary>
        /// Left hand bone pose in pelvis space, captured by RecordHandToPelvisTransform from the
        /// animator's pose at that moment; Init reads these two values.
        /// </summary>
        private Vector3 leftHandToPelvisPos;
        private Quaternion leftHandToPelvisRot;

        /// <summary>
        /// Init replaces this with a new four-key curve, so any value set in the Inspector is
        /// overwritten.
        /// </summary>
        [SerializeField] private AnimationCurve headHeightCurve;
        [SerializeField] private float moveBackFactorStand;
        [SerializeField] private float moveBackFactorCrouch;
        /// <summary>
        /// Multiplied by the bind-pose arm length to get the distance from the upper arm at which
        /// the mapped hand is pulled back; with 1 the hand can reach exactly the full arm length.
        /// </summary>
        [SerializeField] private float stretchLimitFactor = 1f;
        /// <summary>
        /// Multiplied by the arm length to get the distance at which the wrist swing limit drops to
        /// zero; it must differ from stretchLimitFactor because InitHandPositionAdjuster divides by
        /// their difference.
        /// </summary>
        [SerializeField] private float lockWristFactor = 1.2f;
        /// <summary>
        /// Checked on every IK post-update in each arm-constraint closure; when false the blend
        /// bookkeeping still runs but no bone is rotated.
        /// </summary>
        [SerializeField] private bool isEnableBodyTriggerColliderDetection = true;
        /// <summary>
        /// Read only once, inside InitBodyTrigger, so changing these two later does not add or
        /// remove an arm's constraint closure.
        /// </summary>
        [SerializeField] private bool isRightHandConstrainEnabled = true;
        [SerializeField] private bool isLeftHandConstrainEnabled = true;
        /// <summary>
        /// These five toggles are read on every IK post-update, so each sampling point on the arm
        /// can be switched at runtime.
        /// </summary>
        [SerializeField] private bool isUpperMidArmConstrainApplied = true;
        [SerializeField] private bool isForeMidArmConstrainApplied = true;
        [SerializeField] private bool isForeThreeQuatersArmConstrainApplied = true;
        [SerializeField] private bool isHandConstrainApplied = true;
        [SerializeField] private bool isPalmConstrainApplied = true;
        /// <summary>
        /// Passed through to EllipticalCylinder.ClosestPointOnSurface for every cylinder push
        /// except the lateral chest clamp.
        /// </summary>
        [SerializeField] private bool isZAlwaysPositive = true;
        /// <summary>
        /// When true, the lower arm is turned toward the hand target between the upper-arm and
        /// forearm pushes, unless the avatar controller forces that hand to idle.
        /// </summary>
        [SerializeField] private bool isForceToReachTarget = true;
        [SerializeField] private bool applyLimitFactor = true;
        /// <summary>
        /// Band, in degrees, of the hand's elevation relative to the HMD over which the outward
        /// pitch push ramps from 0 to full strength.
        /// </summary>
        [SerializeField] private float pitchFactorStartAngle = 50;
        [SerializeField] private float pitchFactorReachAngle = 75;
        /// <summary>
        /// Fractions of the arm length: below the first the pitch push is suppressed, above the
        /// second it is not damped, and it ramps linearly in between.
        /// </summary>
        [SerializeField] private float pitchFactorFadeStartLength = 0.5f;
        [SerializeField] private float pitchFactorFadeReachLength = 0.6f;
        /// <summary>
        /// Read on every IK post-update; false skips the wrist rotation limit for that hand
        /// entirely.
        /// </summary>
        [SerializeField] private bool applyLeftHandLimit = true;
        [SerializeField] private bool applyRightHandLimit = true;

        public bool IsApplyLeftHandLimit
        {
            get { return applyLeftHandLimit; }
            set { applyLeftHandLimit = value; }
        }

        public bool IsApplyRightHandLimit
        {
            get { return applyRightHandLimit; }
            set { applyRightHandLimit = value; }
        }

        /// <summary>
        /// Invoked by SetState(AvatarPoseState) with the requested state before the base class
        /// switches states.
        /// </summary>
        private Action<AvatarPoseState> onAvatarPoseStateChangedListeners;
        /// <summary>
        /// Set at the start of OnDestroy so that code run during the final ExitState can see the
        /// component is being torn down.
        /// </summary>
        private bool isOnDestroy;
        /// <summary>
        /// When true, the foot adjuster moves toes and heels back to their recorded heights even
        /// when they are above them.
        /// </summary>
        private bool isForceFeetStickOntoGround;

        #region Getter & Setter

        public VRAvatarController AvatarController => avatarController;

        public VRAvatarIK IK => ik;

        public VRAvatarAnimationController AnimationController => animationController;

        public VRAvatarTalkingAnimationController TalkingAnimationController => talkingController;

        public VRAvatarGestureController GestureController => gestureController;

        public ArmPoseAbnormalDetector PoseAbnormalDetector => armPoseAbnormalDetector;

        public VRAvatarChairContainer ChairContainer => chairContainer;

        public InputTransforms TargetInputTransforms => targetInputTransforms;

        public bool IsFixSitPoseHeight => !avatarController.IsLocal;

        public bool IsOnDestroy => isOnDestroy;

        /// <summary>
        /// The setter combines the assigned delegate into the field with +=, so assigning adds
        /// listeners instead of replacing them.
        /// </summary>
        public Action<AvatarPoseState> OnAvatarPoseStateChangedListeners
        {
            get => onAvatarPoseStateChangedListeners;
            set => onAvatarPoseStateChangedListeners += value;
        }

        /// <summary>
        /// HandMode.Right maps to LeftHandFreezeState; Both and every other mode map to FreeState.
        /// </summary>
        public AvatarPoseState DefaultState
        {
            get
            {
                switch (avatarController.HandMode)
                {
                    case HandMode.Both:
                        return AvatarPoseState.FreeState;
                    case HandMode.Right:
                        return AvatarPoseState.LeftHandFreezeState;
                    default:
                        return AvatarPoseState.FreeState;
                }
            }
        }

        public AnimationCurve HeadHeightCurve => headHeightCurve;
        public float MoveBackFactorStand => moveBackFactorStand;
        public float MoveBackFactorCrouch => moveBackFactorCrouch;
        public bool IsForceFeetStickOntoGround { get => isForceFeetStickOntoGround; set => isForceFeetStickOntoGround = value; }

        /// <summary>
        /// Returns 0 when there is no current state or the current state is not a
        /// VRAvatarBasePoseState.
        /// </summary>
        public float StateLerpProgress
        {
            get
            {
                if (curState == null)
                {
                    return 0;
                }

                VRAvatarBasePoseState state = curState as VRAvatarBasePoseState;
                if (state == null)
                {
                    return 0;
                }

                return state.LerpProgress;
            }
        }

        #endregion

        #region BaseStateManager

        /// <summary>
        /// Adds a new component for each of the seven states on every call, so it is meant to run
        /// once; each state gets the manager and its own index, which matches its AvatarPoseState
        /// value.
        /// </summary>
        public override void InitStates()
        {
            states = new BaseState[7];
            states[(int) AvatarPoseState.FreeState] = gameObject.AddComponent<VRAvatarFreePoseState>();
            states[(int) AvatarPoseState.StandIdleState] = gameObject.AddComponent<VRAvatarStandIdlePoseState>();
            states[(int) AvatarPoseState.LeftHandFreezeState] = gameObject.AddComponent<VRAvatarLeftHandFreezeState>();
            states[(int) AvatarPoseState.SitState] = gameObject.AddComponent<VRAvatarSitPoseState>();
            states[(int) AvatarPoseState.SitIdleState] = gameObject.AddComponent<VRAvatarSitIdlePoseState>();
            states[(int) AvatarPoseState.StandHandIKState] = gameObject.AddComponent<VRAvatarStandHandIKState>();
            states[(int) AvatarPoseState.SitHandIKState] = gameObject.AddComponent<VRAvatarSitHandIKState>();

            for (int i = 0; i < states.Length; i++)
            {
                states[i].Init(this, i);
            }
        }

        #endregion

        #region IK
        
        /// <summary>
        /// Stores the left hand's position and rotation in hips space from the animator's current
        /// pose; Init later rebuilds the hand pose from these relative to the live hips.
        /// </summary>
        public void RecordHandToPelvisTransform(VRAvatarController avatarController,Animator animator)
        {
            this.avatarController = avatarController;
            this.animator = animator;
        
            Transform pelvisBone = animator.GetBoneTransform(HumanBodyBones.Hips);
            Transform leftHandBone = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            leftHandToPelvisPos = pelvisBone.InverseTransformPoint(leftHandBone.position);
            leftHandToPelvisRot = Quaternion.Inverse(pelvisBone.rotation) * leftHandBone.rotation;
        }
        
        /// <summary>
        /// Needs ik, which Init assigns, because each arm's wrist limit closure subscribes to
        /// ik.solver.OnPostUpdate.
        /// </summary>
        public void InitHandPositionAdjuster()
        {
            InitHandPositionAdjuster(avatarController.LeftHand, HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, ik.solver.leftArm);
            InitHandPositionAdjuster(avatarController.RightHand, HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, ik.solver.rightArm);
        }
        /// <summary>
        /// Sets up everything in order: helper controllers, target transforms, the frozen
        /// left-controller offset, the optional head-tilt and body-trigger hooks, the foot
        /// adjusters and finally the states. The states come last because SetState enters one
        /// immediately.
        /// </summary>
        public void Init(VRAvatarController avatarController, VRAvatarIK ik, Animator animator)
        {
            this.avatarController = avatarController;
            this.ik = ik;
            this.animator = animator;

            // Keys run from (-1, -0.07) through (-0.8, -0.04) and (-0.3, 0) to (1, 0); this
            // replaces the serialized curve every time Init runs.
            headHeightCurve = new AnimationCurve();
            headHeightCurve.AddKey(new Keyframe(-1, -0.07f, 0, 0.1f));
            headHeightCurve.AddKey(new Keyframe(-0.8f, -0.04f, 0.2f, 0.08f));
            headHeightCurve.AddKey(new Keyframe(-0.3f, 0, 0.08f, 0));
            headHeightCurve.AddKey(new Keyframe(1, 0, 0, 0));

            // The talking and gesture controllers receive the animation controller, so it has to
            // be constructed first.
            animationController = new VRAvatarAnimationController(animator);
            talkingController = new VRAvatarTalkingAnimationController(animationController, avatarController);
            gestureController = new VRAvatarGestureController(animator, animationController);
            armPoseAbnormalDetector = new ArmPoseAbnormalDetector();
            chairContainer = new VRAvatarChairContainer(avatarController, this);

            // Created with a null parent, so the root sits at the scene root at the world origin.
            targetInputTransformsRoot = CreateTransform(avatarController.name + " Target Input Transforms", null);
            targetInputTransforms = CreateInputTransforms(targetInputTransformsRoot);

            // Rebuilds the left hand's world pose from the hips-relative pose captured by
            // RecordHandToPelvisTransform.
            pelvisBone = animator.GetBoneTransform(HumanBodyBones.Hips);
            Vector3 targetLeftHandPosition = pelvisBone.position + pelvisBone.rotation * leftHandToPelvisPos;
            Quaternion targetLeftHandRotation = pelvisBone.rotation * leftHandToPelvisRot;
            Vector3 scale = avatarController.gameObject.transform.localScale;
            // Removes the hand-to-anchor offset from the rebuilt hand pose to get where the
            // controller would be, then stores that point in hips space.
            leftControllerToPelvisPos = pelvisBone.InverseTransformPoint(targetLeftHandPosition + targetLeftHandRotation *
                                        Quaternion.Inverse(avatarController.AvatarData.LeftHandToAnchorRotation) *
                                        -avatarController.AvatarData.LeftHandToAnchorPosition);
            leftControllerToPelvisRot = Quaternion.Inverse(pelvisBone.rotation) * targetLeftHandRotation *
                                        Quaternion.Inverse(avatarController.AvatarData.LeftHandToAnchorRotation);
            // Multiplies the offset component by component by the avatar's local scale; with scale
            // (2, 2, 2) an offset of (0.1, 0, 0.2) becomes (0.2, 0, 0.4).
            leftControllerToPelvisPos = new Vector3(leftControllerToPelvisPos.x * scale.x, leftControllerToPelvisPos.y * scale.y, leftControllerToPelvisPos.z * scale.z); 
            if (avatarController.ShouldLockHeadTilt)
            {
                InitHeadTiltLocker();
            }

            // Body cylinders and arm pushes are only set up for non-local avatars, or for local
            // ones when body collision detection is forced.
            if (!avatarController.IsLocal || avatarController.IsForcedBodyCollisionDetection)
            {
                InitBodyTrigger();
            }

            // Both feet get a pre-solve adjuster that keeps toes and heels from sinking below
            // their heights at init time.
            InitFootPostionAdjuster(HumanBodyBones.LeftFoot, HumanBodyBones.LeftToes, ik.solver.leftLeg);
            InitFootPostionAdjuster(HumanBodyBones.RightFoot, HumanBodyBones.RightToes, ik.solver.rightLeg);
            
            // States are created only after all hooks exist; the arm-constraint closures cast
            // curState, so a state must be active before the IK solver first fires.
            InitStates();
            SetState(DefaultState);
        }

        #endregion

        #region Public Functions
        
        /// <summary>
        /// Enters whichever state DefaultState picks from the avatar's current HandMode.
        /// </summary>
        public void SetDefaultState()
        {
            SetState(DefaultState);
        }

        public void SetStandIdleState()
        {
            SetState(AvatarPoseState.StandIdleState);
        }

        public void SetSitIdleState()
        {
            SetState(AvatarPoseState.SitIdleState);
        }

        public void SetSitState()
        {
            SetState(AvatarPoseState.SitState);
        }

        public void SetStandHandIKState()
        {
            SetState(AvatarPoseState.StandHandIKState);
        }

        public void SetSitHandIKState()
        {
            SetState(AvatarPoseState.SitHandIKState);
        }

        /// <summary>
        /// Undefined enum values are logged and ignored, and listeners are not told. Listeners
        /// receive the requested state before the integer overload of the base class runs.
        /// </summary>
        public void SetState(AvatarPoseState state)
        {
            if (!Enum.IsDefined(typeof(AvatarPoseState), state))
            {
                Debug.LogError($"AvatarPoseState {state.ToString()} is not defined.");
                return;
            }

            if (onAvatarPoseStateChangedListeners != null)
            {
                onAvatarPoseStateChangedListeners.Invoke(state);
            }

            SetState((int)state);
        }

        /// <summary>
        /// Platform motion is passed on only while SitState is active; in any other state it is
        /// dropped.
        /// </summary>
        public void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
            if (GetCurStateId() == (int) AvatarPoseState.SitState)
            {
                (curState as VRAvatarSitPoseState).AddPlatformMotion(deltaPosition, deltaRotation, platformPivot);
            }
        }

        #endregion

        /// <summary>
        /// Runs the teardown in order: flag first, then destroy the target transforms, then exit
        /// the current state, then release the chair container if Init created one.
        /// </summary>
        void OnDestroy()
        {
            isOnDestroy = true;
            if (targetInputTransformsRoot != null)
            {
                Destroy(targetInputTransformsRoot.gameObject);
            }

            if (curState != null)
            {
                curState.ExitState();
            }

            chairContainer?.Deinitialize();
        }

        #region Replace Input Transforms Functions

        /// <summary>
        /// The three children are created directly under parent with zero local pose.
        /// </summary>
        private InputTransforms CreateInputTransforms(Transform parent)
        {
            return new InputTransforms()
            {
                hmd = CreateTransform("HMD", parent),
                leftController = CreateTransform("Left Controller", parent),
                rightController = CreateTransform("Right Controller", parent),
            };
        }

        /// <summary>
        /// With a null parent the new object sits at the scene root, so zero local position and
        /// identity rotation put it at the world origin.
        /// </summary>
        private Transform CreateTransform(string name, Transform parent)
        {
            Transform t = new GameObject(name).transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            return t;
        }

        #endregion
        
        public struct InputTransforms
        {
            public Transform hmd;
            public Transform leftController;
            public Transform rightController;
        }

        #region Replace Transforms

        /// <summary>
        /// Clears the replace flag on all three replaced inputs so the original HMD and controller
        /// transforms are used again.
        /// </summary>
        public void RestoreOriginTransforms()
        {
            avatarController.InputModifier.ReplacedHmd.IsReplaceInput = false;
            avatarController.InputModifier.ReplacedLeftController.IsReplaceInput = false;
            avatarController.InputModifier.ReplacedRightController.IsReplaceInput = false;
        }

        /// <summary>
        /// Sets the replace flag on all three replaced inputs.
        /// </summary>
        public void ReplaceTransforms()
        {
            avatarController.InputModifier.ReplacedHmd.IsReplaceInput = true;
            avatarController.InputModifier.ReplacedLeftController.IsReplaceInput = true;
            avatarController.InputModifier.ReplacedRightController.IsReplaceInput = true;
        }

        /// <summary>
        /// Replaces only the left controller and restores the HMD and right controller.
        /// </summary>
        public void ReplaceLeftHandTransform()
        {
            avatarController.InputModifier.ReplacedHmd.IsReplaceInput = false;
            avatarController.InputModifier.ReplacedLeftController.IsReplaceInput = true;
            avatarController.InputModifier.ReplacedRightController.IsReplaceInput = false;
        }

        /// <summary>
        /// Puts the replaced left controller at the pose recorded in Init, relative to the current
        /// hips, so the frozen hand follows the body; this needs Init to have set pelvisBone.
        /// </summary>
        public void SetLeftHandFreezedPosition()
        {
            avatarController.ReplacedLeftController.position = pelvisBone.TransformPoint(leftControllerToPelvisPos); 
            avatarController.ReplacedLeftController.rotation = pelvisBone.rotation * leftControllerToPelvisRot;
        }

        #endregion

        /// <summary>
        /// Only changes the flag the arm-constraint closures check each frame; it does not add or
        /// remove the cylinders or the closures.
        /// </summary>
        public void EnableOrDisableArmConstraint(bool enable)
        {
            isEnableBodyTriggerColliderDetection = enable;
        }

        /// <summary>
        /// Hooks a clamp onto the input modifier's post-update that limits the modified HMD's X
        /// Euler angle. Unity reports that angle in [0, 360), so the range (270, 340] stands for
        /// -90 to -20 degrees.
        /// </summary>
        private void InitHeadTiltLocker()
        {
            InputModifier inputModifier = avatarController.InputModifier;
            inputModifier.OnPostUpdate += () =>
            {
                Vector3 hmdEulerAngles = avatarController.ModifiedHmd.rotation.eulerAngles;
                float headPitch = hmdEulerAngles.x;

                // Angles in (270, 340] are set to 340, so 300 becomes 340 while 20 or 350 stay as
                // they are; Y and Z are kept when the rotation is rebuilt.
                if (headPitch > 270 && headPitch <= 340)
                {
                    headPitch = 340;
                }

                avatarController.ModifiedHmd.rotation = Quaternion.Euler(headPitch, hmdEulerAngles.y, hmdEulerAngles.z);
            };
            
        }
       
        private GameObject UpperMidArmConstrainVis;
        private GameObject MidArmConstrainVis;
       
        private GameObject ForeThreeQuatersArmConstrainVis;
        private GameObject HandConstrainVis;
        /// <summary>
        /// Adds elliptical cylinders to the head, pelvis and four leg bones, collected in one list,
        /// and a separate chest cylinder. The arm closures then push arm points out of all of them.
        /// The chest cylinder is kept out of the list because the upper arm treats it with a
        /// one-sided lateral clamp instead of the surface projection.
        /// </summary>
        private void InitBodyTrigger()
        {
            List<EllipticalCylinder> listOfCylinder = new List<EllipticalCylinder>();
            EllipticalCylinder cylinderStomach = null;

            Transform headBone = animator.GetBoneTransform(HumanBodyBones.Head);
            Transform neckBone = animator.GetBoneTransform(HumanBodyBones.Neck);
            Transform chestBone = animator.GetBoneTransform(HumanBodyBones.Chest);
            Transform spineBone = animator.GetBoneTransform(HumanBodyBones.Spine);
            Transform pelvisBone = animator.GetBoneTransform(HumanBodyBones.Hips);
            Transform leftUpperLegBone = animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
            Transform rightUpperLegBone = animator.GetBoneTransform(HumanBodyBones.RightUpperLeg);
            Transform leftLowerLegBone = animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
            Transform rightLowerLegBone = animator.GetBoneTransform(HumanBodyBones.RightLowerLeg);
            Transform leftFootBone = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
            Transform rightFootBone = animator.GetBoneTransform(HumanBodyBones.RightFoot);
            Transform leftUpperArmBone = animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            Transform rightUpperArmBone = animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
            // The avatar type read from this component picks the chest and pelvis radii below.
            AvatarCreator.AvatarBase avatarBase = avatarController.gameObject.GetComponent<AvatarCreator.AvatarBase>();
            if (neckBone != null)
            {
                // Head cylinder radius is fixed at 0.1; the height is 2.4 times the head-to-neck
                // distance, so 0.1 m gives 0.24.
                EllipticalCylinder cylinderHead = headBone.gameObject.AddComponent<EllipticalCylinder>();
                cylinderHead.A = 0.1f;
                cylinderHead.B = 0.1f;
                cylinderHead.Height = 2.4f * Vector3.Distance(headBone.position, neckBone.position);
                // Axis choice, used for every cylinder: the largest component of the child offset
                // decides. x picks a Y axis, y picks an X axis, z picks a Z axis, and a negative
                // component gives the positive axis. For (0, 0.1, 0.01) y dominates and is
                // positive, giving NegativeXAxis. If two components tie for largest, none of the
                // three branches runs and AxisDirection keeps its previous value.
                Vector3 dir = headBone.localPosition;
                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y) && Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
                {
                    cylinderHead.AxisDirection =
                        dir.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
                }

                if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x) && Mathf.Abs(dir.y) > Mathf.Abs(dir.z))
                {
                    cylinderHead.AxisDirection =
                        dir.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
                }

                if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x) && Mathf.Abs(dir.z) > Mathf.Abs(dir.y))
                {
                    cylinderHead.AxisDirection =
                        dir.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
                }

                listOfCylinder.Add(cylinderHead);
            }

            if (neckBone != null && chestBone != null)
            {
                // Built only when both neck and chest exist; otherwise cylinderStomach stays null
                // and every push against it returns at once.
                cylinderStomach = chestBone.gameObject.AddComponent<EllipticalCylinder>();

                // Cartoon types take half the shoulder width with a floor of 0.13, so a 0.3 m
                // width gives A = 0.15.
                if (avatarBase.Type == AvatarCreator.AvatarType.CartoonFullBodyVrm || avatarBase.Type == AvatarCreator.AvatarType.Cartoon2Vrm)
                {
                    if (leftUpperArmBone != null && rightUpperArmBone != null)
                    {
                        float shoulderWidth =
                            Vector3.Distance(leftUpperArmBone.position, rightUpperArmBone.position);
                        cylinderStomach.A = Mathf.Max(0.13f, shoulderWidth * 0.5f);
                        cylinderStomach.B = 0.15f;
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] Cartoonish shoulder width: {shoulderWidth}, A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                    }
                    else
                    {
                        cylinderStomach.A = 0.13f;
                        cylinderStomach.B = 0.15f;
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] Cartoonish default value: A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                    }
                }
                else if (avatarBase.Type == AvatarCreator.AvatarType.Vrm || avatarBase.Type == AvatarCreator.AvatarType.NftVrm)
                {
                    if (leftUpperArmBone != null && rightUpperArmBone != null)
                    {
                        float shoulderWidth =
                            Vector3.Distance(leftUpperArmBone.position, rightUpperArmBone.position);
                        // VRM types keep half the shoulder width within [0.1, 0.18], so 0.4 m
                        // gives 0.2, which is capped to 0.18.
                        cylinderStomach.A = Mathf.Max(0.1f, shoulderWidth * 0.5f);
                        cylinderStomach.A = Mathf.Min(0.18f, cylinderStomach.A);
                        cylinderStomach.B = 0.15f;
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] VRM shoulder width: {shoulderWidth}, A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                    }
                    else
                    {
                        cylinderStomach.A = 0.15f;
                        cylinderStomach.B = 0.15f;
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] VRM default value: A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                    }
                }
                else
                {
                    if (leftUpperArmBone != null && rightUpperArmBone != null)
                    {
                        float shoulderWidth =
                            Vector3.Distance(leftUpperArmBone.position, rightUpperArmBone.position);
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] Realistic shoulder width: {shoulderWidth}, A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                        // All other types only floor half the shoulder width at 0.05 and use B =
                        // 0.16.
                        cylinderStomach.A = Mathf.Max(0.05f, shoulderWidth * 0.5f);
                        cylinderStomach.B = 0.16f;
                    }
                    else
                    {
                        cylinderStomach.A = 0.15f;
                        cylinderStomach.B = 0.15f;
                        Debug.Log($"[VRAvatarPoseModifier::InitBodyTrigger] Realistic default value: A: {cylinderStomach.A}, B: {cylinderStomach.B}");
                    }
                }

                // Height is 1.5 times the neck-to-hips distance; the axis comes from the neck
                // bone's local position.
                cylinderStomach.Height = 1.5f * Vector3.Distance(neckBone.position, pelvisBone.position);
                Vector3 dir = neckBone.localPosition;
                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y) && Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
                {
                    cylinderStomach.AxisDirection =
                        dir.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
                }

                if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x) && Mathf.Abs(dir.y) > Mathf.Abs(dir.z))
                {
                    cylinderStomach.AxisDirection =
                        dir.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
                }

                if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x) && Mathf.Abs(dir.z) > Mathf.Abs(dir.y))
                {
                    cylinderStomach.AxisDirection =
                        dir.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
                }
            }

            // The pelvis radius depends on the avatar type; the height is the hips-to-spine
            // distance with a floor of 0.2, so 0.12 m becomes 0.2.
            if (pelvisBone != null && spineBone != null)
            {
                EllipticalCylinder cylinderPelvis = pelvisBone.gameObject.AddComponent<EllipticalCylinder>();

                if (avatarBase.Type == AvatarCreator.AvatarType.CartoonFullBodyVrm || avatarBase.Type == AvatarCreator.AvatarType.Cartoon2Vrm)
                {
                    cylinderPelvis.A = 0.165f;
                    cylinderPelvis.B = 0.165f;
                }
                else if (avatarBase.Type == AvatarCreator.AvatarType.Vrm || avatarBase.Type == AvatarCreator.AvatarType.NftVrm)
                {
                    cylinderPelvis.A = 0.14f;
                    cylinderPelvis.B = 0.14f;
                }
                else
                {
                    cylinderPelvis.A = 0.01f;
                    cylinderPelvis.B = 0.01f;
                }

                cylinderPelvis.Height =
                    Mathf.Max(0.2f,
                        Vector3.Distance(pelvisBone.position, spineBone.position));
                Vector3 dir = spineBone.localPosition;
                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y) && Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
                {
                    cylinderPelvis.AxisDirection =
                        dir.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
                }

                if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x) && Mathf.Abs(dir.y) > Mathf.Abs(dir.z))
                {
                    cylinderPelvis.AxisDirection =
                        dir.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
                }

                if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x) && Mathf.Abs(dir.z) > Mathf.Abs(dir.y))
                {
                    cylinderPelvis.AxisDirection =
                        dir.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
                }

                listOfCylinder.Add(cylinderPelvis);
            }


            // Leg cylinders take their axis from the child joint in the parent bone's own space,
            // not from the child's localPosition. Each is shifted by -0.2 along its axis.
            EllipticalCylinder cylinderLeftUpperLeg = leftUpperLegBone.gameObject.AddComponent<EllipticalCylinder>();
            cylinderLeftUpperLeg.A = 0.1f;
            cylinderLeftUpperLeg.B = 0.1f;
            cylinderLeftUpperLeg.Height = Vector3.Distance(leftUpperLegBone.position, leftLowerLegBone.position);
            var dirLeftUpperLeg = leftUpperLegBone.InverseTransformPoint(leftLowerLegBone.position);
            if (Mathf.Abs(dirLeftUpperLeg.x) > Mathf.Abs(dirLeftUpperLeg.y) && Mathf.Abs(dirLeftUpperLeg.x) > Mathf.Abs(dirLeftUpperLeg.z))
            {
                cylinderLeftUpperLeg.AxisDirection =
                    dirLeftUpperLeg.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
            }
            if (Mathf.Abs(dirLeftUpperLeg.y) > Mathf.Abs(dirLeftUpperLeg.x) && Mathf.Abs(dirLeftUpperLeg.y) > Mathf.Abs(dirLeftUpperLeg.z))
            {
                cylinderLeftUpperLeg.AxisDirection =
                    dirLeftUpperLeg.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
            }
            if (Mathf.Abs(dirLeftUpperLeg.z) > Mathf.Abs(dirLeftUpperLeg.x) && Mathf.Abs(dirLeftUpperLeg.z) > Mathf.Abs(dirLeftUpperLeg.y))
            {
                cylinderLeftUpperLeg.AxisDirection =
                    dirLeftUpperLeg.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
            }
            cylinderLeftUpperLeg.ShiftAlongDirection = -0.2f;
            listOfCylinder.Add(cylinderLeftUpperLeg);

            EllipticalCylinder cylinderRightUpperLeg = rightUpperLegBone.gameObject.AddComponent<EllipticalCylinder>();
            cylinderRightUpperLeg.A = 0.1f;
            cylinderRightUpperLeg.B = 0.1f;
            cylinderRightUpperLeg.Height = Vector3.Distance(rightUpperLegBone.position, rightLowerLegBone.position);
            var dirRightUpperLeg = rightUpperLegBone.InverseTransformPoint(rightLowerLegBone.position);
            if (Mathf.Abs(dirRightUpperLeg.x) > Mathf.Abs(dirRightUpperLeg.y) && Mathf.Abs(dirRightUpperLeg.x) > Mathf.Abs(dirRightUpperLeg.z))
            {
                cylinderRightUpperLeg.AxisDirection =
                    dirRightUpperLeg.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
            }
            if (Mathf.Abs(dirRightUpperLeg.y) > Mathf.Abs(dirRightUpperLeg.x) && Mathf.Abs(dirRightUpperLeg.y) > Mathf.Abs(dirRightUpperLeg.z))
            {
                cylinderRightUpperLeg.AxisDirection =
                    dirRightUpperLeg.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
            }
            if (Mathf.Abs(dirRightUpperLeg.z) > Mathf.Abs(dirRightUpperLeg.x) && Mathf.Abs(dirRightUpperLeg.z) > Mathf.Abs(dirRightUpperLeg.y))
            {
                cylinderRightUpperLeg.AxisDirection =
                    dirRightUpperLeg.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
            }
            cylinderRightUpperLeg.ShiftAlongDirection = -0.2f;
            listOfCylinder.Add(cylinderRightUpperLeg);

            // Lower legs use a smaller 0.08 radius and span from knee to foot.
            EllipticalCylinder cylinderLeftLowerLeg = leftLowerLegBone.gameObject.AddComponent<EllipticalCylinder>();
            cylinderLeftLowerLeg.A = 0.08f;
            cylinderLeftLowerLeg.B = 0.08f;
            cylinderLeftLowerLeg.Height = Vector3.Distance(leftFootBone.position, leftLowerLegBone.position);
            var dirLeftLowerLeg = leftLowerLegBone.InverseTransformPoint(leftFootBone.position);
            if (Mathf.Abs(dirLeftLowerLeg.x) > Mathf.Abs(dirLeftLowerLeg.y) && Mathf.Abs(dirLeftLowerLeg.x) > Mathf.Abs(dirLeftLowerLeg.z))
            {
                cylinderLeftLowerLeg.AxisDirection =
                    dirLeftLowerLeg.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
            }
            if (Mathf.Abs(dirLeftLowerLeg.y) > Mathf.Abs(dirLeftLowerLeg.x) && Mathf.Abs(dirLeftLowerLeg.y) > Mathf.Abs(dirLeftLowerLeg.z))
            {
                cylinderLeftLowerLeg.AxisDirection =
                    dirLeftLowerLeg.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
            }
            if (Mathf.Abs(dirLeftLowerLeg.z) > Mathf.Abs(dirLeftLowerLeg.x) && Mathf.Abs(dirLeftLowerLeg.z) > Mathf.Abs(dirLeftLowerLeg.y))
            {
                cylinderLeftLowerLeg.AxisDirection =
                    dirLeftLowerLeg.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
            }
            cylinderLeftLowerLeg.ShiftAlongDirection = -0.2f;
            listOfCylinder.Add(cylinderLeftLowerLeg);

            EllipticalCylinder cylinderRightLowerLeg = rightLowerLegBone.gameObject.AddComponent<EllipticalCylinder>();
            cylinderRightLowerLeg.A = 0.08f;
            cylinderRightLowerLeg.B = 0.08f;
            cylinderRightLowerLeg.Height = Vector3.Distance(rightFootBone.position, rightLowerLegBone.position);
            var dirRightLowerLeg = rightLowerLegBone.InverseTransformPoint(rightFootBone.position);
            if (Mathf.Abs(dirRightLowerLeg.x) > Mathf.Abs(dirRightLowerLeg.y) && Mathf.Abs(dirRightLowerLeg.x) > Mathf.Abs(dirRightLowerLeg.z))
            {
                cylinderRightLowerLeg.AxisDirection =
                    dirRightLowerLeg.x < 0 ? EllipticalCylinder.Direction.YAxis : EllipticalCylinder.Direction.NegativeYAxis;
            }
            if (Mathf.Abs(dirRightLowerLeg.y) > Mathf.Abs(dirRightLowerLeg.x) && Mathf.Abs(dirRightLowerLeg.y) > Mathf.Abs(dirRightLowerLeg.z))
            {
                cylinderRightLowerLeg.AxisDirection =
                    dirRightLowerLeg.y < 0 ? EllipticalCylinder.Direction.XAxis : EllipticalCylinder.Direction.NegativeXAxis;
            }
            if (Mathf.Abs(dirRightLowerLeg.z) > Mathf.Abs(dirRightLowerLeg.x) && Mathf.Abs(dirRightLowerLeg.z) > Mathf.Abs(dirRightLowerLeg.y))
            {
                cylinderRightLowerLeg.AxisDirection =
                    dirRightLowerLeg.z < 0 ? EllipticalCylinder.Direction.ZAxis : EllipticalCylinder.Direction.NegativeZAxis;
            }
            cylinderRightLowerLeg.ShiftAlongDirection = -0.2f;
            listOfCylinder.Add(cylinderRightLowerLeg);

            // The chest cylinder is passed separately from the list, so it can be null while the
            // others exist.
            if (isRightHandConstrainEnabled)
            {
                ApplyArmConstrains(HumanBodyBones.RightShoulder, HumanBodyBones.RightUpperArm,
                    HumanBodyBones.RightLowerArm,
                    HumanBodyBones.RightHand, HumanBodyBones.RightMiddleDistal, avatarController.RightHand,
                    listOfCylinder, cylinderStomach);
            }

            if (isLeftHandConstrainEnabled)
            {
                ApplyArmConstrains(HumanBodyBones.LeftShoulder, HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm,
                    HumanBodyBones.LeftHand, HumanBodyBones.LeftMiddleDistal, avatarController.LeftHand,
                    listOfCylinder, cylinderStomach);
            }
        }

        /// <summary>
        /// Subscribes a closure to the IK solver's post-update that rotates the upper arm, then the
        /// lower arm, so sampled arm points leave the body cylinders. The timestamps and blend
        /// weight live in this call, so each arm keeps its own copies.
        /// </summary>
        private void ApplyArmConstrains(HumanBodyBones shoulder, HumanBodyBones upperArm, HumanBodyBones lowerArm,
            HumanBodyBones hand, HumanBodyBones middleDistal, Transform handTarget,
            List<EllipticalCylinder> cylinders, EllipticalCylinder cylinderChest)
        {
            Transform lowerArmBone = animator.GetBoneTransform(lowerArm);
            Transform upperArmBone = animator.GetBoneTransform(upperArm);
            Transform shoulderBone = animator.GetBoneTransform(shoulder);
            Transform handBone = animator.GetBoneTransform(hand);
            Transform middleDistalBone = animator.GetBoneTransform(middleDistal);

            float availableTimeStamp = 0;
            float unavailableTimeStamp = 0;
            // The weight fades over lerpTime seconds of real time whenever the current state turns
            // this arm's constraint on or off.
            float blendWeight = 1; // 0 is not applied, 1 is applied
            float maxBlendWeight = 1;
            float lerpTime = 0.075f;
            
            ik.solver.OnPostUpdate += () =>
            {
                VRAvatarBasePoseState state = curState as VRAvatarBasePoseState;
                if (hand == HumanBodyBones.LeftHand && !state.IsApplyLeftArmConstraint
                    || hand == HumanBodyBones.RightHand && !state.IsApplyRightArmConstraint)
                {
                    // While disabled, availableTimeStamp follows the clock and
                    // unavailableTimeStamp stays at the last enabled frame, so the weight falls
                    // from 1 to 0; 0.03 s after disabling it is 1 - 0.03 / 0.075 = 0.6. Enabling
                    // mirrors this and ramps back up.
                    availableTimeStamp = Time.realtimeSinceStartup;
                    blendWeight = 1.0f - Mathf.Clamp01((Time.realtimeSinceStartup - unavailableTimeStamp) / lerpTime);
                }
                else
                {
                    unavailableTimeStamp = Time.realtimeSinceStartup;
                    blendWeight = Mathf.Clamp01((Time.realtimeSinceStartup - availableTimeStamp) / lerpTime);
                }
                
                // At zero weight every Slerp would be a no-op, so the closure returns early.
                if (blendWeight == 0)
                {
                    return;
                }

                if (!isEnableBodyTriggerColliderDetection)
                {
                    return;
                }
                
                // Apply Upper Arm
                if (isUpperMidArmConstrainApplied)
                {
                    // The upper arm's midpoint gets a one-sided lateral clamp against the chest
                    // and a surface projection against every other cylinder. Each call rotates
                    // upperArmBone, and bone positions are read again at each call, so later
                    // pushes see the earlier results.
                    MoveOutofCylinderXDirection(blendWeight * maxBlendWeight, (lowerArmBone.position + upperArmBone.position) / 2f, upperArmBone, cylinderChest, hand, true);
                    
                    foreach (EllipticalCylinder cylinder in cylinders)
                    {
                        MoveOutofCylinder(blendWeight * maxBlendWeight, (lowerArmBone.position + upperArmBone.position) / 2f, upperArmBone, cylinder, isZAlwaysPositive);
                    }
                }
                // Turns the lower arm so the hand bone points at the hand target again after the
                // upper arm was rotated; only the direction changes, not the distance.
                if (isForceToReachTarget)
                {
                    if (hand == HumanBodyBones.LeftHand && !avatarController.IsForceLeftHandToIdle)
                    {
                        MoveToReachTarget(blendWeight, handTarget.position, handBone.position, lowerArmBone);
                    }
                    else if (hand == HumanBodyBones.RightHand && !avatarController.IsForceRightHandToIdle)
                    {
                        MoveToReachTarget(blendWeight, handTarget.position, handBone.position, lowerArmBone);
                    }
                }
                // The forearm is sampled at its midpoint, at three quarters toward the hand, at
                // the hand and at the palm midpoint. Each sample rotates lowerArmBone, which moves
                // every point further down the arm.
                if (isForeMidArmConstrainApplied)
                {
                    MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position + lowerArmBone.position) / 2f, lowerArmBone, cylinderChest, isZAlwaysPositive);
                    foreach (EllipticalCylinder cylinder in cylinders)
                    {
                        MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position + lowerArmBone.position) / 2f, lowerArmBone, cylinder, isZAlwaysPositive);
                    }
                }

                if (isForeThreeQuatersArmConstrainApplied)
                {
                    MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position * 3 / 4f + lowerArmBone.position * 1 / 4f), lowerArmBone,
                        cylinderChest, isZAlwaysPositive);
                    foreach (EllipticalCylinder cylinder in cylinders)
                    {
                        MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position * 3 / 4f + lowerArmBone.position * 1 / 4f),
                            lowerArmBone, cylinder, isZAlwaysPositive);
                    }
                }

                // Apply fore arm
                if (isHandConstrainApplied)
                {
                    MoveOutofCylinder(blendWeight * maxBlendWeight, handBone.position, lowerArmBone, cylinderChest, isZAlwaysPositive);
                    foreach (EllipticalCylinder cylinder in cylinders)
                    {
                        MoveOutofCylinder(blendWeight * maxBlendWeight, handBone.position, lowerArmBone, cylinder, isZAlwaysPositive);
                    }
                }

                // Apply palm
                if (isPalmConstrainApplied && middleDistalBone != null)
                {
                    MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position + middleDistalBone.position) / 2f, lowerArmBone, cylinderChest, isZAlwaysPositive);
                    foreach (EllipticalCylinder cylinder in cylinders)
                    {
                        MoveOutofCylinder(blendWeight * maxBlendWeight, (handBone.position + middleDistalBone.position) / 2f, lowerArmBone, cylinder, isZAlwaysPositive);
                    }
                }
            };
        }

        /// <summary>
        /// The chest clamp works as a half-space, not a containment test. It forces the point's
        /// lateral coordinate to at least A toward the hand's side, wherever the point lies along
        /// the other axes. Example with YAxis for the right hand: local x 0.05 with A 0.15 becomes
        /// 0.15, and x 0.3 is left alone.
        /// </summary>
        private void MoveOutofCylinderXDirection(float blendWeight, Vector3 targetToMoveOut, Transform parent,
            EllipticalCylinder cylinder, HumanBodyBones handBone, bool forChest, bool vis = false, Transform visTrans = null)
        {
            if (cylinder == null)
            {
                return;
            }

            Vector3 cameraPosition = targetToMoveOut;
            Vector3 localCameraPosition = cylinder.transform.InverseTransformPoint(cameraPosition);

            // With forChest false the point is not changed, so the rotation below is the identity.
            if (forChest)
            {
                if (handBone == HumanBodyBones.LeftHand)
                {
                    switch (cylinder.AxisDirection)
                    {
                        case EllipticalCylinder.Direction.YAxis:
                        case EllipticalCylinder.Direction.NegativeYAxis:
                            if (localCameraPosition.x > -cylinder.A) localCameraPosition.x = -cylinder.A;
                            break;
                        case EllipticalCylinder.Direction.XAxis:
                        case EllipticalCylinder.Direction.NegativeXAxis:
                            if (localCameraPosition.z < cylinder.A) localCameraPosition.z = cylinder.A;
                            break;
                        case EllipticalCylinder.Direction.ZAxis:
                        case EllipticalCylinder.Direction.NegativeZAxis:
                            if (localCameraPosition.y > -cylinder.A) localCameraPosition.y = -cylinder.A;
                            break;
                    }
                }
                else if (handBone == HumanBodyBones.RightHand)
                {
                    switch (cylinder.AxisDirection)
                    {
                        case EllipticalCylinder.Direction.YAxis:
                        case EllipticalCylinder.Direction.NegativeYAxis:
                            if (localCameraPosition.x < cylinder.A) localCameraPosition.x = cylinder.A;
                            break;
                        case EllipticalCylinder.Direction.XAxis:
                        case EllipticalCylinder.Direction.NegativeXAxis:
                            if (localCameraPosition.z > -cylinder.A) localCameraPosition.z = -cylinder.A;
                            break;
                        case EllipticalCylinder.Direction.ZAxis:
                        case EllipticalCylinder.Direction.NegativeZAxis:
                            if (localCameraPosition.y < cylinder.A) localCameraPosition.y = cylinder.A;
                            break;
                    }
                }

            }

            cameraPosition = cylinder.transform.TransformPoint(localCameraPosition);
            // Both points are expressed in the parent's own space, so right-multiplying the local
            // rotation by the from-to rotation swings the parent until the point lines up with the
            // target direction. The point moves on a sphere around the joint, so its distance from
            // the joint does not change.
            Vector3 originP = parent.InverseTransformPoint(targetToMoveOut);
            Vector3 targetP = parent.InverseTransformPoint(cameraPosition);
            Quaternion rotationFix = Quaternion.FromToRotation(originP, targetP);
            Quaternion rotationTarget = parent.localRotation * rotationFix;
            parent.localRotation = Quaternion.Slerp(parent.localRotation, rotationTarget, blendWeight);
            if (vis)
            {
                visTrans.position = cameraPosition;
            }
        }

        /// <summary>
        /// Uses the same swing as the lateral clamp, but with the target from
        /// MapTansformOnCylinderSimple; points outside the cylinder map to themselves and give no
        /// rotation.
        /// </summary>
        private void MoveOutofCylinder(float blendWeight, Vector3 targetToMoveOut, Transform parent, EllipticalCylinder cylinder, bool zAlwaysPositive, bool vis = false, Transform visTrans = null)
        {
            if (cylinder == null)
            {
                return;
            }
            
            Vector3 cameraPosition = MapTansformOnCylinderSimple(targetToMoveOut, cylinder, zAlwaysPositive);

            Vector3 originP = parent.InverseTransformPoint(targetToMoveOut);      
            Vector3 targetP = parent.InverseTransformPoint(cameraPosition);
            Quaternion rotationFix = Quaternion.FromToRotation(originP, targetP);
            Quaternion rotationTarget = parent.localRotation * rotationFix;
            parent.localRotation = Quaternion.Slerp(parent.localRotation, rotationTarget, blendWeight);
            if (vis)
            {
                visTrans.position = cameraPosition;
            }
        }

        /// <summary>
        /// Rotates parent about its pivot so the direction to currentTarget lines up with the
        /// direction to targetToReach, scaled by blendWeight; how far the hand lies from the joint
        /// is unchanged.
        /// </summary>
        private void MoveToReachTarget(float blendWeight, Vector3 targetToReach, Vector3 currentTarget, Transform parent)
        {
            Vector3 target = parent.InverseTransformPoint(targetToReach);      
            Vector3 origin = parent.InverseTransformPoint(currentTarget);
            Quaternion rotationFix = Quaternion.FromToRotation(origin, target);
            Quaternion rotationTarget = parent.localRotation * rotationFix;
            parent.localRotation = Quaternion.Slerp(parent.localRotation, rotationTarget, blendWeight);
        }

        // if inPosition is within the cylinder, return nearest point on its surface
        // if inPosition is out of the cylinder, no change
        private Vector3 MapTansformOnCylinderSimple(Vector3 inPosition, EllipticalCylinder cylinder, bool zAlwaysPositive)
        {
            // The 1.005 factor and the zAlwaysPositive flag are passed unchanged to
            // EllipticalCylinder.ClosestPointOnSurface.
            bool containment = cylinder.Contains(inPosition);
            if (containment)
            {
                return cylinder.ClosestPointOnSurface(inPosition, 1.005f, zAlwaysPositive);
            }

            return inPosition;
        }

        /// <summary>
        /// Adds two closures for one arm: one on the limb-mapping post-update that reshapes the
        /// mapped hand target, and one on the IK post-update that limits wrist swing. They share
        /// upperArmToHandDistance, so the wrist closure uses whatever the limb closure last stored.
        /// Arm lengths are taken once from the pose at call time.
        /// </summary>
        private void InitHandPositionAdjuster(Transform mappedHand, HumanBodyBones upperArm, HumanBodyBones lowerArm, HumanBodyBones hand, IKSolverVR.Arm armSolver)
        {
            Transform upperArmBone = animator.GetBoneTransform(upperArm);
            Transform lowerArmBone = animator.GetBoneTransform(lowerArm);
            Transform handBone = animator.GetBoneTransform(hand);
            float upperLength = Vector3.Distance(upperArmBone.position, lowerArmBone.position);
            float lowerLength = Vector3.Distance(lowerArmBone.position, handBone.position);
            float fullArmLength = upperLength + lowerLength;
            // The limit component is disabled so Unity never runs it by itself; it acts only when
            // the IK closure calls Apply. The twist limit is 75 when the hand hangs directly from
            // the lower arm, otherwise 90.
            RotationLimitAngle rotationLimit = handBone.gameObject.AddComponent<RotationLimitAngle>();
            rotationLimit.enabled = false;
            rotationLimit.limit = 45f;
            rotationLimit.twistLimit = handBone.parent == lowerArmBone ? 75f : 90f;
            float limit = rotationLimit.limit;

            float stretchLimit = fullArmLength * stretchLimitFactor;
            float peak = stretchLimit;
            float lockWristRatio = fullArmLength * lockWristFactor;
            // Linear map from hand distance to swing limit, 45 at peak and 0 at lockWristRatio.
            // With arm length 0.6 and factors 1 and 1.2: slope = 45 / (0.6 - 0.72) = -375 and
            // intercept = 270, so a distance of 0.66 gives 22.5 and 0.72 or more gives 0.
            float slope = limit / (peak - lockWristRatio);
            float intercept = -lockWristRatio * slope;

            float upperArmToHandDistance = 0;
            LimbsMapping limbsMapping = avatarController.LimbsMapping;
            limbsMapping.OnPostUpdate += () =>
            {
                Transform hmd = avatarController.OriginHmd;
                Vector3 relative = mappedHand.transform.position - hmd.position;
                // Only the HMD's rotation is applied, so the offset is expressed in head
                // orientation without scale.
                Vector3 localRelative = hmd.transform.worldToLocalMatrix.rotation * relative;
                float dis = localRelative.magnitude;
                // The hand's elevation above or below the head's horizontal plane, as an absolute
                // value in degrees.
                float ang = Mathf.Abs(Mathf.Asin(localRelative.y / dis) * Mathf.Rad2Deg);
                float limitFactor = 0;

                if (applyLimitFactor)
                {
                    // Ramp from start to reach angle: with 50 and 75, an elevation of 62.5 gives
                    // 0.5. When applyLimitFactor is false the factor stays 0 and the pitch lerp
                    // below changes nothing.
                    if (ang > pitchFactorStartAngle && ang <= pitchFactorReachAngle)
                    {
                        limitFactor = (ang - pitchFactorStartAngle) / (pitchFactorReachAngle - pitchFactorStartAngle);
                    }
                    else if (ang > pitchFactorReachAngle)
                    {
                        limitFactor = 1;
                    }
                    else
                    {
                        limitFactor = 0;
                    }
                }

                limitFactor = Mathf.Clamp01(limitFactor);

                Vector3 mappedHandToUpperArmDistance = mappedHand.position - upperArmBone.position;
                // This distance is measured before the stretch clamp, so the wrist ramp can see
                // distances above stretchLimit.
                upperArmToHandDistance = mappedHandToUpperArmDistance.magnitude;
                
                // Pulls the hand back along the same direction to stretchLimit: with stretchLimit
                // 0.6 and a distance of 0.75, the factor 0.8 puts it at 0.6.
                if (upperArmToHandDistance > stretchLimit)
                {
                    float stretchFactor = stretchLimit / upperArmToHandDistance;
                    mappedHand.transform.position = upperArmBone.position + stretchFactor * mappedHandToUpperArmDistance;
                }

                if (ang > pitchFactorStartAngle)
                {
                    // Close hands damp the pitch push: with arm length 0.6 and the defaults,
                    // distances up to 0.30 give 0, 0.33 gives 0.5, and 0.36 or more leaves it
                    // undamped.
                    if (upperArmToHandDistance < pitchFactorFadeReachLength * fullArmLength)
                    {
                        float distFactor = (upperArmToHandDistance - pitchFactorFadeStartLength * fullArmLength) / 
                                           (pitchFactorFadeReachLength * fullArmLength - pitchFactorFadeStartLength * fullArmLength);
                        limitFactor *= Mathf.Clamp01(distFactor);
                    }
                    
                    // pitchFactor
                    mappedHand.transform.position = Vector3.Lerp(mappedHand.transform.position, 
                        upperArmBone.position + mappedHandToUpperArmDistance.normalized * fullArmLength, limitFactor);
                }
            };

            // Runs after each IK solve. The arm's IK rotation weight blends the limit from 180,
            // which leaves the wrist free, toward the distance ramp clamped to [0, limit]; at
            // weight 1 and distance 0.66 in the example above the swing limit is 22.5 degrees.
            ik.solver.OnPostUpdate += () =>
            {
                bool applyLimit = true;
                float apply = 0.0f;
                if (hand == HumanBodyBones.LeftHand)
                {
                    apply = ik.solver.leftArm.rotationWeight;
                    applyLimit = applyLeftHandLimit;
                }
                else if (hand == HumanBodyBones.RightHand)
                {
                    apply = ik.solver.rightArm.rotationWeight;
                    applyLimit = applyRightHandLimit;
                }
                if (!applyLimit)
                {
                    return;
                }
                // The axis is read from the arm solver on every call, so it follows any change to
                // the solver's wrist-to-palm axis.
                rotationLimit.axis = armSolver.wristToPalmAxis;
                rotationLimit.limit = Mathf.Lerp(180.0f, Mathf.Clamp(slope * upperArmToHandDistance + intercept, 0.0f, limit), apply);
                rotationLimit.Apply();
            };
        }

        /// <summary>
        /// Records the heel and toe heights above this transform at call time; before each IK solve
        /// it adds upward offsets that bring a sunken toe or heel back to those heights. A missing
        /// toe bone counts as height 0 at both times, so its offset is always 0.
        /// </summary>
        private void InitFootPostionAdjuster(HumanBodyBones foot, HumanBodyBones toe, IKSolverVR.Leg leg)
        {
            Transform footBone = animator.GetBoneTransform(foot);
            Transform toeBone = animator.GetBoneTransform(toe);
            float heelHeight = footBone.position.y - transform.position.y;
            float toeHeight = (toeBone == null) ? (0) : (toeBone.position.y - transform.position.y);
            ik.solver.OnPreUpdate += () =>
            {
                // Legs with a position weight above 0.1 are left alone.
                if (leg.positionWeight > 0.1f)
                {
                    return;
                }
                float currentToeHeight = (toeBone == null) ? (0) : (toeBone.position.y - transform.position.y);
                float toeOffset = 0;
                // Normally only feet that have sunk are corrected. When forced, the offsets can
                // also be negative and pull raised feet down to the recorded heights.
                if (currentToeHeight < toeHeight || isForceFeetStickOntoGround)
                {
                    toeOffset = toeHeight - currentToeHeight;
                }
                float currentHeelHeight = footBone.position.y - transform.position.y;
                float heelOffset = 0;
                if (currentHeelHeight < heelHeight || isForceFeetStickOntoGround)
                {
                    heelOffset = heelHeight - currentHeelHeight;
                }
                // The toe offset goes onto the whole foot, so it is removed from the heel's share:
                // with the toe 0.02 and the heel 0.05 below their heights, the foot gets +0.02 and
                // the heel +0.03.
                heelOffset -= toeOffset;
                leg.footPositionOffset += Vector3.up * toeOffset;
                leg.heelPositionOffset += Vector3.up * heelOffset;
            };
        }

        #region IAvatarIKStateCallback

        /// <summary>
        /// Casts the two hand-IK states to IAvatarIKState, so InitStates must have run first; both
        /// states receive the same callback.
        /// </summary>
        public void SetIKStateCallback(IAvatarIKStateCallback stateCallback)
        {
            (states[(int) AvatarPoseState.StandHandIKState] as IAvatarIKState).SetStateCallback(stateCallback);
            (states[(int) AvatarPoseState.SitHandIKState] as IAvatarIKState).SetStateCallback(stateCallback);
        }

        #endregion
    }
}
