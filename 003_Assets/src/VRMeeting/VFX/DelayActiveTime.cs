/*
 * Activates a target GameObject a set number of seconds after this component starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.VFX
{
    public class DelayActiveTime : MonoBehaviour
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
        private GameObject target;
        public GameObject Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        void Start()
        {
            // The wait begins at Start and reads time at that moment, so later changes to Time do
            // not move the activation.
            StartCoroutine(DelayActivate());
        }

        private IEnumerator DelayActivate()
        {
            // WaitForSeconds follows scaled game time. If this GameObject is deactivated before
            // the wait ends, Unity stops the coroutine and the target is never activated.
            yield return new WaitForSeconds(time);

            // A null target throws here when the wait ends.
            target.SetActive(true);
        }
	}
}
