/*
 * Shows one day's sessions as a scrolling popup list and owns the rows it creates. OpenAgenda
 * destroys any earlier rows, then builds one row per item from the template under the scroll
 * content, copies each item's session data into a new CalendarItemData component on the row,
 * resets the scroll offset, shows the panel, and raises CalendarAgendaOpenedEvent. OnClosePanel
 * raises CalendarAgendaClosedEvent, hides the panel and destroys the rows. Clicking a row raises a
 * session-info event at this panel's pose and then hides the agenda.
 */
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Marker event with no payload, raised at the end of OpenAgenda.
    /// </summary>
    public class CalendarAgendaOpenedEvent
    {

    }
    
    /// <summary>
    /// Marker event with no payload, raised first in OnClosePanel.
    /// </summary>
    public class CalendarAgendaClosedEvent
    {

    }
    
    public class AltatroCalendarSmallAgendaController : MonoBehaviour
    {
        /// <summary>
        /// Rows created by OpenAgenda. The list is emptied both on close and on reopen, so rows
        /// never pile up.
        /// </summary>
        private readonly List<GameObject> listItem = new List<GameObject>();
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private GameObject itemTemplate;
        [SerializeField] private GameObject scrollContent;



        public void OnClosePanel()
        {
            Debug.Log("[AltatroCalendarSmallAgendaController]:[OnClosePanel]");
            EventBus.TriggerEvent(new CalendarAgendaClosedEvent());

            gameObject.SetActive(false);
            
            for (int i = 0; i < listItem.Count; i++)
            {
                Destroy(listItem[i]);
            }
            listItem.Clear();
        }


        public void OpenAgenda(List<CalendarItemData> listData)
        {
            Debug.Log("[AltatroCalendarSmallAgendaController]:[OpenAgenda]");

            titleText.text = LanguageManager.Instance.GetTextValue("STRING_VFB_Dashboard_Title_Sessions");

            // initialize session item
            for (int i = 0; i < listItem.Count; i++)
            {
                Destroy(listItem[i]);
            }

            listItem.Clear();


            // create session item
            for (int i = 0; i < listData.Count; i++)
            {
                GameObject itemObject = Instantiate(itemTemplate);
                // Only dynamicSessionData is copied from the source item. GetRoomName and
                // SetTimeText run after it is assigned.
                itemObject.AddComponent<CalendarItemData>();
                itemObject.GetComponent<CalendarItemData>().dynamicSessionData = listData[i].dynamicSessionData;
                itemObject.GetComponent<CalendarItemData>().GetRoomName();
                itemObject.GetComponent<CalendarItemData>().SetTimeText();
                

                // set to the content of scroll view
                itemObject.transform.SetParent(scrollContent.transform);
                itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                itemObject.SetActive(true);

                listItem.Add(itemObject);
            }

            // Returns the content to its anchored origin, so a reopened list does not keep the old
            // scroll offset.
            scrollContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            
            gameObject.SetActive(true);
            
            EventBus.TriggerEvent(new CalendarAgendaOpenedEvent());
        }

        /// <summary>
        /// Expects a row made by OpenAgenda; an object without CalendarItemData is rejected with an
        /// error log.
        /// </summary>
        public void OnClickSessionItem(GameObject go)
        {
            Debug.Log("[AltatroCalendarSmallAgendaController]:[OnClickSessionItem]");

            CalendarItemData theController = go.GetComponent<CalendarItemData>();
            if (theController == null)
            {
                Debug.LogError("[AltatroCalendarSmallAgendaController]:[OnClickSessionItem]: error: the session data is null");
                return;
            }

            // The single session is wrapped in a one-element DynamicSessionDataArray for the info
            // event, which is placed at this panel's position and rotation.
            DynamicSessionDataArray dynamicRData = new DynamicSessionDataArray();
            dynamicRData.sessions = new DynamicSessionData[1];
            dynamicRData.sessions[0] = theController.dynamicSessionData;
            string dynamicRoomId = dynamicRData.sessions[0].dynamicRoomId;
            string customScene = dynamicRData.sessions[0].customScene;
            string roomName = theController.RoomName;
            
            EventBus.TriggerEvent(new VfbShowDynamicSessionInfoUiEvent(transform.position, transform.rotation.eulerAngles, dynamicRData, dynamicRoomId, roomName, customScene));
            // Raised after the info event, so the agenda hides once the info request is out.
            EventBus.TriggerEvent(new HideAgendaEvent());
        }
    }
}
