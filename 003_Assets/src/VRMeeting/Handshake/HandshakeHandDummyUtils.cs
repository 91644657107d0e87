using UnityEngine;
using VRAvatar.AvatarCreator;

namespace VRMeeting.Handshake
{
    /// <summary>
    /// Places the handshake dummy of a hand (the point the other hand grabs), in the hand bone's space:
    /// in front of the palm by the palm lengths of both avatars, to the thumb side of the hand
    /// </summary>
    public static class HandshakeHandDummyUtils
    {
        // palm length of a realistic avatar; the default dummy sits two palm lengths out
        private const float DefaultPalmLength = 0.0802f;
        /// <summary>
        /// Offset along local z toward the thumb. The sign flips between right and left hands.
        /// </summary>
        private const float ThumbSideOffset = 0.071f;
        private static readonly Vector3 DummyEulerAngles = new Vector3(0f, 180f, 0f);

        /// <param name="dummy">Dummy under the hand bone</param>
        /// <param name="isRightHand">Right hand dummy</param>
        /// <param name="avatarType">Type of the avatar that owns the dummy</param>
        /// <param name="otherAvatarType">Type of the avatar whose hand comes to the dummy</param>
        /// <param name="isSelf">The dummy is on the local user's avatar</param>
        public static void AssignDummyOffset(Transform dummy, bool isRightHand, AvatarType avatarType, AvatarType otherAvatarType, bool isSelf)
        {
            if (dummy == null)
            {
                return;
            }
            // Two realistic avatars give 0.0802 + 0.0802 = 0.1604. A stylized avatar with a
            // realistic one gives 0.06817 + 0.0802 = 0.14837.
            float reach = GetPalmLength(avatarType) + GetPalmLength(otherAvatarType);
            // Both palm lengths are applied along local -x, in front of the palm. The y offset is
            // always zero.
            dummy.localPosition = new Vector3(-reach, 0f, isRightHand ? -ThumbSideOffset : ThumbSideOffset);
            dummy.localEulerAngles = DummyEulerAngles;
        }

        /// <summary>
        /// Palm length by avatar type: the cartoon and stylized bodies have smaller hands
        /// </summary>
        public static float GetPalmLength(AvatarType avatarType)
        {
            switch (avatarType)
            {
                case AvatarType.Stylized:
                case AvatarType.CartoonVrm:
                case AvatarType.Cartoon2Vrm:
                case AvatarType.CartoonFullBodyVrm:
                    // 0.0802 * 0.85 = 0.06817.
                    return DefaultPalmLength * 0.85f;
                default:
                    return DefaultPalmLength;
            }
        }
    }
}
