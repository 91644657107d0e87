/*
 * Chooses the right-controller anchor offset for the avatar from the headset device and controller
 * mode, and pairs it with one fixed base pose. GetAchorOffset picks one offset position/rotation
 * pair through nested device and mode checks, then sets the same base pair on every path. Both
 * offset fields are set in every branch before the shared base fields, so the returned value is
 * fully assigned.
 */
using UnityEngine;
using CommonComponent;
using VRAvatar;

namespace VRMeeting
{
    public static class VRMeetingAvatarControllerAnchorUtils
    {
        /// <summary>
        /// Joystick pair, returned for Oculus, Index, Horus, Sunrise, Eyra and Sunrise15 headsets.
        /// </summary>
        private static readonly Vector3 RightControllerPositionOffsetJoystick = new Vector3(-0.026f, -0.011f, 0.011f);
        private static readonly Quaternion RightControllerRotationOffsetJoystick = Quaternion.Euler(6.494f, 1.12801f, -1.352f);

        private static readonly Vector3 RightControllerPositionOffsetFocus6Dof = new Vector3(0.0016f, 0.0062f, -0.0736f);
        private static readonly Quaternion RightControllerRotationOffsetFocus6Dof = Quaternion.Euler(31.987f, 6.32f, 5.821f);

        /// <summary>
        /// Focus 3DoF pair, returned both for Focus without 6DoF and for Hubble without a phone
        /// controller.
        /// </summary>
        private static readonly Vector3 RightControllerPositionOffsetFocus3Dof = new Vector3(-0.02f, -0.0003663213f, 0.0f);
        private static readonly Quaternion RightControllerRotationOffsetFocus3Dof = Quaternion.Euler(-0.471f, -10.523f, -6.625f);

        /// <summary>
        /// Phone pair, chosen only for a Hubble headset with isPhoneController set.
        /// </summary>
        private static readonly Vector3 RightControllerPositionOffsetPhone = new Vector3(0.0199795f, 0.01948688f, -0.04320458f);
        private static readonly Quaternion RightControllerRotationOffsetPhone = Quaternion.Euler(-19.025f, 0.269f, 111.946f);

        /// <summary>
        /// Base pose, returned unchanged for every device.
        /// </summary>
        private static readonly Vector3 RightControllerPositionBase = new Vector3(-0.1759f, 0.0559f, -0.0472f);
        private static readonly Quaternion RightControllerRotationBase = Quaternion.Euler(-16.494f, -91.12801f, -18.648f);

        /// <summary>
        /// is6Dof is read only for Focus and isPhoneController only for Hubble; other devices
        /// ignore both flags.
        /// </summary>
        public static AnchorValues GetAchorOffset(VRHeadSetDevice headSetDevice, bool is6Dof, bool isPhoneController)
        {
            // Declared without an initializer; each branch below sets both offset fields before
            // the base fields are added.
            AnchorValues anchorValues;

            if (headSetDevice == VRHeadSetDevice.Focus)
            {
                if (is6Dof)
                {
                    anchorValues.rightControllerPositionOffset = RightControllerPositionOffsetFocus6Dof;
                    anchorValues.rightControllerRotationOffset = RightControllerRotationOffsetFocus6Dof;
                }
                else
                {
                    anchorValues.rightControllerPositionOffset = RightControllerPositionOffsetFocus3Dof;
                    anchorValues.rightControllerRotationOffset = RightControllerRotationOffsetFocus3Dof;
                }
            }
            else if (headSetDevice == VRHeadSetDevice.Hubble)
            {
                if (isPhoneController)
                {
                    anchorValues.rightControllerPositionOffset = RightControllerPositionOffsetPhone;
                    anchorValues.rightControllerRotationOffset = RightControllerRotationOffsetPhone;
                }
                else
                {
                    anchorValues.rightControllerPositionOffset = RightControllerPositionOffsetFocus3Dof;
                    anchorValues.rightControllerRotationOffset = RightControllerRotationOffsetFocus3Dof;
                }
            }
            else if (headSetDevice == VRHeadSetDevice.Oculus || headSetDevice == VRHeadSetDevice.Index || headSetDevice == VRHeadSetDevice.Horus || headSetDevice == VRHeadSetDevice.Sunrise || headSetDevice == VRHeadSetDevice.Eyra || headSetDevice == VRHeadSetDevice.Sunrise15)
            {
                anchorValues.rightControllerPositionOffset = RightControllerPositionOffsetJoystick;
                anchorValues.rightControllerRotationOffset = RightControllerRotationOffsetJoystick;
            }
            else
            {
                // Any device not listed above gets a zero position offset and identity rotation.
                anchorValues.rightControllerPositionOffset = Vector3.zero;
                anchorValues.rightControllerRotationOffset = Quaternion.identity;
            }

            anchorValues.rightControllerPositionBase = RightControllerPositionBase;
            anchorValues.rightControllerRotationBase = RightControllerRotationBase;

            return anchorValues;
        }
    
    }
}
