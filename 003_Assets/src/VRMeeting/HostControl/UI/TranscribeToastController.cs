using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Toast shown while the room is transcribed; when the transcription stops it shows the stopped state and closes itself.
    /// </summary>
    public class TranscribeToastController : MonoBehaviour
    {
        [SerializeField] private GameObject transcribingRoot = null;
        [SerializeField] private GameObject stoppedRoot = null;
        [SerializeField] private float closeDelayAfterStopped = 3f;

        public bool IsTranscribing { get; private set; } = true;

        private void OnEnable()
        {
            // OnEnable refreshes the view so the two roots always match IsTranscribing, which
            // starts as true, each time the toast is shown.
            UpdateView();
        }

        public void StopTranscribe()
        {
            // Only the first stop logs, switches the view and schedules the destroy. Later calls
            // do nothing.
            if (!IsTranscribing)
            {
                return;
            }
            Debug.Log("[TranscribeToastController::StopTranscribe]");
            IsTranscribing = false;
            UpdateView();
            // The stopped view stays up for closeDelayAfterStopped seconds (3 by default) before
            // the toast is destroyed.
            Destroy(gameObject, closeDelayAfterStopped);
        }

        private void UpdateView()
        {
            if (transcribingRoot != null)
            {
                transcribingRoot.SetActive(IsTranscribing);
            }
            if (stoppedRoot != null)
            {
                stoppedRoot.SetActive(!IsTranscribing);
            }
        }
    }
}
