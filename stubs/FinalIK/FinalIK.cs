// Stand-in for RootMotion Final IK (RootMotion, RootMotion.FinalIK): components and solvers keep their settings and targets; no IK is solved.
using System;
using UnityEngine;

namespace RootMotion
{
    public static class V3Tools
    {
        /// <summary>The part of v lying in the plane whose normal is given, scaled by weight.</summary>
        public static Vector3 ExtractHorizontal(Vector3 v, Vector3 normal, float weight)
        {
            if (weight == 0f) return Vector3.zero;
            return Vector3.ProjectOnPlane(v, normal.normalized) * weight;
        }

        public static Vector3 ExtractVertical(Vector3 v, Vector3 verticalAxis, float weight)
        {
            if (weight == 0f) return Vector3.zero;
            return Vector3.Project(v, verticalAxis) * weight;
        }
    }
}

namespace RootMotion.FinalIK
{
    /// <summary>Base of the IK solvers: weights, target position and the update hooks.</summary>
    public abstract class IKSolver
    {
        public delegate void UpdateDelegate();

        [Range(0f, 1f)] public float IKPositionWeight = 1f;
        public Vector3 IKPosition;
        public UpdateDelegate OnPreInitiate;
        public UpdateDelegate OnPostInitiate;
        public UpdateDelegate OnPreUpdate;
        public UpdateDelegate OnPostUpdate;

        public bool initiated { get; private set; }
        protected Transform root;

        public void Initiate(Transform root)
        {
            OnPreInitiate?.Invoke();
            this.root = root;
            initiated = true;
            OnPostInitiate?.Invoke();
        }

        /// <summary>One solver step: the hooks run before and after, as the real solver's do.</summary>
        public void Update()
        {
            OnPreUpdate?.Invoke();
            OnUpdate();
            OnPostUpdate?.Invoke();
        }

        protected virtual void OnUpdate() { }

        public Transform GetRoot() { return root; }
    }

    public class IKSolverLookAt : IKSolver
    {
        public Transform target;
        public Transform head;
        public Transform[] spine = new Transform[0];
        public Transform[] eyes = new Transform[0];
        [Range(0f, 1f)] public float bodyWeight = 0.5f;
        [Range(0f, 1f)] public float headWeight = 0.5f;
        [Range(0f, 1f)] public float eyesWeight = 1f;
        [Range(0f, 1f)] public float clampWeight = 0.5f;
        [Range(0f, 1f)] public float clampWeightHead = 0.5f;
        [Range(0f, 1f)] public float clampWeightEyes = 0.5f;

        public bool SetChain(Transform[] spine, Transform head, Transform[] eyes, Transform root)
        {
            this.spine = spine ?? new Transform[0];
            this.head = head;
            this.eyes = eyes ?? new Transform[0];
            Initiate(root);
            return true;
        }

        public void SetLookAtWeight(float weight) { IKPositionWeight = Mathf.Clamp01(weight); }

        protected override void OnUpdate()
        {
            if (target != null) IKPosition = target.position;
        }
    }

    public class IKSolverVR : IKSolver
    {
        [Serializable]
        public class Spine
        {
            public Transform headTarget;
            public Transform pelvisTarget;
            public Transform chestGoal;
            [Range(0f, 1f)] public float positionWeight = 1f;
            [Range(0f, 1f)] public float rotationWeight = 1f;
            [Range(0f, 1f)] public float pelvisPositionWeight;
            [Range(0f, 1f)] public float pelvisRotationWeight;
            [Range(0f, 1f)] public float chestGoalWeight;
            public float minHeadHeight = 0.8f;
            public float maxRootAngle = 25f;
            public Vector3 headRotationOffset;
            public Vector3 pelvisPositionOffset;
            public Vector3 chestPositionOffset;
        }

        [Serializable]
        public class Arm
        {
            public Transform target;
            public Transform bendGoal;
            [Range(0f, 1f)] public float positionWeight = 1f;
            [Range(0f, 1f)] public float rotationWeight = 1f;
            [Range(0f, 1f)] public float bendGoalWeight;
            [Range(0f, 1f)] public float shoulderRotationWeight = 1f;
            [Range(-180f, 180f)] public float swivelOffset;
            public Vector3 wristToPalmAxis = Vector3.zero;
            public Vector3 palmToThumbAxis = Vector3.zero;
            public float armLengthMlp = 1f;
        }

        [Serializable]
        public class Leg
        {
            public Transform target;
            public Transform bendGoal;
            [Range(0f, 1f)] public float positionWeight;
            [Range(0f, 1f)] public float rotationWeight;
            [Range(0f, 1f)] public float bendGoalWeight;
            [Range(-180f, 180f)] public float swivelOffset;
            public Vector3 footPositionOffset;
            public Vector3 heelPositionOffset;
            public Quaternion footRotationOffset = Quaternion.identity;
            public float legLengthMlp = 1f;
        }

        [Serializable]
        public class Locomotion
        {
            [Range(0f, 1f)] public float weight = 1f;
            public float footDistance = 0.3f;
            public float stepThreshold = 0.4f;
            public float angleThreshold = 60f;
            public float maxVelocity = 0.4f;
            public float velocityFactor = 0.4f;
            public float rootSpeed = 20f;
            public float stepSpeed = 3f;
            public AnimationCurve stepHeight;
            public AnimationCurve heelHeight;
        }

        public Spine spine = new Spine();
        public Arm leftArm = new Arm();
        public Arm rightArm = new Arm();
        public Leg leftLeg = new Leg();
        public Leg rightLeg = new Leg();
        public Locomotion locomotion = new Locomotion();
        public bool plantFeet = true;

