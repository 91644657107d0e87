using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Animator parameters of the avatar: body pose, talking pose, emoji animation and the upper body layer
    /// </summary>
    public class VRAvatarAnimationController
    {
        /// <summary>
        /// These names must match the parameters and layer of the animator controller loaded for
        /// the avatar. Unity warns about a parameter that does not exist.
        /// </summary>
        public const string PoseParam = "Pose";
        public const string TalkingPoseParam = "TalkingPose";
        public const string EmojiParam = "Emoji";
        public const string EmojiBlendingParam = "EmojiBlending";
        public const string EmojiIKParam = "EmojiIK";
        public const string UpperBodyLayerName = "UpperBody";

        /// <summary>
        /// May be null. Every setter still stores its value, so the getters report what was last
        /// requested.
        /// </summary>
        private readonly Animator animator;
        private PoseType pose = PoseType.StandDefault;
        private TalkingPose talkingPose = TalkingPose.None;
        private int emojiIdx = 0;
        private bool isEmojiIKEnable = false;
        private bool isEnableUpperBodyAnimation = false;

        public VRAvatarAnimationController(Animator animator)
        {
            this.animator = animator;
            // Sends the default pose right away, so the animator and the cached pose agree from
            // the start.
            ApplyPose();
        }

        public PoseType Pose
        {
            get { return pose; }
            set
            {
                pose = value;
                ApplyPose();
            }
        }

        public TalkingPose TalkingPose { get { return talkingPose; } }

        /// <summary>
        /// An emoji index of 0 means no emoji is playing.
        /// </summary>
        public bool IsPlayingEmojiAnim { get { return emojiIdx != 0; } }

        public bool IsEmojiIKEnable { get { return isEmojiIKEnable; } }

        public bool IsEnableUpperBodyAnimation
        {
            get { return isEnableUpperBodyAnimation; }
            set
            {
                isEnableUpperBodyAnimation = value;
                if (animator != null)
                {
                    // GetLayerIndex gives -1 for a missing layer. The weight is then not set, but
                    // the flag still changes.
                    int layer = animator.GetLayerIndex(UpperBodyLayerName);
                    if (layer >= 0)
                    {
                        animator.SetLayerWeight(layer, value ? 1f : 0f);
                    }
                }
            }
        }

        public void SetTalkingPose(PoseType pose, TalkingPose talkingPose)
        {
            // Writes the fields directly, so the pose parameter is sent once, next to the talking
            // pose.
            this.pose = pose;
            this.talkingPose = talkingPose;
            ApplyPose();
            if (animator != null)
            {
                animator.SetInteger(TalkingPoseParam, (int)talkingPose);
            }
        }

        /// <summary>
        /// Emoji animation to play; 0 stops it
        /// </summary>
        public void SetEmojiAnim(int emojiIdx)
        {
            this.emojiIdx = emojiIdx;
            if (animator != null)
            {
                animator.SetInteger(EmojiParam, emojiIdx);
            }
        }

        public void SetEmojiBlending(float blendingValue)
        {
            if (animator != null)
            {
                // Blending is not cached and has no getter.
                animator.SetFloat(EmojiBlendingParam, blendingValue);
            }
        }

        public void SetEmojiIKEnable(bool enable)
        {
            isEmojiIKEnable = enable;
            if (animator != null)
            {
                // The flag is cached before the animator is touched, so IsEmojiIKEnable is right
                // even without an animator.
                animator.SetBool(EmojiIKParam, enable);
            }
        }

        private void ApplyPose()
        {
            if (animator != null)
            {
                animator.SetInteger(PoseParam, (int)pose);
            }
        }
    }
}
