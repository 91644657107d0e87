namespace VRAvatar
{
    /// <summary>
    /// Talking gestures of the body while the user speaks; remote avatars get the pose from the network
    /// </summary>
    public class VRAvatarTalkingAnimationController
    {
        private readonly VRAvatarAnimationController animationController;
        private readonly VRAvatarController avatarController;

        public VRAvatarTalkingAnimationController(VRAvatarAnimationController animationController, VRAvatarController avatarController)
        {
            this.animationController = animationController;
            this.avatarController = avatarController;
        }

        /// <summary>
        /// Does nothing when built without an animation controller. The pose is passed on
        /// unchanged.
        /// </summary>
        public void SetTalkinPose(PoseType pose, TalkingPose talkingPose)
        {
            if (animationController == null)
            {
                return;
            }
            animationController.SetTalkingPose(pose, talkingPose);
        }
    }
}
