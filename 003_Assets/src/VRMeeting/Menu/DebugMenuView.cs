using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the debug menu: the MSAA info text and the platform-only settings groups.
    /// </summary>
    public class DebugMenuView : MenuView
    {
        /// <summary>
        /// Each reference may be left unassigned; every method skips a missing one.
        /// </summary>
        [SerializeField] private TextMeshProUGUI currentMsaaText = null;
        [SerializeField] private GameObject waveVRFoveationSettings = null;
        [SerializeField] private GameObject oculusVRMobileSettings = null;

        public void SetCurrentMsaaInfo(string inText)
        {
            if (currentMsaaText != null)
            {
                currentMsaaText.text = inText;
            }
        }

        /// <summary>
        /// Only hides; this view never reactivates the group.
        /// </summary>
        public void HideWaveVRFoveationSettings()
        {
            if (waveVRFoveationSettings != null)
            {
                waveVRFoveationSettings.SetActive(false);
            }
        }

        public void HideOculusVRMobileSettings()
        {
            if (oculusVRMobileSettings != null)
            {
                oculusVRMobileSettings.SetActive(false);
            }
        }
    }
}
