using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Scales the whole avatar so its eye height is the user's headset height
    /// </summary>
    public class UniformScaleCalibrationController : BaseCalibrationController
    {
        public override void Calibrate(float targetHeight, float targetArmLength)
        {
            // A target of 0 or less leaves the scale as it is.
            if (AvatarController == null || targetHeight <= 0f)
            {
                return;
            }
            Transform root = AvatarController.transform;
            float currentHeight = AvatarController.AvatarData.Height;
            if (currentHeight <= 0f)
            {
                Debug.LogWarning("[UniformScaleCalibrationController::Calibrate] avatar height unknown");
                return;
            }
            // Example: a headset at 1.7 and an avatar eye height of 1.6 give a ratio of 1.0625,
            // applied on top of the current scale.
            float ratio = targetHeight / currentHeight;
            root.localScale = root.localScale * ratio;
            // Height is measured again after scaling, so a second call with the same target gives
            // a ratio of 1.
            AvatarController.AvatarData.UpdateAvatarHeightFromCurrentPose();
        }
    }
}
