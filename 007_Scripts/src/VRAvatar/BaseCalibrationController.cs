namespace VRAvatar
{
    /// <summary>
    /// 所有身體校正控制器的基底抽象類別
    /// </summary>
    public abstract class BaseCalibrationController
    {
        /// <summary>
        /// Must be set before Calibrate. The bone-adjusting subclass does nothing while it is null.
        /// </summary>
        public VRAvatarController AvatarController { get; set; }

        /// <summary>
        /// Fit the avatar to the user's height and arm length (a negative value: not measured)
        /// </summary>
        public abstract void Calibrate(float targetHeight, float targetArmLength);
    }
}
