using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.BasketballHoop
{
    /// <summary>
    /// Checker script of trigger collider that sends a event when collides with other object
    /// </summary>
    public class BasketballHoopColliderChecker : MonoBehaviour
    {
        /// <summary>
        /// Holds the single delegate that receives trigger enters. While it is null, trigger enters
        /// are only logged.
        /// </summary>
        public UnityAction<GameObject> OnTriggerEnterCallback { get; set; }

        // Called by Physics collider
        private void OnTriggerEnter(Collider other)
        {
            Debug.Log($"[BasketballHoopColliderChecker::OnTriggerEnter] Checker name: {gameObject.name}, object name: {other.gameObject.name}");
            // Dispatch event outside
            OnTriggerEnterCallback?.Invoke(other.gameObject);
        }
    }
}
