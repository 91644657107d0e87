using System;
using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.Dashboard
{
    /// <summary>
    /// One session item of the dashboard: writes the session's texts into the item's labels (found by name under the item).
    /// </summary>
    public class AltatroDashboardItemView : MonoBehaviour
    {
        /// <summary>
        /// Only stored here; setting it changes no label.
        /// </summary>
        public string RoomPhotoScene { get; private set; }

        public void SetRoomPhoto(string customScene)
        {
            RoomPhotoScene = customScene;
        }

        public void SetTitleText(string title)
        {
            SetLabel("Title", title);
        }

        public void SetCreaterNameText(string creatorName)
        {
            SetLabel("CreatorName", creatorName);
        }

        public void SetRoomNameText(string roomName)
        {
            SetLabel("RoomName", roomName);
        }

        public void SetTimeText(DateTime startTime, DateTime endTime)
        {
            // "HH" is the 24-hour clock, e.g. 9:05 to 14:30 shows "09:05 - 14:30". Times are
            // printed as given, with no time zone change.
            SetLabel("Time", startTime.ToString("HH:mm") + " - " + endTime.ToString("HH:mm"));
        }

        private void SetLabel(string labelName, string text)
        {
            // Finds only by name or path below this item. A missing label or one without
            // TextMeshProUGUI is skipped silently.
            var label = transform.Find(labelName);
            var tmp = label != null ? label.GetComponent<TextMeshProUGUI>() : null;
            if (tmp != null)
            {
                tmp.text = text;
            }
        }
    }
}
