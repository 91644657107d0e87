using UnityEngine;

namespace VRMeeting.ViverseHomeUI.Events
{
    // A pod of the home space: stands at a pod positioner until it is hidden.
    public class ViversePodController : MonoBehaviour
    {
        private ViversePodPositioner positioner;

        public ViversePodPositioner Positioner { get { return positioner; } }

        public void ShowAtPositioner(ViversePodPositioner inPositioner)
        {
            // Stored even when null. In that case the pod is shown where it already stands.
            positioner = inPositioner;
            if (null != inPositioner)
            {
                transform.position = inPositioner.transform.position;
                transform.rotation = inPositioner.transform.rotation;
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Cleared on hide, so a hidden pod reports no positioner.
            positioner = null;
            gameObject.SetActive(false);
        }
    }
}
