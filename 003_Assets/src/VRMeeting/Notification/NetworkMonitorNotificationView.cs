/*
 * Shows one of four status icons and can lock the notification to a set width. The icon method
 * enables the slot whose index matches the enum and disables every other slot below Max. The width
 * method switches the first ContentSizeFitter to unconstrained width and writes the width into the
 * RectTransform.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace VRMeeting.Notification
{
    public class NetworkMonitorNotificationView : ParticipantInfoNotificationView
    {
        public enum NotificationIcon
        {
            Success,
            Notice,
            Error,
            Information,
            Max
        };
        /// <summary>
        /// Needs at least four entries, in enum order. Unassigned entries are skipped.
        /// </summary>
        [SerializeField]
        GameObject[] notificationIcons;

        public void ShowNotificationIcon(NotificationIcon inIcon)
        {
            // Passing Max leaves no slot matched, so all assigned icons are turned off.
            for (int i = 0; i < (int)NotificationIcon.Max; i++)
            {
                if ((int)inIcon == i)
                {
                    if (null != notificationIcons[i])
                    {
                        notificationIcons[i].SetActive(true);
                    }
                    continue;
                }
                if (null != notificationIcons[i])
                {
                    notificationIcons[i].SetActive(false);
                }
            }
        }
        public void SetFixedWidth(float width)
        {
            // The search includes this object. With no fitter found, the following line throws.
            ContentSizeFitter theFit = base.gameObject.GetComponentInChildren<ContentSizeFitter>();
            theFit.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            theFit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            RectTransform rect = theFit.gameObject.GetComponent<RectTransform>();
            // The height in sizeDelta is kept, so the vertical fitter's result survives.
            rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);

        }
    }

}
