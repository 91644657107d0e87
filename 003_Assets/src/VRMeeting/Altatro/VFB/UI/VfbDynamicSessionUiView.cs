using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB.UI
{
    // View of the create / edit session ui: topic, single or multi day date and time, reminder, session id / code,
    // guest access, the chosen space and the choose space page.
    public class VfbDynamicSessionUiView : MonoBehaviour
    {
        [Header("Title")]
        [SerializeField] GameObject createSessionTitleGo;
        [SerializeField] GameObject editSessionTitleGo;
        [SerializeField] GameObject editModeBackBtnGo;
        [SerializeField] GameObject deleteBtnGo;

        [Header("Topic")]
        [SerializeField] TextMeshProUGUI topicText;
        [SerializeField] GameObject topicInputCursorGo;

        [Header("Time")]
        [SerializeField] GameObject selectTimeUiRoot;
        [SerializeField] GameObject singleDayRoot;
        [SerializeField] GameObject multiDayRoot;
        [SerializeField] GameObject singleDayTabSelectedGo;
        [SerializeField] GameObject multiDayTabSelectedGo;
        [SerializeField] TextMeshProUGUI dateText;
        [SerializeField] TextMeshProUGUI multiDayStartDateText;
        [SerializeField] TextMeshProUGUI multiDayEndDateText;
        [SerializeField] GameObject calendarRoot;
        [SerializeField] VfbCalendarController calendar;
        [SerializeField] VfbDropDownItemListControllerForTime startTimeDropDownList;
        [SerializeField] GameObject startTimeDropDownMenuGo;
        [SerializeField] VfbDropDownItemListControllerForTime endTimeDropDownList;
        [SerializeField] GameObject endTimeDropDownMenuGo;
        [SerializeField] VfbDropDownItemListControllerForTime multiDayStartTimeDropDownList;
        [SerializeField] GameObject multiDayStartTimeDropDownMenuGo;
        [SerializeField] VfbDropDownItemListControllerForTime multiDayEndTimeDropDownList;
        [SerializeField] GameObject multiDayEndTimeDropDownMenuGo;

        [Header("Reminder")]
        [SerializeField] VfbDropDownItemListControllerForReminder reminderDropDownList;
        [SerializeField] GameObject reminderDropDownMenuGo;

        [Header("Session id and code, guest")]
        [SerializeField] GameObject generateSessionIdCodeOnGo;
        [SerializeField] GameObject generateSessionIdCodeOffGo;
        [SerializeField] VfbDynamicSessionUiAllowGuestToContainer allowGuestToContainer;

        [Header("Space")]
        [SerializeField] RawImage selectedSpaceImg;
        [SerializeField] TextMeshProUGUI selectedSpaceNameText;
        [SerializeField] TextMeshProUGUI spaceVersionText;
        [SerializeField] GameObject spaceVersionRoot;
        [SerializeField] TextMeshProUGUI spaceOrgMeetingTypeText;
        [SerializeField] TextMeshProUGUI selectedSpaceMaxCcuText;
        [SerializeField] GameObject chooseSpaceBtnGo;
        [SerializeField] GameObject chooseVersionBtnGo;
        [SerializeField] GameObject chooseDynamicSpaceUiRoot;
        [SerializeField] VfbChooseDynamicSpaceUiController chooseDynamicSpaceUi;
        [SerializeField] GameObject spaceConflictUiGo;

        [Header("Buttons and dialogs")]
        [SerializeField] InteractButton nextBtn;
        [SerializeField] VfbDynamicSessionDeleteUiDialog deleteConfirmDialog;

        // The calendar, its month view and the space bulletin hand their slot over as the multi day dates.
        private bool isSingleDay = false;
        private bool generateSessionIdCode = false;
        private string selectedSpaceImgScene = "";

        #region Title and buttons
        /// <summary>
        /// The create title always hides the delete button.
        /// </summary>
        public void ShowCreateSessionTitle()
        {
            SetActive(createSessionTitleGo, true);
            SetActive(editSessionTitleGo, false);
            ShowDeleteBtn(false);
        }

        /// <summary>
        /// This leaves the delete button as it is, so the caller decides whether it shows in edit
        /// mode.
        /// </summary>
        public void ShowEditSessionTitle()
        {
            SetActive(createSessionTitleGo, false);
            SetActive(editSessionTitleGo, true);
        }

        public void ShowEditModeBackBtn(bool inShow)
        {
            SetActive(editModeBackBtnGo, inShow);
        }

        public void ShowDeleteBtn(bool inShow)
        {
            SetActive(deleteBtnGo, inShow);
        }

        /// <summary>
        /// The visual state and the collider are switched together, so a disabled button cannot be
        /// pressed by pointer or touch.
        /// </summary>
        public void SetNextBtnEnable(bool inEnable)
        {
            if (nextBtn != null)
            {
                nextBtn.SetBtnEnable(inEnable);
                nextBtn.SetColliderEnable(inEnable);
            }
        }

        public void ShowDeleteConfirmDialog(bool inShow)
        {
            if (deleteConfirmDialog != null)
            {
                deleteConfirmDialog.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Set the target id before showing the dialog, so the dialog acts on the right session.
        /// </summary>
        public void SetDeleteTargetSessionId(long inSessionId)
        {
            if (deleteConfirmDialog != null)
            {
                deleteConfirmDialog.SetSessionId(inSessionId);
            }
        }

        public void SetUserEmailsForDeleteSession(string[] inEmails)
        {
            if (deleteConfirmDialog != null)
            {
                deleteConfirmDialog.SetUserEmails(inEmails);
            }
        }
        #endregion

        #region Topic
        public void SetTopicText(string inStr)
        {
            topicText.text = inStr;
        }

        public string GetTopicText()
        {
            return topicText.text;
        }

        public void EnableInputTopicCursor()
        {
            SetActive(topicInputCursorGo, true);
        }

        public void DisableInputTopicCursor()
        {
            SetActive(topicInputCursorGo, false);
        }
        #endregion

        #region Date and time
        public void ShowSelectTimeUi(bool inShow)
        {
            SetActive(selectTimeUiRoot, inShow);
        }

        /// <summary>
        /// This is the view's own flag. It starts false and only the tab handlers change it, so it
        /// can differ from the model's IsSingleDay until a tab is clicked.
        /// </summary>
        public bool IsSingleDay()
        {
            return isSingleDay;
        }

        // Bound to the single day / multi day tabs.
        public void OnSingleDayTabClick()
        {
            SetSingleDay(true);
        }

        public void OnMultiDayTabClick()
        {
            SetSingleDay(false);
        }

        /// <summary>
        /// The flag, both roots and both tab highlights are kept in step here.
        /// </summary>
        private void SetSingleDay(bool inSingleDay)
        {
            isSingleDay = inSingleDay;
            SetActive(singleDayRoot, inSingleDay);
            SetActive(multiDayRoot, !inSingleDay);
            SetActive(singleDayTabSelectedGo, inSingleDay);
            SetActive(multiDayTabSelectedGo, !inSingleDay);
            // The calendar is closed on a tab switch because its day callback was registered for a
            // date field on the page being hidden.
            HideCanlendar();
        }

        public void SetDateText(string inStr)
        {
            dateText.text = inStr;
        }

        public void SetMultiDayStartDateText(string inStr)
        {
            multiDayStartDateText.text = inStr;
        }

        public void SetMultiDayEndDateText(string inStr)
        {
            multiDayEndDateText.text = inStr;
        }

        /// <summary>
        /// The callback is registered on every open, so each caller can route the picked day to its
        /// own field. A missing calendar leaves only the empty root shown.
        /// </summary>
        public void ShowCanlendar(DateTime inSelectedDate, DateTime inDisableDateBefore, CallbackDefs.ObjDelegate inDayClickCb)
        {
            SetActive(calendarRoot, true);
            if (calendar != null)
            {
                calendar.ShowDateTime(inSelectedDate, inDisableDateBefore);
                calendar.RegisterDayBtnClickCb(inDayClickCb);
            }
        }

        public void HideCanlendar()
        {
            SetActive(calendarRoot, false);
        }

        /// <summary>
        /// Returns false when the root is not assigned.
        /// </summary>
        public bool IsCanlendarShowing()
        {
            return calendarRoot != null && calendarRoot.activeSelf;
        }

        /// <summary>
        /// The four Show*TimeDropDownList methods differ only in which list and menu object they
        /// use. Each open rebuilds the items from the given range.
        /// </summary>
        public void ShowStartTimeDropDownList(DateTime inMinTime, DateTime inMaxTime, int inGapInMin)
        {
            ShowTimeDropDownList(startTimeDropDownList, startTimeDropDownMenuGo, inMinTime, inMaxTime, inGapInMin);
        }

        public void ShowEndTimeDropDownList(DateTime inMinTime, DateTime inMaxTime, int inGapInMin)
        {
            ShowTimeDropDownList(endTimeDropDownList, endTimeDropDownMenuGo, inMinTime, inMaxTime, inGapInMin);
        }

        public void ShowMultiDayStartTimeDropDownList(DateTime inMinTime, DateTime inMaxTime, int inGapInMin)
        {
            ShowTimeDropDownList(multiDayStartTimeDropDownList, multiDayStartTimeDropDownMenuGo, inMinTime, inMaxTime, inGapInMin);
        }

        public void ShowMultiDayEndTimeDropDownList(DateTime inMinTime, DateTime inMaxTime, int inGapInMin)
        {
            ShowTimeDropDownList(multiDayEndTimeDropDownList, multiDayEndTimeDropDownMenuGo, inMinTime, inMaxTime, inGapInMin);
        }

        /// <summary>
        /// These Register*Cb and Close* calls do not check for null, so the matching list must be
        /// assigned in the inspector.
        /// </summary>
        public void RegisterStartTimeDropDownListItemCb(CallbackDefs.ObjDelegate inCb)
        {
            startTimeDropDownList.RegisterDropDownItemsClickCb(inCb);
        }

        public void RegisterEndTimeDropDownListItemCb(CallbackDefs.ObjDelegate inCb)
        {
            endTimeDropDownList.RegisterDropDownItemsClickCb(inCb);
        }

        public void RegisterMultiDayStartTimeDropDownListItemCb(CallbackDefs.ObjDelegate inCb)
        {
            multiDayStartTimeDropDownList.RegisterDropDownItemsClickCb(inCb);
        }

        public void RegisterMultiDayEndTimeDropDownListItemCb(CallbackDefs.ObjDelegate inCb)
        {
            multiDayEndTimeDropDownList.RegisterDropDownItemsClickCb(inCb);
        }

        public void ShowSelectStartTimeDropdownMenu(bool inShow)
        {
            SetActive(startTimeDropDownMenuGo, inShow);
        }

        public void ShowSelectEndTimeDropdownMenu(bool inShow)
        {
            SetActive(endTimeDropDownMenuGo, inShow);
        }

        public void ShowSelectMultiDayStartTimeDropdownMenu(bool inShow)
        {
            SetActive(multiDayStartTimeDropDownMenuGo, inShow);
        }

        public void ShowSelectMultiDayEndTimeDropdownMenu(bool inShow)
        {
            SetActive(multiDayEndTimeDropDownMenuGo, inShow);
        }

        public void CloseStartTimeMenu()
        {
            startTimeDropDownList.CloseDropDownMenu();
        }

        public void CloseEndTimeMenu()
        {
            endTimeDropDownList.CloseDropDownMenu();
        }

        public void CloseMultiDayStartTimeMenu()
        {
            multiDayStartTimeDropDownList.CloseDropDownMenu();
        }

        public void CloseMultiDayEndTimeMenu()
        {
            multiDayEndTimeDropDownList.CloseDropDownMenu();
        }

        public void SetStartTimeDropListSelectedDateTime(DateTime inTime)
        {
            startTimeDropDownList.SetSelectedTime(inTime);
        }

        public void SetEndTimeDropListSelectedDateTime(DateTime inTime)
        {
            endTimeDropDownList.SetSelectedTime(inTime);
        }

        public void SetMultiDayStartTimeDropListSelectedDateTime(DateTime inTime)
        {
            multiDayStartTimeDropDownList.SetSelectedTime(inTime);
        }

        public void SetMultiDayEndTimeDropListSelectedDateTime(DateTime inTime)
        {
            multiDayEndTimeDropDownList.SetSelectedTime(inTime);
        }

        /// <summary>
        /// Order matters. The list is cleared, the range and gap are set, and only then are the
        /// items generated, so the items always follow the latest min, max and gap. The menu is
        /// shown last.
        /// </summary>
        private void ShowTimeDropDownList(VfbDropDownItemListControllerForTime inList, GameObject inMenuGo, DateTime inMinTime, DateTime inMaxTime, int inGapInMin)
        {
            inList.ClearDropDownList();
            inList.SetStartToEndTime(inMinTime, inMaxTime, inGapInMin);
            inList.GenerateListItems();
            SetActive(inMenuGo, true);
        }
        #endregion

        #region Reminder
        /// <summary>
        /// The items are regenerated on every open.
        /// </summary>
        public void ShowReminderTimeDropDownList()
        {
            reminderDropDownList.ClearDropDownList();
            reminderDropDownList.GenerateListItems();
            SetActive(reminderDropDownMenuGo, true);
        }

        public void HideReminderTimeDropDownList()
        {
            reminderDropDownList.HideDropDownMenu();
        }

        public bool IsReminderTimeDropDownMenuShowing()
        {
            return reminderDropDownList.IsDropDownMenuShowing();
        }

        public void RegisterReminderDropDownListItemCb(CallbackDefs.ObjDelegate inCb)
        {
            reminderDropDownList.RegisterDropDownItemsClickCb(inCb);
        }

        /// <summary>
        /// The value is in seconds, the same unit as the model's ReminderTime.
        /// </summary>
        public void SetReminderDropListSelectedTime(long inTime)
        {
            reminderDropDownList.SetSelectedTime(inTime);
        }

        public void SetDefaultReminderSelectedTime()
        {
            reminderDropDownList.SetDefaultTime();
        }

        /// <summary>
        /// Returns seconds, for example 900 for a 15 minute reminder.
        /// </summary>
        public long GetReminderSelectedTime()
        {
            return reminderDropDownList.SelectedSecs;
        }
        #endregion

        #region Session id and code, guest
        /// <summary>
        /// The flag and the on / off objects are only changed here, so they stay in step. The
        /// toggle goes through here too.
        /// </summary>
        public void SetGenerateSessionIdCode(bool inGenerate)
        {
            generateSessionIdCode = inGenerate;
            SetActive(generateSessionIdCodeOnGo, inGenerate);
            SetActive(generateSessionIdCodeOffGo, !inGenerate);
        }

        public bool GetGenerateSessionIdCode()
        {
            return generateSessionIdCode;
        }

        // Bound to the session id / code switch.
        public void OnGenerateSessionIdCodeBtnClick()
        {
            SetGenerateSessionIdCode(!generateSessionIdCode);
        }

        public void SetAllowGuestToContainer(bool inAllow)
        {
            if (allowGuestToContainer != null)
            {
                allowGuestToContainer.AllowGuestToContainer = inAllow;
            }
        }

        /// <summary>
        /// Returns false when the component is missing. The toggle then calls a setter that does
        /// nothing, so the switch stays off.
        /// </summary>
        public bool GetAllowGuestToContainer()
        {
            return allowGuestToContainer != null && allowGuestToContainer.AllowGuestToContainer;
        }

        // Bound to the guest access switch.
        public void OnAllowGuestToContainerBtnClick()
        {
            SetAllowGuestToContainer(!GetAllowGuestToContainer());
        }
        #endregion

        #region Space
        /// <summary>
        /// The scene name is stored before the null checks so that a download finishing late is
        /// compared against the latest choice.
        /// </summary>
        public void ShowSelectedSpaceImg(string inCustomSceneName)
        {
            selectedSpaceImgScene = inCustomSceneName;
            if (selectedSpaceImg == null)
            {
                return;
            }

            // An empty name clears the image. It also replaces the stored name, so a download that
            // is still pending for the previous space is dropped.
            if (string.IsNullOrEmpty(inCustomSceneName))
            {
                selectedSpaceImg.texture = null;
                return;
            }

            ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(inCustomSceneName, (Texture2D inTex, string inSceneName) =>
            {
                // Another space may have been chosen while downloading.
                if (inSceneName == selectedSpaceImgScene)
                {
                    selectedSpaceImg.texture = inTex;
                }
            });
        }

        public void ShowSelectedSpaceName(string inName)
        {
            selectedSpaceNameText.text = inName;
        }

        /// <summary>
        /// The version row is hidden for a null or empty version. The text is still written, so it
        /// is ready when shown again.
        /// </summary>
        public void ShowSpaceVersion(string inVersion)
        {
            if (spaceVersionText != null)
            {
                spaceVersionText.text = inVersion;
            }
            SetActive(spaceVersionRoot, !string.IsNullOrEmpty(inVersion));
        }

        public void ShowSpaceOrgMeetingType(string inOrgMeetingType)
        {
            if (spaceOrgMeetingTypeText != null)
            {
                spaceOrgMeetingTypeText.text = inOrgMeetingType;
            }
        }

        /// <summary>
        /// Zero or a negative count shows "-" instead of a number. For example, 0 shows "-" and 25
        /// shows "25".
        /// </summary>
        public void ShowSelectedSpaceMaxCcu(int inCcu)
        {
            if (selectedSpaceMaxCcuText != null)
            {
                selectedSpaceMaxCcuText.text = inCcu > 0 ? inCcu.ToString() : "-";
            }
        }

        public void ShowChooseSpaceBtn(bool inShow)
        {
            SetActive(chooseSpaceBtnGo, inShow);
        }

        public void ShowChooseVersionBtn(bool inShow)
        {
            SetActive(chooseVersionBtnGo, inShow);
        }

        public void ShowSpaceConflictUi(bool inShow)
        {
            SetActive(spaceConflictUiGo, inShow);
        }

        /// <summary>
        /// The root is switched even when the controller is missing. Hiding returns before the
        /// items are touched, so the old items stay until the next show.
        /// </summary>
        public void ShowChooseDynamicSpaceUi(bool inShow, DateTime inStartTime, DateTime inEndTime, CallbackDefs.ObjDelegate inSelectSpaceCb)
        {
            SetActive(chooseDynamicSpaceUiRoot, inShow);
            if (!inShow || chooseDynamicSpaceUi == null)
            {
                return;
            }

            // Items from an earlier time range are cleared first, because the items depend on the
            // start and end times passed in.
            chooseDynamicSpaceUi.ClearSpaceItems();
            // The items are made after the spaces' free time is known, so the click callback is set then.
            chooseDynamicSpaceUi.GenerateSpaceItems(inStartTime, inEndTime, () =>
            {
                chooseDynamicSpaceUi.RegisterClickSpaceItemCb(inSelectSpaceCb);
            });
        }

        public void SelectTargetDynamicSpaceItem(OrgMeetingAndTypeModel inTarget)
        {
            if (chooseDynamicSpaceUi != null)
            {
                chooseDynamicSpaceUi.SelectTargetSpace(inTarget);
            }
        }

        public void FilterRoomItem(string inCustomScene)
        {
            if (chooseDynamicSpaceUi != null)
            {
                chooseDynamicSpaceUi.FilterRoomItem(inCustomScene);
            }
        }
        #endregion

        /// <summary>
        /// Missing references are skipped without error, so an unassigned object only leaves that
        /// part of the ui unchanged.
        /// </summary>
        private void SetActive(GameObject inGo, bool inActive)
        {
            if (inGo != null)
            {
                inGo.SetActive(inActive);
            }
        }
    }
}
