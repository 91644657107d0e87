/*
 * Decides once, at start, whether a button's collider should accept interaction, based on the
 * configured tag and the current headset device. In non-VR mode, or for an unknown tag, the flag
 * stays false and the collider ends up disabled.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.UI
{
    public class AltatroItemInteractableController : MonoBehaviour
    {
        [SerializeField] private InteractButton targetBtn;
        [SerializeField] private string btnTag;

        /// <summary>
        /// Runs only on Start, so the collider state is decided a single time and is not updated if
        /// the device changes later.
        /// </summary>
        private void Start()
        {
            var tempCanInteract = false;
            var tempHeadsetDevice = VRSystem.instance.CurrentHeadSetDevice;
            if (!VRSystem.instance.IsNonVRMode)
            {
                // Each recognized tag has its own set of allowed devices; for example, with tag
                // "ViveLofi" on a Focus headset none of the three comparisons match, so the
                // collider is disabled.
                if ("TellemexVideo" == btnTag)
                {
                    if (VRHeadSetDevice.Focus == tempHeadsetDevice ||
                        VRHeadSetDevice.Sunrise == tempHeadsetDevice ||
                        VRHeadSetDevice.Sunrise15 == tempHeadsetDevice ||
                        VRHeadSetDevice.Hubble == tempHeadsetDevice ||
                        VRHeadSetDevice.Eyra == tempHeadsetDevice)
                    {
                        tempCanInteract = true;
                    }
                }
                else if ("ViveLofi" == btnTag)
                {
                    if (VRHeadSetDevice.Hubble == tempHeadsetDevice ||
                        VRHeadSetDevice.Sunrise15 == tempHeadsetDevice ||
                        VRHeadSetDevice.Eyra == tempHeadsetDevice)
                    {
                        tempCanInteract = true;
                    }
                }
                else
                {
                    // An unrecognized tag is logged as an error but not thrown, leaving the flag
                    // false.
                    Debug.LogError($"[{nameof(AltatroItemInteractableController)}][{nameof(Start)}] unknown btnTag : {btnTag}");
                }
            }

            // Log
            Debug.Log($"[{nameof(AltatroItemInteractableController)}][{nameof(Start)}] tempCanInteract : {tempCanInteract.ToString()}");

            if (null != targetBtn)
            {
                // False here disables the collider, which is the outcome on every path except a
                // matching tag and device in VR mode.
                targetBtn.SetColliderEnable(tempCanInteract);
            }
            else
            {
                Debug.LogError($"[{nameof(AltatroItemInteractableController)}][{nameof(Start)}] targetBtn is null, please assign it in prefab");
            }
        }
    }
}
