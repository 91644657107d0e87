/*
 * Drives eye-direction blend shapes on the avatar's head mesh from the current rotation of the eye
 * bones. Initialize configures the avatar's LookAtIK with a chest, head and eyes chain at zero IK
 * weight, records each eye's forward axis and the head's up and right axes in bone-local space
 * from the pose at that moment, and looks up the blend shape indices by name. UpdateController
 * projects each eye direction onto the head's up and right axes, turns the results into 0..100
 * weights and writes them to the head mesh. Deinitialize only resets the IK weight.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace VRAvatar
{
    public class LookAtIKEyeTrackingController : BaseEyeTrackingController
    {
        private LookAtIK lookAtIK;
        private float ikWeight;
        private Transform head;
        private Vector3 headUpAxis;
        private Vector3 headRightAxis;
        private Transform[] eyes;
        /// <summary>
        /// Each eye's forward direction at Initialize, stored in that bone's local space, so
        /// rotating it by the bone's current rotation gives the eye's present look direction.
        /// </summary>
        private Vector3[] eyesForwardAxis;
        /// <summary>
        /// Indices into AvatarController.HeadSkinnedMesh's blend shapes, -1 when the name is
        /// absent.
        /// </summary>
        private int eyeBlinkBlendShapeIndex;
        private int rightEyeUpBlendShapeIndex;
        private int rightEyeDownBlendShapeIndex;
        private int rightEyeLeftBlendShapeIndex;
        private int rightEyeRightBlendShapeIndex;
        private int rightEyeWideBlendShapeIndex;
        private int leftEyeUpBlendShapeIndex;
        private int leftEyeDownBlendShapeIndex;
        private int leftEyeLeftBlendShapeIndex;
        private int leftEyeRightBlendShapeIndex;
        private int leftEyeWideBlendShapeIndex;

        private readonly string EyeBlinkBlendShapeName = "FacialExpression.Detect_Blink";
        private readonly string RightEyeUpBlendShapeName = "FacialExpression.Detect_Eye_Right_Up";
        private readonly string RightEyeDownBlendShapeName = "FacialExpression.Detect_Eye_Right_Down";
        private readonly string RightEyeLeftBlendShapeName = "FacialExpression.Detect_Eye_Right_Left";
        private readonly string RightEyeRightBlendShapeName = "FacialExpression.Detect_Eye_Right_Right";
        private readonly string RightEyeWideBlendShapeName = "FacialExpression.Detect_Eye_Right_Wide";
        private readonly string LeftEyeUpBlendShapeName = "FacialExpression.Detect_Eye_Left_Up";
        private readonly string LeftEyeDownBlendShapeName = "FacialExpression.Detect_Eye_Left_Down";
        private readonly string LeftEyeLeftBlendShapeName = "FacialExpression.Detect_Eye_Left_Left";
        private readonly string LeftEyeRightBlendShapeName = "FacialExpression.Detect_Eye_Left_Right";
        private readonly string LeftEyeWideBlendShapeName = "FacialExpression.Detect_Eye_Left_Wide";

        /// <summary>
        /// The head's current up in world space, rebuilt from the local axis recorded in
        /// Initialize.
        /// </summary>
        private Vector3 HeadUp
        {
            get { return head.rotation * headUpAxis; }
        }

        private Vector3 HeadRight
        {
            get { return head.rotation * headRightAxis; }
        }

        /// <summary>
        /// The eye and head bones are dereferenced right away, so the avatar needs a LookAtIK
        /// component, humanoid eye and head bones and a HeadSkinnedMesh before this runs.
        /// </summary>
        public override void Initialize()
        {
            lookAtIK = AvatarController.GetComponent<LookAtIK>();

            // set initial lookAtIK values
            lookAtIK.solver.bodyWeight = 0f;
            lookAtIK.solver.headWeight = 0.6f;
            // The solver starts with no effect; nothing in this class raises the weight.
            lookAtIK.solver.IKPositionWeight = 0f;

            var spine = new Transform[] { AvatarController.Animator.GetBoneTransform(HumanBodyBones.Chest) };
            eyes = new Transform[]
            {
                AvatarController.Animator.GetBoneTransform(HumanBodyBones.LeftEye),
                AvatarController.Animator.GetBoneTransform(HumanBodyBones.RightEye)
            };
            // Taken from the avatar's forward, so later dot products measure how far each eye has
            // turned from its pose at Initialize.
            eyesForwardAxis = new Vector3[]
            {
                Quaternion.Inverse(eyes[0].rotation) * AvatarController.transform.forward,
                Quaternion.Inverse(eyes[1].rotation) * AvatarController.transform.forward,
            };
            head = AvatarController.Animator.GetBoneTransform(HumanBodyBones.Head);
            headUpAxis = Quaternion.Inverse(head.rotation) * AvatarController.transform.up;
            headRightAxis = Quaternion.Inverse(head.rotation) * AvatarController.transform.right;

            lookAtIK.solver.SetChain(spine, head, eyes, transform);

            var mesh = AvatarController.HeadSkinnedMesh.sharedMesh;
            eyeBlinkBlendShapeIndex = GetBlendShapeIndex(mesh, EyeBlinkBlendShapeName);
            rightEyeUpBlendShapeIndex = GetBlendShapeIndex(mesh, RightEyeUpBlendShapeName);
            rightEyeDownBlendShapeIndex = GetBlendShapeIndex(mesh, RightEyeDownBlendShapeName);
            rightEyeLeftBlendShapeIndex = GetBlendShapeIndex(mesh, RightEyeLeftBlendShapeName);
            rightEyeRightBlendShapeIndex = GetBlendShapeIndex(mesh, RightEyeRightBlendShapeName);
            rightEyeWideBlendShapeIndex = GetBlendShapeIndex(mesh, RightEyeWideBlendShapeName);
            leftEyeUpBlendShapeIndex = GetBlendShapeIndex(mesh, LeftEyeUpBlendShapeName);
            leftEyeDownBlendShapeIndex = GetBlendShapeIndex(mesh, LeftEyeDownBlendShapeName);
            leftEyeLeftBlendShapeIndex = GetBlendShapeIndex(mesh, LeftEyeLeftBlendShapeName);
            leftEyeRightBlendShapeIndex = GetBlendShapeIndex(mesh, LeftEyeRightBlendShapeName);
            leftEyeWideBlendShapeIndex = GetBlendShapeIndex(mesh, LeftEyeWideBlendShapeName);
        }

        /// <summary>
        /// Work is skipped only when the right-eye-up blend shape was not found.
        /// </summary>
        public override void UpdateController()
        {
            if (rightEyeUpBlendShapeIndex == -1)
            {
                return;
            }

            var headUp = HeadUp;
            var headRight = HeadRight;
            var eyeDirLeft = eyes[0].rotation * eyesForwardAxis[0];
            var eyeDirRight = eyes[1].rotation * eyesForwardAxis[1];

            // For unit vectors the dot product is the cosine of the angle between them. Up, right
            // and left are doubled, down is not: an eye tilted 15 degrees up gives about 0.26,
            // doubled 0.52, weight about 52, while the same tilt down gives about 26.
            float rightEyeUp = Mathf.Clamp01(Vector3.Dot(eyeDirRight, headUp) * 2) * 100.0f;
            float leftEyeUp = Mathf.Clamp01(Vector3.Dot(eyeDirLeft, headUp) * 2) * 100.0f;
            float rightEyeDown = Mathf.Clamp01(Vector3.Dot(eyeDirRight, -headUp)) * 100.0f;
            float leftEyeDown = Mathf.Clamp01(Vector3.Dot(eyeDirLeft, -headUp)) * 100.0f;
            float rightEyeRight = Mathf.Clamp01(Vector3.Dot(eyeDirRight, headRight) * 2) * 100.0f;
            float leftEyeRight = Mathf.Clamp01(Vector3.Dot(eyeDirLeft, headRight) * 2) * 100.0f;
            float rightEyeLeft = Mathf.Clamp01(Vector3.Dot(eyeDirRight, -headRight) * 2) * 100.0f;
            float leftEyeLeft = Mathf.Clamp01(Vector3.Dot(eyeDirLeft, -headRight) * 2) * 100.0f;

            // Wide copies the up weight, so raising the eyes also widens them.
            float rightEyeWide = rightEyeUp;
            float leftEyeWide = leftEyeUp;


            // The blink weight is read back from the mesh and subtracted from the down weights,
            // which are capped at 40: down 60 with blink 30 gives 30, with blink 70 gives 0.
            var blinkWeight = AvatarController.HeadSkinnedMesh.GetBlendShapeWeight(eyeBlinkBlendShapeIndex);

            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(rightEyeUpBlendShapeIndex, rightEyeUp);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(leftEyeUpBlendShapeIndex, leftEyeUp);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(rightEyeDownBlendShapeIndex, Mathf.Clamp(rightEyeDown - blinkWeight, 0, 40));
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(leftEyeDownBlendShapeIndex, Mathf.Clamp(leftEyeDown - blinkWeight, 0, 40));
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(rightEyeWideBlendShapeIndex, rightEyeWide);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(leftEyeWideBlendShapeIndex, leftEyeWide);

            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(rightEyeRightBlendShapeIndex, rightEyeRight);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(leftEyeRightBlendShapeIndex, leftEyeRight);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(rightEyeLeftBlendShapeIndex, rightEyeLeft);
            AvatarController.HeadSkinnedMesh.SetBlendShapeWeight(leftEyeLeftBlendShapeIndex, leftEyeLeft);
        }

        /// <summary>
        /// Blend shape weights stay at their last values.
        /// </summary>
        public override void Deinitialize()
        {
            lookAtIK.solver.IKPositionWeight = 0f;
        }

        /// <summary>
        /// Mesh.GetBlendShapeIndex returns -1 for a missing name; that is replaced by defaultValue,
        /// which is itself -1 by default.
        /// </summary>
        private int GetBlendShapeIndex(Mesh mesh, string blendShapeName, int defaultValue = -1)
        {
            int blendShapeIndex = mesh.GetBlendShapeIndex(blendShapeName);

            if (blendShapeIndex != -1)
            {
                return blendShapeIndex;
            }

            return defaultValue;
        }
    }
}
