/*
 * Builds a dropdown of clock times spaced a fixed number of minutes apart, from a start time to an
 * end time inclusive. SetStartToEndTime sets the range and step, GenerateListItems then creates
 * one item per slot, and SetSelectedTime shows the chosen time as the label. Each item's data is
 * its full DateTime, while its text shows only hours and minutes.
 */
using System;

using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDropDownItemListControllerForTime : VfbDropDownItemListController
    {
        /// <summary>
        /// Step in minutes. It stays at 30 until SetStartToEndTime supplies another value.
        /// </summary>
        private int timeGapInMin = 30;
        private DateTime selectedTime;
        private DateTime startTime;
        private DateTime endTime;

        /// <summary>
        /// Call this before GenerateListItems. Until then, start and end are both the default
        /// DateTime, which yields a single "00:00" item.
        /// </summary>
        public void SetStartToEndTime(DateTime inStartTime, DateTime inEndTime, int inGapInMin)
        {
            startTime = inStartTime;
            timeGapInMin = inGapInMin;
            endTime = inEndTime;
        }

        public override void GenerateListItems()
        {
            Debug.Log("[VfbDropDownItemListControllerForTime][GenerateListItems][Enter] start : " + startTime.ToString("yyyy/MM/dd HH:mm:ss") + ", end : " + endTime.ToString("yyyy/MM/dd HH:mm:ss"));
            TimeSpan tempTimeSpan = endTime - startTime;
            // If the end is earlier than the start, an error is logged and no items are created.
            if (tempTimeSpan.TotalMinutes < 0)
            {
                Debug.LogError("[VfbDropDownItemListControllerForTime][GenerateListItems] end time is ealier than start time");
                return;
            }
            // The cast applies to TotalMinutes, so whole minutes are divided as integers, and the
            // +1 includes the start slot. For example, 09:00 to 11:00 with a 30-minute gap gives
            // 120/30+1 = 5 slots, the last at 11:00. With an end of 11:10, 130/30 = 4, plus 1
            // gives 5, so the leftover 10 minutes add no slot.
            int tempNum = (int)tempTimeSpan.TotalMinutes / timeGapInMin + 1;
            Debug.Log("[VfbDropDownItemListControllerForTime][GenerateListItems] tempTimeSpan.TotalMinutes : " + tempTimeSpan.TotalMinutes.ToString() + ", num : " + tempNum.ToString());
            for (int i = 0; i < tempNum; i++)
            {
                GameObject tempGo = GameObject.Instantiate(dropDownItemTemplete.gameObject, dropDownItemsRoot.transform);
                if (null != tempGo)
                {
                    tempGo.transform.localPosition = Vector3.zero;
                    tempGo.transform.localRotation = Quaternion.identity;
                    tempGo.transform.localScale = Vector3.one;

                    VfbDropDownItemView tempDropDownItemView = tempGo.GetComponent<VfbDropDownItemView>();
                    if (null != tempDropDownItemView)
                    {
                        // Slot i is i gaps after the start. The text uses 24-hour HH:mm, and the
                        // data keeps the full date and time.
                        DateTime tempTime = startTime.AddMinutes(timeGapInMin * i);
                        tempDropDownItemView.SetText(tempTime.ToString("HH:mm"));
                        tempDropDownItemView.SetData(tempTime);

                        tempGo.gameObject.SetActive(true);
                        dropDownListItems.Add(tempDropDownItemView);
                    }
                }
            }
            Debug.Log("[VfbDropDownItemListControllerForTime][GenerateListItems][Leave]");
        }

        /// <summary>
        /// Only hours and minutes are displayed. The date part stays in selectedTime.
        /// </summary>
        public void SetSelectedTime(DateTime inDateTime)
        {
            selectedTime = inDateTime;
            SetText(selectedTime.ToString("HH:mm"));
        }
    }
}