        public void SetToReferences(VRIK.References references)
        {
            Initiate(references != null ? references.root : null);
        }
    }

    /// <summary>Base of the IK components: runs its solver each frame unless an IKExecutionOrder drives it.</summary>
    public abstract class IK : MonoBehaviour
    {
        public bool fixTransforms = true;

        public abstract IKSolver GetIKSolver();

        protected virtual void LateUpdate()
        {
            GetIKSolver()?.Update();
        }
    }

    public class LookAtIK : IK
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
        public override IKSolver GetIKSolver() { return solver; }
    }

    public class VRIK : IK
    {
        [Serializable]
        public class References
        {
            public Transform root;
            public Transform pelvis;
            public Transform spine;
            public Transform chest;
            public Transform neck;
            public Transform head;
            public Transform leftShoulder;
            public Transform leftUpperArm;
            public Transform leftForearm;
            public Transform leftHand;
            public Transform rightShoulder;
            public Transform rightUpperArm;
            public Transform rightForearm;
            public Transform rightHand;
            public Transform leftThigh;
            public Transform leftCalf;
            public Transform leftFoot;
            public Transform leftToes;
            public Transform rightThigh;
            public Transform rightCalf;
            public Transform rightFoot;
            public Transform rightToes;

            public Transform[] GetTransforms()
            {
                return new Transform[22]
                {
                    root, pelvis, spine, chest, neck, head, leftShoulder, leftUpperArm, leftForearm, leftHand,
                    rightShoulder, rightUpperArm, rightForearm, rightHand, leftThigh, leftCalf, leftFoot, leftToes,
                    rightThigh, rightCalf, rightFoot, rightToes
                };
            }

            public bool isFilled => root != null && pelvis != null && spine != null && head != null && leftUpperArm != null && leftForearm != null
                && leftHand != null && rightUpperArm != null && rightForearm != null && rightHand != null;

            /// <summary>Fills the references from the humanoid bones of the Animator under root.</summary>
            public static bool AutoDetectReferences(Transform root, out References references)
            {
                references = new References();
                var animator = root.GetComponentInChildren<Animator>();
                if (animator == null || !animator.isHuman) return false;
                references.root = root;
                references.pelvis = animator.GetBoneTransform(HumanBodyBones.Hips);
                references.spine = animator.GetBoneTransform(HumanBodyBones.Spine);
                references.chest = animator.GetBoneTransform(HumanBodyBones.Chest);
                references.neck = animator.GetBoneTransform(HumanBodyBones.Neck);
                references.head = animator.GetBoneTransform(HumanBodyBones.Head);
                references.leftShoulder = animator.GetBoneTransform(HumanBodyBones.LeftShoulder);
                references.leftUpperArm = animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
                references.leftForearm = animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
                references.leftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
                references.rightShoulder = animator.GetBoneTransform(HumanBodyBones.RightShoulder);
                references.rightUpperArm = animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
                references.rightForearm = animator.GetBoneTransform(HumanBodyBones.RightLowerArm);
                references.rightHand = animator.GetBoneTransform(HumanBodyBones.RightHand);
                references.leftThigh = animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
                references.leftCalf = animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
                references.leftFoot = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
                references.leftToes = animator.GetBoneTransform(HumanBodyBones.LeftToes);
                references.rightThigh = animator.GetBoneTransform(HumanBodyBones.RightUpperLeg);
                references.rightCalf = animator.GetBoneTransform(HumanBodyBones.RightLowerLeg);
                references.rightFoot = animator.GetBoneTransform(HumanBodyBones.RightFoot);
                references.rightToes = animator.GetBoneTransform(HumanBodyBones.RightToes);
                return true;
            }
        }

        public References references = new References();
        public IKSolverVR solver = new IKSolverVR();

        public override IKSolver GetIKSolver() { return solver; }

        public void AutoDetectReferences()
        {
            References.AutoDetectReferences(transform, out references);
            solver.SetToReferences(references);
        }
    }

    /// <summary>Runs the listed IK components in order after animation.</summary>
    public class IKExecutionOrder : MonoBehaviour
    {
        public IK[] IKComponents = new IK[0];
        public Animator animator;

        private void Start()
        {
            foreach (var ik in IKComponents) if (ik != null) ik.enabled = false;
        }

        private void LateUpdate()
        {
            foreach (var ik in IKComponents) if (ik != null) ik.GetIKSolver()?.Update();
        }
    }

    /// <summary>Relaxes the twist of a bone between its parent and child; the weights are kept.</summary>
    public class TwistRelaxer : MonoBehaviour
    {
        public IK ik;
        public Transform parent;
        public Transform child;
        [Range(0f, 1f)] public float weight = 0.5f;
        [Range(0f, 1f)] public float parentChildCrossfade = 0.5f;
        [Range(-180f, 180f)] public float twistAngleOffset;
    }

    public abstract class RotationLimit : MonoBehaviour
    {
        public Vector3 axis = Vector3.forward;
        public bool useDefaultLocalRotation = true;

        public Quaternion defaultLocalRotation { get; private set; } = Quaternion.identity;

        public void SetDefaultLocalRotation() { defaultLocalRotation = transform.localRotation; }

        /// <summary>Keeps the bone inside the limit; the limits are kept, the pose is left as animated.</summary>
        public bool Apply() { return false; }
    }

    public class RotationLimitAngle : RotationLimit
    {
        [Range(0f, 180f)] public float limit = 45;
        [Range(0f, 180f)] public float twistLimit = 180;
    }
}
