/*
 * Fills one agenda row from a CalendarItemData with a title, creator and time range, then picks
 * background and text colors by the item's state. SetUi stores the controller and data that
 * OnClickItem later reads, so it must run before the row can be clicked. A click on an in-meeting
 * row is passed to the agenda controller's OnClickEnterBtn.
 */
using CommonComponent;
using Newtonsoft.Json;
using TMPro;
using Unity.VisualScripting.FullSerializer;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinAgendaItemView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI createrText;
        [SerializeField] private TextMeshProUGUI timeText;

        [SerializeField] private GameObject normalBG;
        [SerializeField] private GameObject selectedBG;

        private AltatroBulletinAgendaController bulletinController;
        private CalendarItemData itemData;

        public void SetUi(AltatroBulletinAgendaController controller, CalendarItemData data)
        {
            bulletinController = controller;
            itemData = data;

            titleText.text = itemData.dynamicSessionData.topic;
            createrText.text = itemData.dynamicSessionData.creatorName;
            string timeFormatString = "";
            // Sessions that start and end on the same calendar date show only 12-hour times, e.g.
            // "09:30 AM - 10:30 AM"; otherwise each end is prefixed with its year and month/day.
            if (itemData.sessionStartTime.Date == itemData.sessionEndTime.Date)
            {
                timeFormatString = itemData.sessionStartTime.ToString("hh:mm tt") + " - " + itemData.sessionEndTime.ToString("hh:mm tt");
            }
            else
            {
                timeFormatString = itemData.sessionStartTime.ToString("yyyy") + " " + itemData.sessionStartTime.ToString("MM/dd") + " " + itemData.sessionStartTime.ToString("hh:mm tt") + " - " + itemData.sessionEndTime.ToString("yyyy") + " " + itemData.sessionEndTime.ToString("MM/dd") + " " + itemData.sessionEndTime.ToString("hh:mm tt");
            }

            timeText.text = timeFormatString;

            // The branches are checked in this order, so an item that is both expired and removed
            // is grayed out without the strikethrough.
            if (itemData.IsExpired)
            {
                normalBG.SetActive(true);
                selectedBG.SetActive(false);
                titleText.color = Color.gray;
                createrText.color = Color.gray;
                timeText.color = Color.gray;
            }
            else if (itemData.IsRemoved)
            {
                normalBG.SetActive(true);
                selectedBG.SetActive(false);
                titleText.color = Color.white;
                // Muted blue-gray used for secondary text in both the removed and the default
                // states.
                createrText.color = new Color(180f / 255f, 200f / 255f, 215f / 255f);
                timeText.color = new Color(180f / 255f, 200f / 255f, 215f / 255f);
                // The <s> rich-text tag makes TextMeshPro draw the topic struck through; it
                // replaces the plain topic set above.
                titleText.text = "<s>" + itemData.dynamicSessionData.topic + "</s>";
            }
            else if (itemData.IsInMeeting)
            {
                normalBG.SetActive(false);
                selectedBG.SetActive(true);
                titleText.color = Color.white;
                createrText.color = Color.white;
                timeText.color = Color.white;
            }
            else
            {
                normalBG.SetActive(true);
                selectedBG.SetActive(false);
                titleText.color = Color.white;
                createrText.color = new Color(180f / 255f, 200f / 255f, 215f / 255f);
                timeText.color = new Color(180f / 255f, 200f / 255f, 215f / 255f);
            }
        }

        public void OnClickItem()
        {
            Debug.Log("[AltatroBulletinAgendaItemView]:[OnClickItem]");
            // Rows in any other state ignore the click apart from the log line.
            if (itemData.IsInMeeting)
            {
                Debug.Log("[AltatroBulletinAgendaItemView]:[OnClickItem]: in meeting");
                bulletinController.OnClickEnterBtn();
            }
        }
    }
}
