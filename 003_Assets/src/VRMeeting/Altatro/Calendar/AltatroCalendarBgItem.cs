/*
 * Turns a press on a calendar background cell into a request to open the create-session panel.
 * Each cell stands for one day and one start hour. The cell also keeps its collider switched off
 * while it is scrolled outside the visible band. OnPressDown marks this cell. The matching
 * OnPressUp broadcasts a reset that clears every cell's pending press, rejects slots before the
 * current hour, then builds a session model with a 30-minute range and fires EventBus events to
 * open the panel. SetDateTime and SetSize give the cell its day and size, and Update polls the
 * scroll content's position every frame.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Placard;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.AltatroHomeUI.Events;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Carries no data. Every enabled cell listens for it and clears its pending press, so once any
    /// press completes, every cell needs a fresh press-down.
    /// </summary>
    [System.Serializable]
    public class ResetCalendarBgItemPressEvent
    {

    }

    public class AltatroCalendarBgItem : MonoBehaviour
    {
        /// <summary>
        /// Hour of day for this cell, combined with dateTime to form the slot time. The DateTime
        /// constructor throws for values outside 0 to 23.
        /// </summary>
        [SerializeField]
        private int startHour = 0;
        /// <summary>
        /// Used both to find the parent controller in OnEnable and as the pose for the
        /// create-session panel.
        /// </summary>
        [SerializeField]
        private GameObject windowRoot;

        [SerializeField]
        private GameObject contentRoot;

        private AltatroCalendarController calendaController = null;

        private DateTime dateTime;

        /// <summary>
        /// Set by OnPressDown and cleared by the reset event; null means no press is pending.
        /// </summary>
        private GameObject tempPressObj = null;

        private RectTransform contentRootRect;
        /// <summary>
        /// Last content y seen by Update. It starts at 0, so no visibility check runs until the
        /// content moves off 0.
        /// </summary>
        private float contentRootY;

        BoxCollider boxCollider;
        /// <summary>
        /// The cell's anchored y, captured only in OnEnable; moves of the cell itself are not seen
        /// until it is re-enabled.
        /// </summary>
        float myRectHeight;



        /// <summary>
        /// The subscription here is paired with the unsubscribe in OnDisable, so disabled cells
        /// ignore resets.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<ResetCalendarBgItemPressEvent>(OnResetCalendarBgItemPressEvent);

            calendaController = this.windowRoot.GetComponentInParent<AltatroCalendarController>();
            myRectHeight = this.GetComponent<RectTransform>().anchoredPosition.y;

            boxCollider = this.GetComponent<BoxCollider>();
            contentRootRect = contentRoot.GetComponent<RectTransform>();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ResetCalendarBgItemPressEvent>(OnResetCalendarBgItemPressEvent);
        }

        private void Update()
        {
            if (boxCollider != null)
            {
                if (contentRootRect != null)
                {
                    // Recalculates only when the content has moved since the last frame.
                    if (contentRootRect.anchoredPosition.y != contentRootY)
                    {
                        float offsetY = contentRootRect.anchoredPosition.y * -1f;
                        // Worked example: content y 200 and a multi-day height of 0 give offsetY
                        // -200 and areaHeight -600. A cell at y -300 lies inside the band and
                        // keeps its collider; a cell at -100 or -700 loses it.
                        float areaHeight = contentRootRect.anchoredPosition.y * -1f - 400f;

                        if(calendaController != null)
                        {
                            areaHeight += calendaController.GetMultiDayContentHeight();
                        }

                        if (myRectHeight > offsetY || myRectHeight < areaHeight)
                        {
                            boxCollider.enabled = false;
                        }
                        else
                        {
                            boxCollider.enabled = true;
                        }

                        contentRootY = contentRootRect.anchoredPosition.y;
                    }
                }
            }
        }

        public void SetDateTime(DateTime date)
        {
            Debug.Log("[AltatroCalendarBgItem]:[SetDateTime]: " + this.dateTime.ToString("yyyy/MM/dd"));
            this.dateTime = date;
        }

        public void SetSize(float width, float height)
        {
            Debug.Log("[AltatroCalendarBgItem]:[SetSize]");
            // The visual size is set before the collider, which is sized from the same values.
            this.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

            if (this.GetComponent<BoxCollider>())
            {
                // A 100 by 40 cell gets a 98 by 38 box centered at x 50, so the box spans local x
                // 1 to 99.
                this.GetComponent<BoxCollider>().size = new Vector3(width - 2f, height - 2f, 1f);
                this.GetComponent<BoxCollider>().center = new Vector3(width * 0.5f, 0f, 0f);
            }
        }

        public void OnPressDown()
        {
            this.tempPressObj = this.gameObject;
        }

        public void OnPressUp()
        {
            // A release with no matching press-down on this cell does nothing.
            if (this.tempPressObj == null)
            {
                return;
            }

            if (this.tempPressObj != this.gameObject)
            {
                return;
            }

            // Cleared before any checks, so even a rejected past slot consumes the press.
            EventBus.TriggerEvent(new ResetCalendarBgItemPressEvent());
            Debug.Log("[AltatroCalendarBgItem]:[OnPressUp]: date: " + this.dateTime.ToString("yyyy/MM/dd"));
            Debug.Log("[AltatroCalendarBgItem]:[OnPressUp]: startHour: " + this.startHour.ToString());

            // Now is truncated to the start of its hour, so the current hour's slot still passes.
            // At 14:40 a 14:00 slot today is accepted and a 13:00 slot is rejected.
            DateTime tempTime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour, 0, 0);
            DateTime selTime = new DateTime(this.dateTime.Year, this.dateTime.Month, this.dateTime.Day, this.startHour, 0, 0);
            if (selTime < tempTime)
            {
                return;
            }

            this.ShowCreateSessionPanel();
        }

        private void ShowCreateSessionPanel()
        {
            Debug.Log("[AltatroCalendarBgItem]:[ShowCreateSessionPanel]");
            VfbDynamicSessionUiModel uiModel = new VfbDynamicSessionUiModel();
            DateTime selectDate = System.DateTime.Now;
            DateTime selectEndDate = System.DateTime.Now;
            DateTime tempTime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour, 0, 0);

            DateTime selTime = new DateTime(this.dateTime.Year, this.dateTime.Month, this.dateTime.Day, startHour, 0, 0);
            // Slots after the current hour start on the hour. For example, a 16:00 slot opens as
            // 16:00 to 16:30.
            if (selTime > tempTime)
            {
                selectDate = new DateTime(this.dateTime.Year, this.dateTime.Month, this.dateTime.Day, startHour, 0, 0);
                selectEndDate = selectDate.AddMinutes(30);
            }
            else
            {
                // Reached only for the current hour's slot, because OnPressUp already rejects
                // earlier ones. At 14:40 the range becomes 14:30 to 15:00; at 14:10 it becomes
                // 14:00 to 14:30.
                if (System.DateTime.Now.Minute >= 30)
                {
                    selectDate = new DateTime(this.dateTime.Year, this.dateTime.Month, this.dateTime.Day, startHour, 30, 0);
                    selectEndDate = selectDate.AddMinutes(30);
                }
                else
                {
                    selectDate = new DateTime(this.dateTime.Year, this.dateTime.Month, this.dateTime.Day, startHour, 0, 0);
                    selectEndDate = selectDate.AddMinutes(30);
                }
            }

            Debug.Log("[AltatroCalendarBgItem]:[ShowCreateSessionPanel]: startDateTime: " + selectDate.ToString("yyyy/MM/dd/HH mm ss"));
            Debug.Log("[AltatroCalendarBgItem]:[ShowCreateSessionPanel]: endDateTime: " + selectEndDate.ToString("yyyy/MM/dd/HH mm ss"));

            uiModel.MultiDaySelectedStartTime = selectDate;
            uiModel.MultiDaySelectedEndTime = selectEndDate;

            uiModel.MultiDaySelectedDate = selectDate;
            uiModel.MultiDaySelectedEndDate = selectEndDate;

            uiModel.ReminderTime = 900; // 15 分鐘

            if(this.calendaController != null)
            {
                // Outside month view the start time is locked; with no controller it is left
                // unlocked.
                if (this.calendaController.CalendarViewType != AltatroCalendarController.ViewType.Month)
                {
                    uiModel.isFixStartTime = true;
                }
            }

            Vector3 newPos = Vector3.zero;
            Vector3 newEuler = Vector3.zero;

            // Falls back to a pose one unit in front of the player, turned to the headset's yaw
            // only.
            if (this.windowRoot != null)
            {
                newPos = windowRoot.transform.position;
                newEuler = windowRoot.transform.eulerAngles;
            }
            else
            {
                newPos = VRMeeting.UI.VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1f);
                newEuler = new Vector3(0f, VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0);
            }

            // These three events fire in this order, so the scroll position is stored and the
            // agenda hidden before the panel opens.
            EventBus.TriggerEvent(new SetCalendarTempScrollPositionEvent());
            EventBus.TriggerEvent(new HideAgendaEvent());
            EventBus.TriggerEvent(new VfbShowCreateSessionUiEvent(newPos, newEuler, uiModel, false));
        }
        private void OnResetCalendarBgItemPressEvent(ResetCalendarBgItemPressEvent evt)
        {
            this.tempPressObj = null;
        }
    }
}
