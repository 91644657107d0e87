/*
 * Arranges notification objects in a horizontal row on a group object floating in front of the VR
 * head. The constructor creates the group at a fixed head-relative offset. UpdateController,
 * called repeatedly, carries the group with the camera rig, eases it back toward that offset,
 * turns it along the line of sight, and slides each object toward its slot. InsertNotification and
 * RemoveNotification keep the list in priority order and recompute the slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class NotificationLayoutController
    {
        /// <summary>
        /// Expressed in head-local space: 0.05 units down and 1 unit ahead, horizontally centered.
        /// </summary>
        public static readonly Vector3 LayoutOffset = new Vector3(0f, -0.05f, 1.0f);
        /// <summary>
        /// This is the fraction of the remaining gap covered per UpdateController call, so the gap
        /// shrinks by 10% each call.
        /// </summary>
        static readonly float GroupMovingSpeed = 0.1f;
        static readonly float IconMovingSpeed = 0.1f;
        static readonly float IconDistance = 0.28f;

        Transform notificationGroupTransform;
        public Transform NotificationGroupTransform
        {
            get
            {
                return notificationGroupTransform;
            }
        }
        /// <summary>
        /// The group's position in camera-rig local space. It is saved after each update so that
        /// rig movement carries the group along.
        /// </summary>
        Vector3 toCameraRigPos;

        class NotificationItem
        {
            public GameObject notificationObj;
            public VRMeetingNotificationManager.NotificationPriority priority;
            public Vector3 targetOffset;
       
            public NotificationItem(GameObject notificationObj, VRMeetingNotificationManager.NotificationPriority priority)
            {
                this.notificationObj = notificationObj;
                this.priority = priority;
            }
        }
        List<NotificationItem> notifications;


        public NotificationLayoutController(VRMeetingNotificationManager notificationManager)
        {
            notificationGroupTransform = new GameObject("NotificationGroup").transform;
            notificationGroupTransform.parent = notificationManager.transform;
            notificationGroupTransform.position = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.TransformPoint(LayoutOffset);
            toCameraRigPos = CommonComponent.VRSystem.instance.CameraRigRoot.transform.InverseTransformPoint(notificationGroupTransform.position);

            notifications = new List<NotificationItem>();
        }

        public void UpdateController()
        {
            // Group
            Transform cameraRigTransform = CommonComponent.VRSystem.instance.CameraRigRoot.transform;
            // Re-applies the saved rig-local position, so a moved rig drags the group with it
            // instead of leaving it behind in world space.
            notificationGroupTransform.position = cameraRigTransform.TransformPoint(toCameraRigPos);

            Transform cameraHeadTransform = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 toHead = cameraHeadTransform.InverseTransformPoint(notificationGroupTransform.position);
            // Example: if the head turned so the group sits at local (0.3, -0.05, 1), one call
            // moves it to (0.27, -0.05, 1).
            notificationGroupTransform.position = cameraHeadTransform.TransformPoint(Vector3.Lerp(toHead, LayoutOffset, GroupMovingSpeed));

            Vector3 targetDir = notificationGroupTransform.position - cameraHeadTransform.position;
            // Looks at a point beyond the group on the head-to-group line, so the group's forward
            // axis points away from the head.
            notificationGroupTransform.LookAt(notificationGroupTransform.position + targetDir, Vector3.up);

            toCameraRigPos = cameraRigTransform.InverseTransformPoint(notificationGroupTransform.position);

            // Icon
            foreach(NotificationItem item in notifications)
            {
                // Snapping within 0.1 units lets the easing, which only covers 10% of the gap per
                // call, actually finish.
                if (Vector3.Distance(item.targetOffset, item.notificationObj.transform.localPosition) < 0.1f)
                {
                    item.notificationObj.transform.localPosition = item.targetOffset;
                }
                else
                {
                    item.notificationObj.transform.localPosition = Vector3.Lerp(item.notificationObj.transform.localPosition, item.targetOffset, IconMovingSpeed);
                }
            }
        }

        public void InsertNotification(GameObject notificationObj, VRMeetingNotificationManager.NotificationPriority priority)
        {
            int insertIndex = notifications.Count;

            for (int i = 0; i < notifications.Count; i++)
            {
                // Inserts before the first item of lower priority, so the list stays in descending
                // priority and a newcomer goes after equal ones. With priorities 2, 1, 1, a new 1
                // goes to index 3 and a new 2 to index 1.
                if (priority > notifications[i].priority)
                {
                    insertIndex = i;
                    break;
                }
            }

            notifications.Insert(insertIndex, new NotificationItem(notificationObj, priority));

            notificationObj.transform.parent = notificationGroupTransform;
            notificationObj.transform.localRotation = Quaternion.identity;

            UpdateIconOffset();
            // The new object jumps straight to its slot, while the others slide to their shifted
            // slots.
            notificationObj.transform.localPosition = notifications[insertIndex].targetOffset;
        }

        public void RemoveNotification(GameObject notificationObj)
        {
            // Only the list entry is removed; the object keeps its parent and is not destroyed.
            notifications.RemoveAll(item => item.notificationObj == notificationObj);
            UpdateIconOffset();
        }

        void UpdateIconOffset()
        {
            if (notifications.Count == 0)
            {
                return;
            }

            // Centers the row on the group origin. With 3 items, leftPosX is 0.28 and the slots
            // are x = 0.28, 0 and -0.28, with index 0 at the most positive x.
            float leftPosX = (IconDistance * (notifications.Count - 1)) / 2f;

            for (int i = 0; i < notifications.Count; i++)
            {
                notifications[i].targetOffset = new Vector3(leftPosX - (IconDistance * i), 0f, 0f);
            }
        }
    }
}
