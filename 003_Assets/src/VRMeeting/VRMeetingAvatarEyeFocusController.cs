/*
 * Steers an avatar's eye focus toward the nearest other avatar's head and fades an IK weight in or
 * out each frame. Initialize must run first to cache the avatar and its head bone. UpdateEyeFocus
 * checks other players' avatars and, for a remote avatar, the local self avatar. It takes the
 * closest one within 1.5 units and tests whether it lies within 30 degrees of the head bone's
 * forward direction. If so, the weight blends toward 1 and the focus position is set; otherwise
 * the weight fades toward 0 at half speed.
 */
using System.Collections.Generic;
using UnityEngine;
using VRAvatar;

namespace VRMeeting
{
    public class VRMeetingAvatarEyeFocusController
    {
        /// <summary>
        /// Used as a per-second Lerp factor. At 60 fps, 5/60 ≈ 0.083, so each frame closes about 8%
        /// of the gap.
        /// </summary>
        private static readonly float LookAtSpeed = 5f;
        private static readonly float LookAtDistThreshold = 1.5f;
        private static readonly float LookAtAngleThreshold = 30f;

        private VRMeetingAvatar avatar;

        private Transform avatarHeadBone;
        /// <summary>
        /// Persists between calls so the blend continues smoothly across frames.
        /// </summary>
        private float ikWeight;

        public void Initialize(VRMeetingAvatar avatar)
        {
            this.avatar = avatar;
            avatarHeadBone = this.avatar.avatarController.Animator.GetBoneTransform(HumanBodyBones.Head);
            ikWeight = 0;
        }

        public void UpdateEyeFocus()
        {
            // Only None or Custom eye tracking is driven here; other types return without touching
            // the weight.
            if (avatar.avatarController.EyeTrackingType != VRAvatar.EyeTrackingType.None && avatar.avatarController.EyeTrackingType != VRAvatar.EyeTrackingType.Custom)
            {
                return;
            }

            Transform focusAvatarHmd;
            float closestAvatarDist = float.MaxValue;
            string closestAvatarUserId = string.Empty;
            Dictionary<string, VRMeetingAvatar> otherPlayerAvatars = VRMeetingAvatarManager.instance.OtherPlayersAvatars;

            foreach (string userId in otherPlayerAvatars.Keys)
            {
                if (userId == avatar.userId)
                    continue;

                float dist = Vector3.Distance(otherPlayerAvatars[userId].avatarController.Head.position, avatar.avatarController.Head.position);

                if (dist < closestAvatarDist)
                {
                    closestAvatarUserId = userId;
                    closestAvatarDist = dist;
                }
            }

            // Remote avatars also consider the local user's avatar; the local avatar skips this
            // check.
            if (!avatar.isLocal && VRMeetingAvatarManager.instance.SelfAvatar != null)
            {
                float dist = Vector3.Distance(avatar.avatarController.Head.position, VRMeetingAvatarManager.instance.SelfAvatar.avatarController.Head.position);

                if (dist < closestAvatarDist)
                {
                    closestAvatarUserId = VRMeetingAvatarManager.instance.SelfAvatar.avatarController.UserId;
                    closestAvatarDist = dist;
                }
            }

            if (closestAvatarUserId != string.Empty && closestAvatarDist < LookAtDistThreshold)
            {
                // 로컬
                if (VRMeetingAvatarManager.instance.SelfAvatar != null && closestAvatarUserId == VRMeetingAvatarManager.instance.SelfAvatar.userId)
                {
                    // For the local user, the target is OriginHmd rather than the head transform.
                    focusAvatarHmd = VRMeetingAvatarManager.instance.SelfAvatar.avatarController.OriginHmd;
                }
                else
                {
                    focusAvatarHmd = otherPlayerAvatars[closestAvatarUserId].avatarController.Head;
                }
            }
            else
            {
                focusAvatarHmd = null;
            }

            // The angle runs from the head bone's forward direction to the vector from this
            // avatar's FinalHmd to the target.
            if (focusAvatarHmd != null && Vector3.Angle(avatarHeadBone.forward, focusAvatarHmd.position - avatar.avatarController.FinalHmd.position) < LookAtAngleThreshold)
            {
                // Lerp only approaches 1 asymptotically, so the weight snaps to 1 once it passes
                // 0.99.
                if (ikWeight < 0.99f)
                {
                    ikWeight = Mathf.Lerp(ikWeight, 1f, LookAtSpeed * Time.deltaTime);
                }
                else
                {
                    ikWeight = 1f;
                }
                // The focus position is updated only while focused, so during fade-out the last
                // target stays in place.
                avatar.avatarController.EyeFocusPosition = focusAvatarHmd.position;
            }
            else
            {
                if (ikWeight > 0.01f)
                {
                    // Fade-out uses half the speed, e.g. 2.5/60 ≈ 4% per frame at 60 fps.
                    ikWeight = Mathf.Lerp(ikWeight, 0, LookAtSpeed * 0.5f * Time.deltaTime);
                }
                else
                {
                    ikWeight = 0;
                }
            }
            avatar.avatarController.EyeFocusWeight = ikWeight;
        }
    }
}
