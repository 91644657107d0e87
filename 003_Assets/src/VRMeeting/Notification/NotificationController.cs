/*
 * Holds an icon texture, icon and text colors and a message, and pushes them to the attached
 * NotificationView whenever one of them is set. Show, Hide, HideImmediate, FadeIn and FadeOut pass
 * straight through to the view, which keeps the opacity state. Awake finds the view and pushes the
 * stored values, so properties set before it are applied then.
 */
using System;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class NotificationController : MonoBehaviour
    {
        private NotificationView notificationView;
        private Texture iconTexture;
        private string message = string.Empty;
        private Color iconColor = Color.white;
        private Color textColor = Color.white;
        /// <summary>
        /// Stored and returned only. Unlike the other setters, its setter does not touch the view.
        /// </summary>
        private float displayDuration = -1f;

        public Texture IconTexture {
            get
            {
                return iconTexture;
            }
            set
            {
                iconTexture = value;
                UpdateView();
            }
        }

        public string Message {
            get
            {
                return message;
            }
            set
            {
                message = value;
                UpdateView();
            }
        }

        public Color IconColor {
            get
            {
                return iconColor;
            }
            set
            {
                iconColor = value;
                UpdateView();
            }
        }

        public Color TextColor {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                UpdateView();
            }
        }

        public float DisplayDuration
        {
            get
            {
                return displayDuration;
            }
            set
            {
                displayDuration = value;
            }
        }

        void Awake()
        {
            notificationView = GetComponent<NotificationView>();
            // Before this point, setters only store values, because UpdateView skips a null view.
            UpdateView();
        }

        public void Show()
        {
            notificationView.Show();
        }

        public void Hide()
        {
            notificationView.Hide();
        }

        public void HideImmediate()
        {
            notificationView.HideImmediate();
        }

        public void FadeIn()
        {
            notificationView.FadeIn();
        }

        public void FadeOut(Action callback = null)
        {
            // The view invokes the callback once its fade-out reaches zero, unless another fade
            // stops it first.
            notificationView.FadeOut(callback);
        }

        void UpdateView()
        {
            if (notificationView != null)
            {
                // Icon and text are always pushed together, so changing any one property re-sends
                // all four values.
                notificationView.SetIcon(iconTexture, iconColor);
                notificationView.SetMessage(message, textColor);
            }
        }
    }
}
