/*
 * Deactivates its own GameObject a set time after each enable, and restarts the countdown whenever
 * Time is changed or ResetTimer is called.
 */
using System.Collections;
using UnityEngine;

namespace VRMeeting.VFX
{
    public class DisableTime : MonoBehaviour
    {
        [SerializeField]
        private float time = 0.1f;
        public float Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                // Changing the delay restarts the countdown with the new value.
                ResetTimer();
            }
        }

        IEnumerator currentCoroutine;

        /// <summary>
        /// Stops any running countdown before starting a new one, so only one countdown is active
        /// at a time.
        /// </summary>
        public void ResetTimer()
        {
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
            currentCoroutine = WaitTime();
            StartCoroutine(currentCoroutine);
        }

        private IEnumerator WaitTime()
        {
            yield return new WaitForSeconds(time);

            // Deactivating the object fires OnDisable, which clears currentCoroutine so the next
            // enable starts fresh.
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            ResetTimer();
        }

        private void OnDisable() {
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
            currentCoroutine = null;
        }
    }
}
