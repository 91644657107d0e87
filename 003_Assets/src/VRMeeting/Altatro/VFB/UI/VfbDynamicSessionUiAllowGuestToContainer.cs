/*
 * Exposes a guest-access on/off choice as a bool backed by two mutually exclusive button objects.
 */
using UnityEngine;
using VRMeeting.Altatro.VFB.UI;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDynamicSessionUiAllowGuestToContainer : MonoBehaviour
    {
        [SerializeField] GameObject onBtnGo;
        [SerializeField] GameObject offBtnGo;

        /// <summary>
        /// The getter reads the on button's active state; the setter shows one button and hides the
        /// other.
        /// </summary>
        public bool AllowGuestToContainer
        {
            get
            {
                return onBtnGo.activeSelf;
            }
            set
            {
                onBtnGo.SetActive(value);
                offBtnGo.SetActive(!value);
            }
        }
    }
}
