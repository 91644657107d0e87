using System.Collections.Generic;
using UnityEngine;
using VRAvatar;

namespace VRMeeting.AvatarCollider
{
    /// <summary>
    /// Input transforms of a remote avatar that another object drives for a while (e.g. the hand during a handshake)
    /// </summary>
    public class AvatarReplacedTransformData
    {
        public enum ReplacedPart
        {
            LeftHand,
            RightHand,
        }

        public enum ReplacedMethod
        {
            // the input follows the given transform
            ReplaceTrans,
        }

        private readonly VRMeetingAvatar avatar;
        private readonly Dictionary<ReplacedPart, Transform> replacedTransforms = new Dictionary<ReplacedPart, Transform>();

        public AvatarReplacedTransformData(VRMeetingAvatar avatar)
        {
            this.avatar = avatar;
        }

        /// <summary>
        /// A stored transform that has since been destroyed counts as not replaced.
        /// </summary>
        public bool IsTransformReplaced(ReplacedPart part)
        {
            Transform replaced;
            return replacedTransforms.TryGetValue(part, out replaced) && replaced != null;
        }

        /// <summary>
        /// A null transform acts as a removal. The part is recorded even when the avatar has no
        /// input modifier yet, so IsTransformReplaced can be true without the input following it.
        /// </summary>
        public void AddReplacedTransform(ReplacedPart part, ReplacedMethod method, Transform replaceTransform)
        {
            if (replaceTransform == null)
            {
                RemoveReplacedTransform(part);
                return;
            }
            replacedTransforms[part] = replaceTransform;
            InputModifier.InputTransform input = GetInput(part);
            if (input != null)
            {
                input.ReplacedTransform = replaceTransform;
                input.IsReplaceInput = true;
            }
        }

        /// <summary>
        /// An unrecorded part is a no-op. The input keeps its ReplacedTransform; only
        /// IsReplaceInput is cleared.
        /// </summary>
        public void RemoveReplacedTransform(ReplacedPart part)
        {
            if (!replacedTransforms.Remove(part))
            {
                return;
            }
            InputModifier.InputTransform input = GetInput(part);
            if (input != null)
            {
                input.IsReplaceInput = false;
            }
        }

        /// <summary>
        /// Returns null when the avatar, its controller or its input modifier is missing. Every
        /// part other than LeftHand maps to the right controller.
        /// </summary>
        private InputModifier.InputTransform GetInput(ReplacedPart part)
        {
            if (avatar == null || avatar.avatarController == null || avatar.avatarController.InputModifier == null)
            {
                return null;
            }
            InputModifier modifier = avatar.avatarController.InputModifier;
            return part == ReplacedPart.LeftHand ? modifier.ReplacedLeftController : modifier.ReplacedRightController;
        }
    }
}
