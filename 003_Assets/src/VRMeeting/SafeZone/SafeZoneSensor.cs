using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.SafeZone;

namespace VRMeeting.SafeZone
{
    /// <summary>
    /// On the local user's avatar: while the user's safe zone is on, tells when another user's avatar comes into it
    /// (and when it leaves), measured on the floor from the user's head
    /// </summary>
    public class SafeZoneSensor : MonoBehaviour
    {
        /// <summary>
        /// Ids of other users now inside the zone. An event fires only when an id is actually added
        /// or removed, so each enter and each leave is sent once.
        /// </summary>
        private readonly HashSet<string> usersInSafeZone = new HashSet<string>();
        /// <summary>
        /// Reused scratch list, so ids can be collected while the set is iterated and removed
        /// afterwards.
        /// </summary>
        private readonly List<string> usersLeft = new List<string>();

        public bool IsUserInSafeZone(string userId)
        {
            return usersInSafeZone.Contains(userId);
        }

        private void Update()
        {
            // The feature being off or a missing dependency counts as everyone leaving, so no user
            // stays marked inside.
            if (SafeZoneDevice.ForceDisableSafeZoneFeature || !SafeZoneDevice.SelfEnableSafeZone ||
                VRMeetingAvatarManager.instance == null || VRSystem.instance == null || VRSystem.instance.HmdManager == null ||
                VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                LeaveAll();
                return;
            }

            Vector3 selfPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            float radius = SafeZoneDevice.SelfSafeZoneRadius;
            Dictionary<string, VRMeetingAvatar> others = VRMeetingAvatarManager.instance.OtherPlayersAvatars;

            foreach (KeyValuePair<string, VRMeetingAvatar> pair in others)
            {
                Transform otherHead = pair.Value != null ? pair.Value.hmd : null;
                // Avatars without a head transform are skipped and keep their previous inside or
                // outside state.
                if (otherHead == null)
                {
                    continue;
                }
                Vector3 offset = otherHead.position - selfPosition;
                // Height is ignored and only floor distance counts. Example: other head at (1,
                // 1.8, 1), own head at (0, 1.6, 0) gives about 1.41.
                offset.y = 0f;
                // Strict less-than, so a user exactly on the radius is outside.
                bool isInside = offset.magnitude < radius;
                if (isInside && usersInSafeZone.Add(pair.Key))
                {
                    EventBus.TriggerEvent(new EnterSafeZoneEvent(pair.Key, SafeZoneDevice.SelfSafeZoneHideNameCard));
                }
                else if (!isInside && usersInSafeZone.Remove(pair.Key))
                {
                    EventBus.TriggerEvent(new LeaveSafeZoneEvent(pair.Key));
                }
            }

            // users whose avatars are gone have left too
            usersLeft.Clear();
            // Removing from a HashSet inside its own foreach throws, hence collect first and
            // remove in a second loop.
            foreach (string userId in usersInSafeZone)
            {
                if (!others.ContainsKey(userId))
                {
                    usersLeft.Add(userId);
                }
            }
            foreach (string userId in usersLeft)
            {
                usersInSafeZone.Remove(userId);
                EventBus.TriggerEvent(new LeaveSafeZoneEvent(userId));
            }
        }

        /// <summary>
        /// Disabling sends a leave event for every user still inside.
        /// </summary>
        private void OnDisable()
        {
            LeaveAll();
        }

        private void LeaveAll()
        {
            if (usersInSafeZone.Count == 0)
            {
                return;
            }
            usersLeft.Clear();
            usersLeft.AddRange(usersInSafeZone);
            // The set is emptied before the events fire, so handlers calling IsUserInSafeZone
            // already get false.
            usersInSafeZone.Clear();
            foreach (string userId in usersLeft)
            {
                EventBus.TriggerEvent(new LeaveSafeZoneEvent(userId));
            }
        }
    }
}
