/*
 * Calls the assigned IK solver's Update each time this object becomes visible, and removes this
 * component after destroyTime seconds (one by default).
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace VRAvatar
{
    public class BoneInitializer : MonoBehaviour
    {
        public float destroyTime = 1f;

        public VRAvatarIK ik;

        public VRAvatarIK IK
        {
            get { return ik; }
            set { ik = value; }
        }

        public float DestroyTime
        {
            get { return destroyTime; }
            set { destroyTime = value; }
        }

        private void Start()
        {
            // Destroys only this component; the GameObject stays.
            Destroy(this, destroyTime);
        }

        private void OnBecameVisible()
        {
            // The VRIK solver needs to have at least one Update call before making initiation
            if (ik != null)
            {
                ik.solver.Update();
            }
        }
    }
}
