/*
 * Marks TutorialDevice.IsPersonalSpace true while enabled, which selects the personal-space end
 * voice.
 */
using UnityEngine;

namespace VRMeeting.Tutorial
{
    public class TutorialPersonalSpaceSettings : MonoBehaviour
    {
        private void OnEnable()
        {
            TutorialDevice.IsPersonalSpace = true;
        }

        private void OnDisable()
        {
            TutorialDevice.IsPersonalSpace = false;
        }
    }
}
