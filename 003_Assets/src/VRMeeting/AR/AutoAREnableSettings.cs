using UnityEngine;

namespace VRMeeting.AR
{
    // This is only for meeting scene in VR.
    public class AutoAREnableSettings : MonoBehaviour
    {
        [SerializeField]
        private GameObject vvhSettingsObj;
        [SerializeField]
        private GameObject vfbSettingsObj;

        /// <summary>
        /// Only the VFB settings object is switched on here; vvhSettingsObj keeps its scene state.
        /// </summary>
        private void Awake()
        {
            vfbSettingsObj.SetActive(true);
        }
    }
}
