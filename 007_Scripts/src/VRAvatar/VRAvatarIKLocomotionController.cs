using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Feet step with the IK solver's procedural locomotion when the head moves away from them
    /// </summary>
    public class VRAvatarIKLocomotionController : BaseLocomotionController
    {
        private VRAvatarIK ik;

        public override void Initialize()
        {
            // The IK is looked up on the avatar controller's object when there is one, and on this
            // object otherwise.
            ik = AvatarController != null ? AvatarController.GetComponent<VRAvatarIK>() : GetComponent<VRAvatarIK>();
            if (ik != null)
            {
                ik.solver.locomotion.weight = 1f;
            }
        }

        public override void UpdateController()
        {
        }

        public override void Deinitialize()
        {
            if (ik != null)
            {
                // Weight 0 stops procedural stepping once this controller is released.
                ik.solver.locomotion.weight = 0f;
            }
            ik = null;
        }

        public override void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
            Transform root = AvatarController != null ? AvatarController.transform : transform;
            // The root turns about the pivot and then shifts. With the root 1 m along +x from the
            // pivot and a 90° turn about y, it ends 1 m along -z from the pivot, plus
            // deltaPosition.
            root.position = platformPivot + deltaRotation * (root.position - platformPivot) + deltaPosition;
            root.rotation = deltaRotation * root.rotation;
        }
    }
}
