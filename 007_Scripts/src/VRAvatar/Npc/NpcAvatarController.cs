using UnityEngine;
using System.Collections;
using VRM;
using RootMotion.FinalIK;
using vIK;
using VRAvatar.AvatarCreator;

namespace VRAvatar.Npc
{
    /// <summary>
    /// NPC Avatar Controller.
    /// </summary>
    public class NpcAvatarController : VRAvatarController
    {
#region Private Variables
        /// <summary>
        /// Avatar animation controller.
        /// </summary>
        private VRAvatarAnimationController animationController;

        /// <summary>
        /// NPC AudioSource Controller.
        /// </summary>
        private NpcAudioSourceController npcAudioSourceController;

        /// <summary>
        /// NPC animation controller.
        /// </summary>
        private NpcAnimationController npcAnimationController;

        /// <summary>
        /// NPC expression controller.
        /// </summary>
        private NpcExpressionController npcExpressionController;
#endregion


        /// <summary>
        /// TAG.
        /// </summary>
        private static readonly string TAG = "NpcAvatarController";

        /// <summary>
        /// Callback when avatar controller is initialized.
        /// </summary>
        public System.Action OnInitialized;

        /// <summary>
        /// Awake.
        /// </summary>
        private void Awake()
        {
            // Note: Set part of parameters to Avatar Controller.
            this.IsLocal = false;

            // The AudioSource is added in Awake so that it exists before Initialize runs. Loop is
            // off, so each clip plays once.
            this.audioSource = this.gameObject.AddComponent<AudioSource>();

            this.audioSource.loop = false;

            // For mouth sync.
            var blendShape = this.gameObject.transform.Find("Model/Head");
            // The mouth sync mesh is the first child of Model/Head. If that child is missing,
            // headSkinnedMesh stays null.
            if(blendShape != null && blendShape.childCount > 0)
            {
                this.headSkinnedMesh = blendShape.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            }
            else
            {
                this.headSkinnedMesh = null;
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        protected override void Update()
        {
            // The controllers are built inside the Initialize coroutine, which spans several
            // frames, so nothing runs until it finishes.
            if(this.initializationState != InitializationState.Initialized)
            {
                return;
            }

            if(this.facialController != null)
			{
				this.facialController.UpdateController();
			}

            if(this.ikController != null)
            {
                this.ikController.UpdateController();
            }

            if(this.lipSyncController != null)
            {
                this.lipSyncController.UpdateController();
            }

            if(this.eyeTrackingController != null)
            {
                this.eyeTrackingController.UpdateController();
            }

            if(this.npcAudioSourceController != null)
            {
                this.npcAudioSourceController.UpdateController();
            }

            if(this.npcAnimationController != null)
            {
                this.npcAnimationController.UpdateController();
            }

            if(this.npcExpressionController != null)
            {
                this.npcExpressionController.UpdateController();
            }
        }

#region Avatar Initialization Functions
        /// <summary>
        /// Initialize Co-Routine.
        /// </summary>
        /// <param name="isShowAppearVFX">Does it need to play AppearVFX after initialized.</param>
        /// <param name="targetHeight">Assigned adjust height. Keep default value to skip adjustment.</param>
        /// <param name="targetArmLength">Assigned adjust arm length. Keep default value to skip adjustment.</param>
        /// <param name="anchorValues">Asset Bundle Anchor Values. null can skip data validation.</param>
        public override IEnumerator Initialize(bool isShowAppearVFX = false, float targetHeight = -1f, float targetArmLength = -1f, AnchorValues? anchorValues = null)
        {
            // Update does nothing while the state is Initializing.
            this.initializationState = InitializationState.Initializing;

            // Set base for other initialize function use.
            this.avatarBase = GetComponent<AvatarBase>();

            // Deactivate all meshes.
            SetAllMeshesEnabled(false);

            // Set up animator.
            animator = GetComponent<Animator>();
            // The animator is kept off so the eye chains can be read before any animation moves
            // them.
            animator.enabled = false;

            yield return null;

            // 1. Bones whose end positions are stored before the animator takes over.
            HumanBodyBones[] storeBoneArray = new HumanBodyBones[2] { HumanBodyBones.LeftEye, HumanBodyBones.RightEye };
            // The list has one entry per bone, in storeBoneArray order, so the restore loop below
            // can read it by the same index.
            System.Collections.Generic.List<Vector3> storePositionList = new System.Collections.Generic.List<Vector3>();

            // 2. Store the local position of each bone's last parent in its chain.
            for (int i = 0; i < storeBoneArray.Length; i++) 
            {
                var bone = animator.GetBoneTransform(storeBoneArray[i]);

                // A missing or childless bone still gets a zero entry, which keeps the indexes in
                // step.
                if (bone == null || bone.childCount <= 0) 
                { 
                    storePositionList.Add(Vector3.zero);
                    continue; 
                }

                var lastChild = bone.GetChild(0);

                // This follows first children down the chain. When the loop ends, bone is the
                // parent of the deepest leaf.
                while (lastChild.childCount > 0) 
                {
                    bone = lastChild;
                    lastChild = bone.GetChild(0);
                }

                storePositionList.Add(bone.localPosition);
            }

            // Load animator controller.
            AvatarAnimationUtils.LoadAnimatorControllerIntoAnimator(animator, this.avatarData.AvatarSkeletonType, HandMode.Both);

            // Set animator's culling mode to AlwaysAnimate to prevent the early culling feature of Unity.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            yield return null;

            // Set up IK components.
            InitIKComponents(this.avatarBase.Gender, this.avatarData.AvatarSkeletonType);
            yield return null;

            // Init lipsync.
            InitLipSync(this.lipSyncType);
            yield return null;

            // For eye tracking.
            InitEyeTracking(this.eyeTrackingType);
            yield return null;

            // Disable IK component BEFORE activating the animator to avoid calculating the IK on the incorrect place.
            this.ikExecutionOrder.enabled = false;

            // Activate the animator before playing the pose.
            animator.enabled = true;

            // This lets the animator run one frame before the pose is played.
            yield return null;

            // Make face pose.
            animator.CrossFade("Base Layer.SitDefault", 0);

            yield return null;            

            // Re-enable IK component.
            this.ikExecutionOrder.enabled = true;

            // Set Animation Controller.
            this.animationController = new VRAvatarAnimationController(animator);

            // Play default pose.
            animator.SetTrigger("Pose.StandIdle");

            // This waits a frame so the StandIdle pose is applied before the chains are restored.
            yield return null;

            // 3. Restore the stored positions on the last child of each bone chain.
            for (int i = 0; i < storeBoneArray.Length; i++) 
            {
                var bone = animator.GetBoneTransform(storeBoneArray[i]);

                if (bone == null || bone.childCount <= 0) 
                { 
                    continue; 
                }

                var lastChild = bone.GetChild(0);

                while (lastChild.childCount > 0) 
                {
                    bone = lastChild;
                    lastChild = bone.GetChild(0);
                }

                Vector3 scale = bone.localScale;
                // This moves the leaf so that it sits, in bone's parent space, where bone was
                // stored. For example, with stored (0,0.05,0), current (0,0.03,0), no rotation and
                // scale 1, the leaf goes to (0,0.02,0).
                Vector3 newPos = Quaternion.Inverse(bone.localRotation) * (storePositionList[i] - bone.localPosition);
                newPos = new Vector3(newPos.x / scale.x, newPos.y / scale.y, newPos.z / scale.z);
                lastChild.localPosition = newPos;
            }

            // Disable the IK effect before any IK target is set.
            var solver = vrAvatarIK.GetIKSolver();
            // A weight of 0 keeps IK from pulling the body toward unset targets.
            solver.IKPositionWeight = 0;

            // The NPC controllers must exist before the state becomes Initialized, because Update
            // and PlayAudioClip use them from then on.
            this.InitialNpcComponent();

            // Before enabling model gameObject. Finish the rest of initialization first.
            StartCoroutine(DelayShowAvatar(this.animator, isShowAppearVFX));

            // StartCoroutine returns at the first yield, so this state is set before
            // DelayShowAvatar finishes.
            this.initializationState = InitializationState.Initialized;

            // OnInitialized fires once per Initialize call, after the state is already
            // Initialized.
            if(this.OnInitialized != null)
            {
                this.OnInitialized();
            }
        }

        /// <summary>
        /// Initialize npc component.
        /// </summary>
        private void InitialNpcComponent()
        {
            this.npcAudioSourceController = new NpcAudioSourceController(this);
            this.npcAnimationController = new NpcAnimationController(this);

            // For any other facial type, npcExpressionController stays null and its calls are
            // skipped.
            if(this.FacialExpressionType == FacialExpressionType.Animation)
            {
                var avatarBase = this.GetComponent<VRAvatar.AvatarCreator.AvatarBase>();
                npcExpressionController = new NpcExpressionController(this, avatarBase);
            }
        }
#endregion  // End of Avatar Initialization Functions region.


#region Animation Functions
        /// <summary>
        /// Set talking pose.
        /// </summary>
        public override void SetTalkingPose(PoseType pose, TalkingPose talkingPose)
        {
            Debug.Log(string.Format("[{0}::SetTalkingPose] pose: {1} talkingPose: {2}", NpcAvatarController.TAG, pose, talkingPose));

            // animationController is set only in Initialize, so calling this earlier throws.
            this.animationController.SetTalkingPose(pose, talkingPose);
        }
#endregion


#region Interface Function
        /// <summary>
        /// This plays the clip and tells the animation and expression controllers that it started.
        /// Any controller that was not built is skipped.
        /// </summary>
        public void PlayAudioClip(AudioClip audioClip)
        {
            Debug.Log("[" + TAG + "::PlayAudioClip]");

            if(this.npcAudioSourceController != null)
            {
                this.npcAudioSourceController.PlayAudioClip(audioClip);
            }

            if(this.npcAnimationController != null)
            {
                this.npcAnimationController.PlayAudioClip();
            }

            if(this.npcExpressionController != null)
            {
                this.npcExpressionController.PlayAudioClip();
            }
        }

        /// <summary>
        /// Only the audio source is stopped. The expression controller notices the silence on its
        /// own in UpdateController.
        /// </summary>
        public void StopAudioClip()
        {
            Debug.Log("[" + TAG + "::StopAudioClip]");

            if(this.npcAudioSourceController != null)
            {
                this.npcAudioSourceController.StopAudioClip();
            }
        }
#endregion
    }
}
