using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Walking animation blended by the speed and direction the avatar root moves at
    /// </summary>
    public class AnimBlendLocomotionController : BaseLocomotionController
    {
        private const string SpeedParam = "Speed";
        private const string DirectionXParam = "DirectionX";
        private const string DirectionZParam = "DirectionZ";
        private const float Smoothing = 10f;

        private Animator animator;
        private Vector3 lastPosition;
        private Vector3 smoothedVelocity;

        public override void Initialize()
        {
            animator = AvatarController != null ? AvatarController.GetComponent<Animator>() : GetComponent<Animator>();
            lastPosition = transform.position;
            smoothedVelocity = Vector3.zero;
        }

        public override void UpdateController()
        {
            // A zero delta, as in a paused game, would divide by zero below.
            if (animator == null || Time.deltaTime <= 0f)
            {
                return;
            }
            Vector3 velocity = (transform.position - lastPosition) / Time.deltaTime;
            lastPosition = transform.position;
            // At 0.02 s per frame this moves 20% toward the new velocity; from 0.1 s on it jumps
            // straight to it.
            smoothedVelocity = Vector3.Lerp(smoothedVelocity, velocity, Mathf.Clamp01(Smoothing * Time.deltaTime));

            Vector3 localVelocity = transform.InverseTransformDirection(smoothedVelocity);
            // Height changes don't count, so Speed is horizontal only.
            localVelocity.y = 0f;
            animator.SetFloat(SpeedParam, localVelocity.magnitude);
            animator.SetFloat(DirectionXParam, localVelocity.x);
            animator.SetFloat(DirectionZParam, localVelocity.z);
        }

        public override void Deinitialize()
        {
            if (animator != null)
            {
                animator.SetFloat(SpeedParam, 0f);
            }
            animator = null;
        }

        public override void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
            Transform root = AvatarController != null ? AvatarController.transform : transform;
            // Rotate the root about the pivot, then translate it.
            root.position = platformPivot + deltaRotation * (root.position - platformPivot) + deltaPosition;
            root.rotation = deltaRotation * root.rotation;
            // platform motion is not walking
            lastPosition = transform.position;
        }
    }
}
