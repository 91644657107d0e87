using SmartLocalization;
using UnityEngine;

namespace VRMeeting.Notification
{
    /// <summary>
    /// A scene singleton. It places notifications through a layout controller once the VR camera
    /// rig exists.
    /// </summary>
    public class VRMeetingNotificationManager : MonoBehaviour
    {
        public enum NotificationPriority
        {
            Low,
            Normal,
            High
        }

        const string DebugMessageHeader = "[VRMeetingNotificationManager]";

        /// <summary>
        /// In seconds.
        /// </summary>
        static readonly float InvalidAccessDisplayDuration = 3f;

        private static VRMeetingNotificationManager notificationManager;

        [SerializeField]
        GameObject vfbInvalidAccessNotificationPrefab;

        private NotificationLayoutController layoutController;

        //
        // Singleton
        // get instance
        //
        public static VRMeetingNotificationManager instance
        {
            get
            {
                // Unity's object test treats a destroyed manager as missing, so it is searched for
                // again.
                if (!notificationManager)
                {
                    notificationManager = FindObjectOfType(typeof(VRMeetingNotificationManager)) as VRMeetingNotificationManager;
                    if (!notificationManager)
                    {
                        // The getter then returns null, so callers must check the result.
                        Debug.LogError("There need to be one active VRMeetingNotificationManager script on a GameObject in your scene.");
                    }
                }

                return notificationManager;
            }
        }

        public Transform NotificationGroupTransform
        {
            get
            {
                // Until the layout exists, notifications are parented to this object.
                return LayoutController != null ? LayoutController.NotificationGroupTransform : transform;
            }
        }

        private NotificationLayoutController LayoutController
        {
            get
            {
                // The layout is created lazily, and only once the head camera and rig root exist.
                // Until then it stays null and is retried on each access.
                if (layoutController == null && CommonComponent.VRSystem.instance != null &&
                    CommonComponent.VRSystem.instance.HmdManager != null && CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj != null &&
                    CommonComponent.VRSystem.instance.CameraRigRoot != null)
                {
                    layoutController = new NotificationLayoutController(this);
                }

                return layoutController;
            }
        }

        void Update()
        {
            // Reads the field rather than the property, so Update never creates the layout.
            if (layoutController != null)
            {
                layoutController.UpdateController();
            }
        }

        public void InsertNotification(GameObject notificationObj, NotificationPriority priority)
        {
            // Without a layout the notification is not inserted, and the call does nothing else.
            if (LayoutController != null)
            {
                LayoutController.InsertNotification(notificationObj, priority);
            }
        }

        public void RemoveNotification(GameObject notificationObj)
        {
            // Reads the field, so removing a notification never creates the layout.
            if (layoutController != null)
            {
                layoutController.RemoveNotification(notificationObj);
            }
        }

        /// <summary>
        /// The user has no permission to enter the space
        /// </summary>
        public void ShowAccessInvalidNotification()
        {
            ShowVfbInvalidAccessNotification(LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_NoPermission"));
        }

        /// <summary>
        /// The meeting room is locked by its host
        /// </summary>
        public void ShowRoomLockedNotification()
        {
            ShowVfbInvalidAccessNotification(LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked"));
        }

        private void ShowVfbInvalidAccessNotification(string msg)
        {
            Debug.Log(DebugMessageHeader + "[ShowVfbInvalidAccessNotification] " + msg);

            if (vfbInvalidAccessNotificationPrefab == null)
            {
                Debug.LogWarning(DebugMessageHeader + "[ShowVfbInvalidAccessNotification] vfbInvalidAccessNotificationPrefab is null");
                return;
            }

            var notificationObj = Instantiate(vfbInvalidAccessNotificationPrefab);
            // Setting parent keeps the world pose, so the local pose is reset afterward to sit at
            // the group's origin.
            notificationObj.transform.parent = NotificationGroupTransform;
            notificationObj.transform.localPosition = Vector3.zero;
            notificationObj.transform.localRotation = Quaternion.identity;

            var controller = notificationObj.GetComponent<VfbInvalidAccessNotificationController>();
            if (controller != null)
            {
                // Shown for InvalidAccessDisplayDuration, 3 seconds.
                controller.SetConnectionStatusNotificationInfo(VfbInvalidAccessNotificationView.NotificationIcon.Error, msg, InvalidAccessDisplayDuration);
            }
        }
    }
}
