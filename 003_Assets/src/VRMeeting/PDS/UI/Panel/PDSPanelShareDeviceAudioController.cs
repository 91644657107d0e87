using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// "Share device audio" toggle of the desktop sharing panel: whether the sound of the shared device goes out with the screen.
    /// </summary>
    public class PDSPanelShareDeviceAudioController : MonoBehaviour
    {
        /// <summary>
        /// Static, so the choice outlives the panel and is shared by every instance.
        /// </summary>
        public static bool EnableShareDeviceAudio { get; private set; } = false;

        [SerializeField] private IPDSPanelShareDeviceAudioView view = null;

        private void OnEnable()
        {
            if (null != view)
            {
                view.SetActive(true);
                // Shows the stored value each time the panel is enabled.
                view.SetToggleOn(EnableShareDeviceAudio);
            }
        }

        public void OnToggleValueChanged(bool isOn)
        {
            SetEnableShareDeviceAudio(isOn);
        }

        public static void SetEnableShareDeviceAudio(bool isEnable)
        {
            // The event fires only on a real change. If setting the toggle in OnEnable reaches
            // here, it raises nothing.
            if (EnableShareDeviceAudio == isEnable)
            {
                return;
            }
            EnableShareDeviceAudio = isEnable;
            Debug.Log("[PDSPanelShareDeviceAudioController][SetEnableShareDeviceAudio] isEnable : " + isEnable);
            EventBus.TriggerEvent(new PDSUpdateShareDeviceAudioEvent(isEnable));
        }
    }
}
