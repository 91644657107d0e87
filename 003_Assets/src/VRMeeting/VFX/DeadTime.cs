/*
 * Destroys this GameObject, or its whole root hierarchy, a set number of seconds after it starts.
 */
using UnityEngine;

namespace VRMeeting.VFX
{
    public class DeadTime : MonoBehaviour
    {
        [SerializeField]
        private float time = 1.5f;
        public float Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }
        [SerializeField]
        private bool isDestroyRoot;
        public bool IsDestroyRoot
        {
            get
            {
                return isDestroyRoot;
            }
            set
            {
                isDestroyRoot = value;
            }
        }

        void Start()
        {
            // The delay is scheduled once in Start, so changing Time afterwards does not change
            // when the object is destroyed.
            Destroy(isDestroyRoot?this.transform.root.gameObject:this.gameObject, time);
        }
    }
}
