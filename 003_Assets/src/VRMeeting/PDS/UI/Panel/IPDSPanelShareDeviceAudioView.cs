/*
 * Abstract view contract: implementations set a toggle, their active state and display text.
 */
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    public abstract class IPDSPanelShareDeviceAudioView : MonoBehaviour
    {
        public abstract void SetToggleOn(bool isOn);
        public abstract void SetActive(bool isActive);
        public abstract void SetText(string txt);
    }
}
