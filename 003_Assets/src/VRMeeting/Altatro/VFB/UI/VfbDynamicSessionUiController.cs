/*
 * Runs the create and edit session form. One VfbDynamicSessionUiModel holds the topic, the
 * single-day and multi-day date and time picks, the reminder and the chosen space. Every change is
 * pushed into the view, and the model is finally packed into a DynamicSessionDataWithMultiDay for
 * the invite step. The model is created in OnEnable with defaults rounded to the current half
 * hour, or filled by one of two SetVfbDynamicSessionUiModel overloads: one copies an existing UI
 * model, the other converts a stored DynamicSessionData for editing. Calendar and dropdown click
 * handlers open a picker with computed bounds and register a callback that writes the pick back
 * and re-clamps dependent times. Space selection and the space-unavailable event decide whether
 * the Next button is enabled, and leaving the form is signalled through EventBus events.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Menu;
using VRMeeting.TimeUtils;
using VRMeeting.ViverseHomeUI.Events;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRServerAndTool.CommonTool;

namespace VRMeeting.Altatro.VFB.UI {
    /// <summary>
    /// The class holds no widgets of its own. Every visual change goes through the serialized view,
    /// and the controller keeps only the selection model, the editing id and the emails used by the
    /// delete dialog.
    /// </summary>
    public class VfbDynamicSessionUiController : MonoBehaviour {
        /// <summary>
        /// Assigned in the inspector. Every method uses it without a null check, so it must be
        /// wired before the first OnEnable runs.
        /// </summary>
        [SerializeField]
        private VfbDynamicSessionUiView view;
        /// <summary>
        /// Single working model for the form. It is null until the first OnEnable, and OnEnable
        /// uses that to tell a fresh open apart from a return to the form. Nothing in this class
        /// sets it back to null, so it survives disable and enable cycles.
        /// </summary>
        private VfbDynamicSessionUiModel selectedTimeAndSpaceData;
        /// <summary>
        /// Step size in minutes for every time dropdown and for the default session length. It is
        /// also the minute threshold for rounding the current time: minute 30 or later rounds to
        /// :30, earlier minutes round to :00.
        /// </summary>
        private readonly int timeInteralInMin = 30;
        /// <summary>
        /// Upper bound, in hours after the start, of the single-day end-time dropdown. Example: a
        /// start of 09:00 gives an end list of 09:30 through 15:00.
        /// </summary>
        private readonly int mostEndTimeFromStartTimeInHour = 6;
        /// <summary>
        /// -1 means a new session is being created. A value of 0 or more turns on the edit title
        /// and delete button, and is passed on to the invite event and the delete dialog.
        /// </summary>
        private long editingSessionId = -1;
        /// <summary>
        /// Addresses handed to the delete dialog. Only SetEmails assigns them, so the field stays
        /// null if that was never called.
        /// </summary>
        private string[] emails;
        /// <summary>
        /// Start date captured when the multi-day start calendar opens. It lets the start-date
        /// callback tell whether the end used to share the old start day, and by how many days to
        /// shift the end otherwise.
        /// </summary>
        DateTime originalMultiDaySelectedDate;

        /// <summary>
        /// Subscribes once in Awake and unsubscribes in OnDestroy, so the handler stays registered
        /// across hide and show cycles of the form rather than per enable.
        /// </summary>
        private void Awake() {
            EventBus.StartListeningEvent<VfbCheckSelectedSpaceUnavailableEvent>(OnVfbCheckSelectedSpaceUnavailableEvent);
        }

        void OnDestroy() {
            // Closes any keyboard this instance opened. The GameObject instance id is the key
            // OpenKeyboard used when creating it, so the same id must be passed here.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            EventBus.StopListeningEvent<VfbCheckSelectedSpaceUnavailableEvent>(OnVfbCheckSelectedSpaceUnavailableEvent);
        }

        private void OnEnable() {
            Debug.Log("[VfbDynamicSessionUiController][OnEnable][Enter]");

            // If select data is null, it means user just open create session ui, need to initial all data
            if (selectedTimeAndSpaceData == null) {
                // Order matters here. The model must exist before the default setters write into
                // it, and the reminder is read back only after the view has picked its default, so
                // model and view hold the same value.
                selectedTimeAndSpaceData = new VfbDynamicSessionUiModel();
                // Both modes get defaults, so whichever mode the view shows starts from the
                // current half hour.
                SelectTodayAsDefault();
                SelectTodayAsDefaultForMultiDay();
                // A fresh form has no space yet, so Next stays off until a space is picked or a
                // SetVfbDynamicSessionUiModel call enables it.
                view.SetNextBtnEnable(false);
                // The default topic is the current user's profile name followed by "'s session".
                view.SetTopicText($"{VRMeetingDataManager.instance.UsersData.Me.Profile.Name}'s session");
                view.SetDefaultReminderSelectedTime();
                selectedTimeAndSpaceData.ReminderTime = view.GetReminderSelectedTime();
            }
            else {
                // If selectedTimeAndSpaceData is not null, it means user still stays at create session ui, leave option
                // by vfb location ui
                // Check if user selected org meeting room, if not, disable next button
                if (selectedTimeAndSpaceData.SelectedOrgMeetingData == null) {
                    Debug.Log("[VfbDynamicSessionUiController][OnEnable] User didn't select org meeting room yet, " +
                              "disable the next button");
                    view.SetNextBtnEnable(false);
                }
            }

            // The back button is shown on every enable, whichever branch ran above.
            view.ShowEditModeBackBtn(true);
            Debug.Log("[VfbDynamicSessionUiController][OnEnable][Leave]");
        }

        /// <summary>
        /// Copies an existing UI model field by field into the working model; the input object
        /// itself is not kept, though its SelectedOrgMeetingData reference is shared. It then
        /// refreshes every widget. It relies on OnEnable having created the working model first.
        /// </summary>
        public void SetVfbDynamicSessionUiModel(VfbDynamicSessionUiModel inData) {
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel][Enter]");

            if (inData == null) {
                Debug.LogError("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel][Leave] " +
                               "input data is null, return");
                return;
            }

            // Set topic and name
            if (string.IsNullOrEmpty(inData.description)) {
                inData.description = $"{VRMeetingDataManager.instance.UsersData.Me.Profile.Name}'s session";
            }

            selectedTimeAndSpaceData.description = inData.description;
            view.SetTopicText(selectedTimeAndSpaceData.description);
            // Set time
            // Single day
            selectedTimeAndSpaceData.SelectedDate = inData.SelectedDate;
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] SelectedDate : " +
                      selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd hh:mm:ss)"));
            selectedTimeAndSpaceData.SelectedStartTime = inData.SelectedStartTime;
            selectedTimeAndSpaceData.SelectedEndTime = inData.SelectedEndTime;
            // Multi day
            selectedTimeAndSpaceData.MultiDaySelectedDate = inData.MultiDaySelectedDate;
            selectedTimeAndSpaceData.MultiDaySelectedEndDate = inData.MultiDaySelectedEndDate;
            selectedTimeAndSpaceData.MultiDaySelectedStartTime = inData.MultiDaySelectedStartTime;
            selectedTimeAndSpaceData.MultiDaySelectedEndTime = inData.MultiDaySelectedEndTime;

            // Set selected space
            selectedTimeAndSpaceData.SelectedOrgMeetingData = inData.SelectedOrgMeetingData;

            // Update related UI
            // Single day UI
            view.SetDateText(selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd"));
            // Multi day UI
            view.SetMultiDayStartDateText(selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));

            // Show selected time in UI
            // Single day
            view.SetStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
            view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);
            // Multi day
            view.SetMultiDayStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedStartTime);
            view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);

            // The space details and the capacity lookup run only when the input carries a space.
            // Without one, the space widgets keep what they showed, and Next is switched off
            // further down.
            if (inData.SelectedOrgMeetingData != null) {
                if (!string.IsNullOrEmpty(inData.SelectedOrgMeetingData.name)) {
                    selectedTimeAndSpaceData.SelectedOrgMeetingData.name = inData.SelectedOrgMeetingData.name;
                }

                view.ShowSelectedSpaceImg(selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene);
                view.ShowSelectedSpaceName(selectedTimeAndSpaceData.SelectedOrgMeetingData.name);
                view.ShowSpaceVersion(selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo);
                view.ShowSpaceOrgMeetingType(selectedTimeAndSpaceData.SelectedOrgMeetingData.orgMeetingType);
                // Fetch max CCU
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken,
                    (VfbSpaceInfo inVfbSpaceInfo) => {
                        int tempCcu = 0;
                        if (inVfbSpaceInfo != null) {
                            tempCcu = inVfbSpaceInfo.space.photon_ccu;
                        }

                        view.ShowSelectedSpaceMaxCcu(tempCcu);
                    }, (ErrorResponse inErr) => {
                        Debug.LogError("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] " +
                                       $"GetSpaceInfo failed: {inErr}");
                        view.ShowSelectedSpaceMaxCcu(0);
                    });
            }

            // Set reminder data
            view.SetReminderDropListSelectedTime(inData.ReminderTime);
            selectedTimeAndSpaceData.ReminderTime = view.GetReminderSelectedTime();

            // Set generate id code
            view.SetGenerateSessionIdCode(inData.NeedShowSessionCode);
            view.SetAllowGuestToContainer(inData.AllowGuestToContainer);

            // Update edit session id if there's one data is another than -1
            if (inData.EditingSessionId >= 0) {
                editingSessionId = inData.EditingSessionId;
            }
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] editingSessionId : " +
                      $"{editingSessionId}");

            // Show edit session title
            if (editingSessionId >= 0) {
                Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] editing mode");
                view.ShowDeleteBtn(true);
                view.ShowEditSessionTitle();
                view.ShowEditModeBackBtn(true);
            }
            else {
                view.ShowCreateSessionTitle();
            }

            // Next is enabled first and then may be switched off by the agenda multi-version case
            // and the no-space check below. These three steps must stay in this order for the
            // disabling to win.
            view.SetNextBtnEnable(true);

            // From space agenda case
            selectedTimeAndSpaceData.isFromSpaceAgenda = inData.isFromSpaceAgenda;
            selectedTimeAndSpaceData.isMultiVersion = inData.isMultiVersion;
            // Opened from a space agenda, the space is fixed, so the back and choose-space buttons
            // are hidden. When that space has several versions, Next stays off until a version is
            // picked through the version button, which ends in OnSelectDynamicSpaceItem enabling
            // Next.
            if (inData.isFromSpaceAgenda) {
                Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel]: FromSpaceBulletin");
                view.ShowEditModeBackBtn(false);
                view.ShowChooseSpaceBtn(false);
                if (inData.isMultiVersion)
                {
                    view.ShowChooseVersionBtn(true);
                    view.SetNextBtnEnable(false);
                }
            }

            // Check if user selected org meeting room, if not, disable next button
            if (selectedTimeAndSpaceData.SelectedOrgMeetingData == null) {
                Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] User didn't select org meeting " +
                          "room yet, disable the next button");
                view.SetNextBtnEnable(false);
            }

            // Settings for from space bulletin
            selectedTimeAndSpaceData.isFixStartTime = inData.isFixStartTime;

            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel][Leave]");
        }

        /// <summary>
        /// Builds a UI model from a stored session for editing. The start and end timestamps are
        /// converted to local time and feed both the single-day and the multi-day fields, so either
        /// mode opens on the stored period.
        /// </summary>
        public void SetVfbDynamicSessionUiModel(DynamicSessionData inData) {
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel][Enter]");

            // Taken without a check, so a stored id of 0 or more puts the form into edit mode.
            editingSessionId = inData.id;
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] Editing session id : " +
                      editingSessionId);

            VfbDynamicSessionUiModel tempViewData = new VfbDynamicSessionUiModel();
            // Only the routing fields come from the stored session. The version and meeting type
            // come from the manager's cached space list, and the display name is filled further
            // down or by a server request.
            OrgMeetingAndTypeModel tempSpaceData = new OrgMeetingAndTypeModel();

            // Get data from DynamicSession
            tempViewData.description = inData.topic;
            tempViewData.SelectedDate =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionStartTime, 0).ToLocalTime();
            tempViewData.SelectedStartTime =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionStartTime, 0).ToLocalTime();
            tempViewData.SelectedEndTime =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionEndTime, 0).ToLocalTime();
            tempViewData.MultiDaySelectedDate =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionStartTime, 0).ToLocalTime();
            tempViewData.MultiDaySelectedEndDate =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionEndTime, 0).ToLocalTime();
            tempViewData.MultiDaySelectedStartTime =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionStartTime, 0).ToLocalTime();
            tempViewData.MultiDaySelectedEndTime =
                TimeUtility.GetDateTimeFromTimeStamp(inData.sessionEndTime, 0).ToLocalTime();
            tempViewData.ReminderTime = inData.remindBeforeStart;
            tempSpaceData.roomToken = inData.dynamicRoomToken;
            tempSpaceData.roomId = inData.dynamicRoomId;
            tempSpaceData.hostCode = inData.dynamicRoomHostCode;
            tempSpaceData.partCode = inData.dynamicRoomPartCode;
            tempSpaceData.customScene = inData.customScene;

            // Get version info
            OrgMeetingAndTypeModel spaceData =
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(inData.dynamicRoomToken);
            if (spaceData != null) {
                tempSpaceData.versionInfo = spaceData.versionInfo;
                tempSpaceData.orgMeetingType = spaceData.orgMeetingType;
            }

            tempViewData.SelectedOrgMeetingData = tempSpaceData;

            // The values are copied from the temporary model into the working model one by one,
            // and the space object itself is shared by reference.
            selectedTimeAndSpaceData.description = tempViewData.description;
            // Active session UI
            view.SetTopicText(selectedTimeAndSpaceData.description);
            selectedTimeAndSpaceData.SelectedDate = tempViewData.SelectedDate;
            selectedTimeAndSpaceData.SelectedStartTime = tempViewData.SelectedStartTime;
            selectedTimeAndSpaceData.SelectedEndTime = tempViewData.SelectedEndTime;
            selectedTimeAndSpaceData.SelectedOrgMeetingData = tempViewData.SelectedOrgMeetingData;
            selectedTimeAndSpaceData.MultiDaySelectedDate = tempViewData.MultiDaySelectedDate;
            selectedTimeAndSpaceData.MultiDaySelectedEndDate = tempViewData.MultiDaySelectedEndDate;
            selectedTimeAndSpaceData.MultiDaySelectedStartTime = tempViewData.MultiDaySelectedStartTime;
            selectedTimeAndSpaceData.MultiDaySelectedEndTime = tempViewData.MultiDaySelectedEndTime;

            // Single-day widgets show the stored date and the stored start and end times.
            view.SetDateText(selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd"));
            view.SetStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
            view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);

            // The multi-day date labels use the multi-day dates, while the multi-day time
            // dropdowns are given the single-day start and end values, which were converted from
            // the same timestamps.
            view.SetMultiDayStartDateText(selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
            view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);

            // Get space data and show it at UI
            OrgMeetingAndTypeModel tempSpaceInfo = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                .GetOrgMeetingData(selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken);
            // Returns early when the space is not in the cached list. All the widget updates
            // below, including the reminder, Next button and edit title, run only for known
            // spaces.
            if (tempSpaceInfo == null) {
                Debug.LogError("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] tempSpaceData is null");
                return;
            }

            // A space counts as multi-version when another space in the same container has a
            // different room token but the same custom scene. Example: tokens A and B in one
            // container, both on scene S; editing A finds B, so A is multi-version.
            List<OrgMeetingAndTypeModel> tempSameContainerSpaces = ManagerComponent<VRMeetingViverseForBusinessManager>.
                Instance.GetSameContainerSpaces(tempSpaceInfo.belongToContainer);
            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] Room token : " +
                      $"{tempSpaceInfo.roomToken}, belong to container : {tempSpaceData.belongToContainer}");
            bool hasMultiVerion = false;
            for (int i = 0; i < tempSameContainerSpaces.Count; i++) {
                if (tempSameContainerSpaces[i].roomToken !=
                    selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken &&
                    tempSameContainerSpaces[i].customScene ==
                    selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene) {
                    Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] Has multiple " +
                              "version");
                    hasMultiVerion = true;
                    // Once one match is found the loop stops. An empty version label on a
                    // multi-version space is replaced with "Version 1", so a label is shown.
                    if (!string.IsNullOrEmpty(selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo)) {
                        break;
                    }
                    else {
                        Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] Has multiple " +
                                  "version but version info is empty, force assign version 1");
                        selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo = "Version 1";
                        break;
                    }
                }
            }

            // A single-version space shows no version text; any stored label is cleared.
            if (!hasMultiVerion) {
                Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel] No multiple version");
                selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo = "";
            }

            view.ShowSpaceVersion(selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo);

            view.ShowSpaceOrgMeetingType(selectedTimeAndSpaceData.SelectedOrgMeetingData.orgMeetingType);
            view.ShowSelectedSpaceImg(selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene);
            // Check if name is empty or not, if it's empty, use room token to get room name
            if (string.IsNullOrEmpty(selectedTimeAndSpaceData.SelectedOrgMeetingData.name) &&
                !string.IsNullOrEmpty(selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken)) {
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(
                    selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken, (VfbSpaceInfo inSpaceInfo) => {
                        // The reply's name is stored in the shared space object, so later reads
                        // such as the invite event see it.
                        selectedTimeAndSpaceData.SelectedOrgMeetingData.name = inSpaceInfo.space.name;
                        view.ShowSelectedSpaceName(selectedTimeAndSpaceData.SelectedOrgMeetingData.name);
                        view.ShowSelectedSpaceMaxCcu(inSpaceInfo.space.photon_ccu);
                    }, (ErrorResponse inErrorResponse) => {
                        // On error the name widget shows whatever the model holds, which is the
                        // empty name in this branch.
                        view.ShowSelectedSpaceName(selectedTimeAndSpaceData.SelectedOrgMeetingData.name);
                        view.ShowSelectedSpaceMaxCcu(0);
                    });
            }
            else {
                view.ShowSelectedSpaceName(selectedTimeAndSpaceData.SelectedOrgMeetingData.name);
                view.ShowSelectedSpaceMaxCcu(0);
            }


            // The stored reminder is applied to the dropdown and read back, as in the other
            // overload.
            view.SetReminderDropListSelectedTime(tempViewData.ReminderTime);
            selectedTimeAndSpaceData.ReminderTime = view.GetReminderSelectedTime();

            // Next can be enabled without further checks here, because the space object was built
            // above and is never null at this point.
            view.SetNextBtnEnable(true);

            // Show edit session title
            if (editingSessionId >= 0) {
                view.ShowDeleteBtn(true);
                view.ShowEditSessionTitle();
                view.ShowEditModeBackBtn(true);
            }
            else {
                view.ShowCreateSessionTitle();
                view.ShowEditModeBackBtn(true);
            }

            // The session code and guest flags are taken from the stored session rather than from
            // the temporary model.
            view.SetGenerateSessionIdCode(inData.needShowSessionCode);
            view.SetAllowGuestToContainer(inData.allowGuestToContainer);

            Debug.Log("[VfbDynamicSessionUiController][SetVfbDynamicSessionUiModel][Leave]");
        }

        /// <summary>
        /// The array reference is kept as given and used only when the delete dialog opens.
        /// </summary>
        public void SetEmails(string[] inEmails) {
            Debug.Log("[VfbDynamicSessionUiController][SetEmails]");
            emails = inEmails;
        }

        /// <summary>
        /// Opens the shared keyboard seeded with the current topic and shows the text cursor in the
        /// topic field.
        /// </summary>
        public void OnSessionTopicInputBarClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnSessionTopicInputBarClick]");
            OpenKeyboard();
            view.EnableInputTopicCursor();
        }

        /// <summary>
        /// Toggles the single-day calendar. Before opening it, the time and reminder dropdowns are
        /// closed so that only one picker is open, and today is passed as the earliest date.
        /// </summary>
        public void OnDateBarClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnDateBarClick][Enter]");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            else {
                view.CloseStartTimeMenu();
                view.CloseEndTimeMenu();
                if (view.IsReminderTimeDropDownMenuShowing()) {
                    view.HideReminderTimeDropDownList();
                }
                view.ShowCanlendar(selectedTimeAndSpaceData.SelectedDate, DateTime.Today, OnSelectedDateViaCanlendar);
            }

            Debug.Log("[VfbDynamicSessionUiController][OnDateBarClick][Leave]");
        }

        /// <summary>
        /// Calendar callback whose payload is a boxed DateTime. Picking today re-runs the
        /// current-time default; any other day resets the period to 00:00 to 00:30 of that day.
        /// </summary>
        void OnSelectedDateViaCanlendar(object inSelectedDate) {
            selectedTimeAndSpaceData.SelectedDate = (DateTime)inSelectedDate;
            Debug.Log("[VfbDynamicSessionUiController][OnSelectedDateViaCanlendar] User selected : " +
                      $"{selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd")}");
            view.HideCanlendar();
            view.SetDateText(selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd"));

            // Need to update start time and end time
            Debug.Log("[VfbDynamicSessionUiController][OnSelectedDateViaCanlendar] User selected date, need to " +
                      "update the start and end time");

            // Check if user select today
            if (selectedTimeAndSpaceData.SelectedDate == DateTime.Today) {
                // This default also overwrites SelectedDate with DateTime.Now, so the stored date
                // then carries the current clock time.
                SelectTodayAsDefault();
            }
            else {
                // Example: picking a later day D gives a start of D 00:00 and an end of D 00:30,
                // with the dropdowns refreshed to match.
                selectedTimeAndSpaceData.SelectedStartTime = new DateTime(
                    selectedTimeAndSpaceData.SelectedDate.Year, selectedTimeAndSpaceData.SelectedDate.Month,
                    selectedTimeAndSpaceData.SelectedDate.Day, 0, 0, 0);
                selectedTimeAndSpaceData.SelectedEndTime = new DateTime(selectedTimeAndSpaceData.SelectedDate.Year,
                    selectedTimeAndSpaceData.SelectedDate.Month, selectedTimeAndSpaceData.SelectedDate.Day, 0,
                    timeInteralInMin, 0);

                view.SetStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
                view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);
            }
        }

        /// <summary>
        /// Toggles the calendar for the multi-day start date, closing the other pickers first.
        /// Today is the earliest date.
        /// </summary>
        public void OnMultiDayStartDateBarClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnMultiDayStartDateBarClick][Enter]");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            else {
                view.CloseMultiDayStartTimeMenu();
                view.CloseMultiDayEndTimeMenu();
                if (view.IsReminderTimeDropDownMenuShowing()) {
                    view.HideReminderTimeDropDownList();
                }

                // The snapshot must be taken before the calendar can change the start.
                // OnSelectedMultiDayStartDateViaCanlendar reads it to decide how the end date
                // moves.
                originalMultiDaySelectedDate = selectedTimeAndSpaceData.MultiDaySelectedDate;
                Debug.Log("[VfbDynamicSessionUiController][OnMultiDayStartDateBarClick] original selected start " +
                          $"date : {originalMultiDaySelectedDate.ToString("yyyy/MM/dd")}");
                view.ShowCanlendar(selectedTimeAndSpaceData.MultiDaySelectedDate, DateTime.Today,
                    OnSelectedMultiDayStartDateViaCanlendar);
            }

            Debug.Log("[VfbDynamicSessionUiController][OnMultiDayStartDateBarClick][Leave]");
        }

        /// <summary>
        /// Toggles the calendar for the multi-day end date. Its minimum date depends on how the
        /// start and end clock times compare.
        /// </summary>
        public void OnMultiDayEndDateBarClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnMultiDayEndDateBarClick][Enter]");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            else {
                view.CloseMultiDayStartTimeMenu();
                view.CloseMultiDayEndTimeMenu();
                if (view.IsReminderTimeDropDownMenuShowing()) {
                    view.HideReminderTimeDropDownList();
                }

                // Only the clock time is compared, hour first and then minute. Example: start
                // 10:00 and end 11:30 move the calendar minimum to one day before the start date;
                // start 10:00 and end 09:30 keep the start date itself as the minimum.
                DateTime tempMinTime = selectedTimeAndSpaceData.MultiDaySelectedDate;
                if (selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour >
                    selectedTimeAndSpaceData.MultiDaySelectedStartTime.Hour ||
                    (selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour ==
                     selectedTimeAndSpaceData.MultiDaySelectedStartTime.Hour &&
                     selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute >
                     selectedTimeAndSpaceData.MultiDaySelectedStartTime.Minute)) {
                    Debug.Log("[VfbDynamicSessionUiController][OnMultiDayEndDateBarClick] The selected end time is " +
                              "later than start time, so user can select current start date.");
                    tempMinTime = selectedTimeAndSpaceData.MultiDaySelectedDate.AddDays(-1);
                }

                view.ShowCanlendar(selectedTimeAndSpaceData.MultiDaySelectedEndDate, tempMinTime,
                    OnSelectedMultiDayEndDateViaCanlendar);
            }

            Debug.Log("[VfbDynamicSessionUiController][OnMultiDayEndDateBarClick][Leave]");
        }

        /// <summary>
        /// Applies a new multi-day start date, keeps the start clock time where possible, and moves
        /// the end so the period stays consistent.
        /// </summary>
        void OnSelectedMultiDayStartDateViaCanlendar(object inSelectedDate) {
            selectedTimeAndSpaceData.MultiDaySelectedDate = (DateTime)inSelectedDate;
            Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] User selected : " +
                      $"{selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd")}");
            view.HideCanlendar();

            // Need to update start time and end time
            Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] User selected date, need to " +
                      "update the start and end time");
            // The start time is moved onto the picked day with its hour, minute and second
            // unchanged.
            selectedTimeAndSpaceData.MultiDaySelectedStartTime = new DateTime(
                selectedTimeAndSpaceData.MultiDaySelectedDate.Year, selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                selectedTimeAndSpaceData.MultiDaySelectedDate.Day,
                selectedTimeAndSpaceData.MultiDaySelectedStartTime.Hour,
                selectedTimeAndSpaceData.MultiDaySelectedStartTime.Minute,
                selectedTimeAndSpaceData.MultiDaySelectedStartTime.Second);

            // Check if user select today
            if (selectedTimeAndSpaceData.MultiDaySelectedDate == DateTime.Today) {
                Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] User selected " +
                          "today, need to check the time is before now");
                // Check if user select time is earlier than current time, if so, move it into the current hour
                if (selectedTimeAndSpaceData.MultiDaySelectedStartTime < DateTime.Now) {
                    Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] Start time is " +
                              $"earlier than now, min : {selectedTimeAndSpaceData.MultiDaySelectedStartTime.Minute}");
                    
                    if (selectedTimeAndSpaceData.MultiDaySelectedStartTime.Minute > 30) {
                        selectedTimeAndSpaceData.MultiDaySelectedStartTime = new DateTime(
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Day, DateTime.Now.Hour, 30, 0);
                    }
                    else {
                        selectedTimeAndSpaceData.MultiDaySelectedStartTime = new DateTime(
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                            selectedTimeAndSpaceData.MultiDaySelectedDate.Day, DateTime.Now.Hour, 0, 0);
                    }
                }
            }

            // Update end date
            // Same end day
            if (originalMultiDaySelectedDate.Date == selectedTimeAndSpaceData.MultiDaySelectedEndDate.Date) {
                Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] Original start date is same " +
                          "with end date");
                selectedTimeAndSpaceData.MultiDaySelectedEndDate = selectedTimeAndSpaceData.MultiDaySelectedDate;
                selectedTimeAndSpaceData.MultiDaySelectedEndTime =
                    selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddMinutes(timeInteralInMin);
                // If start + 30 min crosses midnight, the end date becomes the day after the start
                // and takes the end time's clock. Example: a start of 23:30 gives an end of 00:00
                // on the next day.
                if (selectedTimeAndSpaceData.MultiDaySelectedEndTime.Date > selectedTimeAndSpaceData.MultiDaySelectedEndDate) {
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate =
                        selectedTimeAndSpaceData.MultiDaySelectedDate.AddDays(1);
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate = new DateTime(
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year, selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Second);
                }
            }
            // Diff end day
            else {
                Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayStartDateViaCanlendar] Original start date is NOT same " +
                          "with end date");
                // Get day diff
                TimeSpan tempDiff =
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Date - originalMultiDaySelectedDate.Date;
                selectedTimeAndSpaceData.MultiDaySelectedEndDate =
                    selectedTimeAndSpaceData.MultiDaySelectedDate.AddDays(tempDiff.Days);

                // End time remains
                selectedTimeAndSpaceData.MultiDaySelectedEndTime = new DateTime(
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day,
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour,
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute,
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime.Second);
            }

            // All four multi-day widgets are refreshed, since both the start and the end may have
            // moved.
            view.SetMultiDayStartDateText(selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedStartTime);
            view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);
        }

        /// <summary>
        /// Applies a new multi-day end date while keeping the end clock time, then re-clamps the
        /// end if it no longer falls after the start.
        /// </summary>
        void OnSelectedMultiDayEndDateViaCanlendar(object inSelectedDate) {
            selectedTimeAndSpaceData.MultiDaySelectedEndDate = (DateTime)inSelectedDate;
            Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayEndDateViaCanlendar] User selected : " +
                      $"{selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd")}");
            view.HideCanlendar();

            Debug.Log(
                "[VfbDynamicSessionUiController][OnSelectedMultiDayEndDateViaCanlendar] User selected date, need to " +
                "update the start and end time");
            // The end time is moved onto the picked day with its clock unchanged.
            selectedTimeAndSpaceData.MultiDaySelectedEndTime = new DateTime(
                selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year, selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day, selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour,
                selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute, selectedTimeAndSpaceData.MultiDaySelectedEndTime.Second);
            // Check if end time is before start time, if so, need to reset the start and end time
            if (selectedTimeAndSpaceData.MultiDaySelectedEndDate.Date == selectedTimeAndSpaceData.MultiDaySelectedDate.Date &&
                selectedTimeAndSpaceData.MultiDaySelectedStartTime >= selectedTimeAndSpaceData.MultiDaySelectedEndTime) {
                Debug.Log("[VfbDynamicSessionUiController][OnSelectedMultiDayEndDateViaCanlendar] End time is before " +
                          "start time, need to reset it");
                selectedTimeAndSpaceData.MultiDaySelectedEndTime =
                    selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddMinutes(timeInteralInMin);
                if (selectedTimeAndSpaceData.MultiDaySelectedEndTime.Date > selectedTimeAndSpaceData.MultiDaySelectedEndDate) {
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate =
                        selectedTimeAndSpaceData.MultiDaySelectedDate.AddDays(1);
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate = new DateTime(
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year, selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute,
                        selectedTimeAndSpaceData.MultiDaySelectedEndTime.Second);
                }
            }

            // Only the end widgets are refreshed, since the start is left untouched by this
            // callback.
            view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);
        }

        /// <summary>
        /// Uses the current time as the single-day date and rounds it for the period. The start is
        /// rounded down to the half hour and the end is the next half-hour boundary.
        /// </summary>
        void SelectTodayAsDefault() {
            Debug.Log("[VfbDynamicSessionUiController][SelectTodayAsDefault][Enter]");

            selectedTimeAndSpaceData.SelectedDate = DateTime.Now;
            view.SetDateText(selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd"));

            // Set the default start and end time
            if (selectedTimeAndSpaceData.SelectedDate.Minute >= timeInteralInMin) {
                selectedTimeAndSpaceData.SelectedStartTime = new DateTime(selectedTimeAndSpaceData.SelectedDate.Year,
                    selectedTimeAndSpaceData.SelectedDate.Month, selectedTimeAndSpaceData.SelectedDate.Day,
                    selectedTimeAndSpaceData.SelectedDate.Hour, timeInteralInMin, 0);
                DateTime tempDate = selectedTimeAndSpaceData.SelectedDate.AddMinutes(timeInteralInMin);
                selectedTimeAndSpaceData.SelectedEndTime =
                    new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, tempDate.Hour, 0, 0);
            }
            else {
                // Example: at 14:10 the start is 14:00 and the end is 14:30 of the same hour.
                selectedTimeAndSpaceData.SelectedStartTime = new DateTime(selectedTimeAndSpaceData.SelectedDate.Year,
                    selectedTimeAndSpaceData.SelectedDate.Month, selectedTimeAndSpaceData.SelectedDate.Day,
                    selectedTimeAndSpaceData.SelectedDate.Hour, 0, 0);
                selectedTimeAndSpaceData.SelectedEndTime = new DateTime(selectedTimeAndSpaceData.SelectedDate.Year,
                    selectedTimeAndSpaceData.SelectedDate.Month, selectedTimeAndSpaceData.SelectedDate.Day,
                    selectedTimeAndSpaceData.SelectedDate.Hour, timeInteralInMin, 0);
            }

            view.SetStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
            view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);

            Debug.Log("[VfbDynamicSessionUiController][SelectTodayAsDefault][Leave]");
        }

        /// <summary>
        /// Same rounding as SelectTodayAsDefault, applied to the multi-day fields. Both the start
        /// and the end date are set to the current time, so the default multi-day period lies on a
        /// single day.
        /// </summary>
        void SelectTodayAsDefaultForMultiDay() {
            Debug.Log("[VfbDynamicSessionUiController][SelectTodayAsDefaultForMultiDay][Enter]");

            selectedTimeAndSpaceData.MultiDaySelectedDate = DateTime.Now;
            selectedTimeAndSpaceData.MultiDaySelectedEndDate = DateTime.Now;
            view.SetMultiDayStartDateText(selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd"));
            view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));

            // Set the default start and end time
            if (selectedTimeAndSpaceData.MultiDaySelectedDate.Minute >= timeInteralInMin) {
                selectedTimeAndSpaceData.MultiDaySelectedStartTime = new DateTime(
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Day, selectedTimeAndSpaceData.MultiDaySelectedDate.Hour,
                    timeInteralInMin, 0);
                DateTime tempDate = selectedTimeAndSpaceData.MultiDaySelectedDate.AddMinutes(timeInteralInMin);
                selectedTimeAndSpaceData.MultiDaySelectedEndTime =
                    new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, tempDate.Hour, 0, 0);
            }
            else {
                selectedTimeAndSpaceData.MultiDaySelectedStartTime = new DateTime(
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Day, selectedTimeAndSpaceData.MultiDaySelectedDate.Hour,
                    0, 0);
                selectedTimeAndSpaceData.MultiDaySelectedEndTime = new DateTime(
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Day, selectedTimeAndSpaceData.MultiDaySelectedDate.Hour,
                    timeInteralInMin, 0);
            }

            view.SetMultiDayStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedStartTime);
            view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);

            Debug.Log("[VfbDynamicSessionUiController][SelectTodayAsDefaultForMultiDay][Leave]");
        }

        /// <summary>
        /// Opens the single-day start list for the selected day, closing the calendar, the reminder
        /// list and the end list first.
        /// </summary>
        public void OnStartTimeBtnClick() {
            Debug.Log($"[VfbDynamicSessionUiController][OnStartTimeBtnClick][Enter] selectedDate : " +
                      $"{selectedTimeAndSpaceData.SelectedDate.ToString("yyyy/MM/dd HH:mm:ss")}");
            Debug.Log($"[VfbDynamicSessionUiController][OnStartTimeBtnClick] Today : " +
                      $"{DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss")}");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            if (view.IsReminderTimeDropDownMenuShowing()) {
                view.HideReminderTimeDropDownList();
            }
            view.CloseEndTimeMenu();

            // Check if user select today
            if (selectedTimeAndSpaceData.SelectedDate.Date == DateTime.Today) {
                DateTime tempNow = DateTime.Now;
                // True when the current minute is 30 or more, which makes :30 the first slot.
                bool before30Min = tempNow.Minute >= timeInteralInMin;
                // Clear seconds
                DateTime tempMinTime = new DateTime(tempNow.Year, tempNow.Month, tempNow.Day, tempNow.Hour,
                    (before30Min ? timeInteralInMin : 0), 0);
                // Add 1 day, then go back 30 min from midnight
                DateTime tempAddDayTime = tempMinTime.AddDays(1);
                // Midnight of the following day minus one step is 23:30 of the selected day.
                DateTime tempMaxTime = new DateTime(tempAddDayTime.Year, tempAddDayTime.Month, tempAddDayTime.Day, 0, 0, 0)
                    .AddMinutes(-timeInteralInMin);
                view.ShowStartTimeDropDownList(tempMinTime, tempMaxTime, timeInteralInMin);
            }
            else {
                Debug.Log("[VfbDynamicSessionUiController][OnStartTimeBtnClick] Not today, show all time");
                DateTime tempMinTime = new DateTime(selectedTimeAndSpaceData.SelectedDate.Year,
                    selectedTimeAndSpaceData.SelectedDate.Month, selectedTimeAndSpaceData.SelectedDate.Day, 0, 0, 0);
                DateTime tempAddDayTime = tempMinTime.AddDays(1);
                DateTime tempMaxTime = new DateTime(tempAddDayTime.Year, tempAddDayTime.Month, tempAddDayTime.Day, 0, 0, 0)
                    .AddMinutes(-timeInteralInMin);
                view.ShowStartTimeDropDownList(tempMinTime, tempMaxTime, timeInteralInMin);
            }
            
            // A fresh callback is registered on each open. Choosing a start resets the end to
            // start + 30 min, replacing any longer end picked earlier.
            view.RegisterStartTimeDropDownListItemCb((object inSelectedTime) => {
                view.ShowSelectStartTimeDropdownMenu(false);
                selectedTimeAndSpaceData.SelectedStartTime = (DateTime)inSelectedTime;
                view.SetStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedStartTime);
                // Update end time based on start time, +30 min
                selectedTimeAndSpaceData.SelectedEndTime =
                    selectedTimeAndSpaceData.SelectedStartTime.AddMinutes(timeInteralInMin);
                view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);
                Debug.Log("[VfbDynamicSessionUiController][OnStartTimeBtnClick] Selected start time : " +
                          $"{selectedTimeAndSpaceData.SelectedStartTime.ToString("yyyy/MM/dd HH:mm:ss")}");
            });
            Debug.Log("[VfbDynamicSessionUiController][OnStartTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the single-day end list, closing the calendar, the reminder list and the start
        /// list first.
        /// </summary>
        public void OnEndTimeBtnClick() {
            Debug.Log($"[VfbDynamicSessionUiController][OnEndTimeBtnClick][Enter] selectedStartTime : " +
                      $"{selectedTimeAndSpaceData.SelectedStartTime.ToString("yyyy/MM/dd hh:mm:ss")}");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            if (view.IsReminderTimeDropDownMenuShowing()) {
                view.HideReminderTimeDropDownList();
            }
            view.CloseStartTimeMenu();

            // End time is start time + 30 min for dropdown min time
            DateTime tempMinEndTime = selectedTimeAndSpaceData.SelectedStartTime.AddMinutes(timeInteralInMin);
            // End time is start time + 6 hours for dropdown max time
            DateTime tempMaxEndTime =
                selectedTimeAndSpaceData.SelectedStartTime.AddHours(mostEndTimeFromStartTimeInHour);
            view.ShowEndTimeDropDownList(tempMinEndTime, tempMaxEndTime, timeInteralInMin);

            // The pick is stored as it comes, with no re-check against the start; the list bounds
            // are what keep it after the start.
            view.RegisterEndTimeDropDownListItemCb((object inSelectedTime) => {
                view.ShowSelectEndTimeDropdownMenu(false);
                selectedTimeAndSpaceData.SelectedEndTime = (DateTime)inSelectedTime;
                view.SetEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.SelectedEndTime);
                Debug.Log("[VfbDynamicSessionUiController][OnEndTimeBtnClick] selectedEndTime time : " +
                          $"{selectedTimeAndSpaceData.SelectedEndTime.ToString("yyyy/MM/dd HH:mm:ss")}");
            });
            Debug.Log("[VfbDynamicSessionUiController][OnEndTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the multi-day start list for the selected start day.
        /// </summary>
        public void OnMultiDayStartTimeBtnClick() {
            Debug.Log($"[VfbDynamicSessionUiController][OnMultiDayStartTimeBtnClick][Enter] selectedDate : " +
                      $"{selectedTimeAndSpaceData.MultiDaySelectedDate.ToString("yyyy/MM/dd HH:mm:ss")}");
            Debug.Log($"[VfbDynamicSessionUiController][OnMultiDayStartTimeBtnClick] Today : " +
                      $"{DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss")}");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            if (view.IsReminderTimeDropDownMenuShowing()) {
                view.HideReminderTimeDropDownList();
            }
            view.CloseMultiDayEndTimeMenu();

            // Check if user select today
            if (selectedTimeAndSpaceData.MultiDaySelectedDate.Date == DateTime.Today || 
                selectedTimeAndSpaceData.isFixStartTime) {
                DateTime tempNow = selectedTimeAndSpaceData.MultiDaySelectedDate;
                bool before30Min = tempNow.Minute >= timeInteralInMin;
                // Clear seconds
                DateTime tempMinTime = new DateTime(tempNow.Year, tempNow.Month, tempNow.Day, tempNow.Hour,
                    (before30Min ? timeInteralInMin : 0), 0);
                // Add 1 day, then go back 30 min from midnight
                DateTime tempAddDayTime = tempMinTime.AddDays(1);
                DateTime tempMaxTime = new DateTime(tempAddDayTime.Year, tempAddDayTime.Month, tempAddDayTime.Day, 0, 0, 0)
                    .AddMinutes(-timeInteralInMin);
                view.ShowMultiDayStartTimeDropDownList(tempMinTime, tempMaxTime, timeInteralInMin);
            }
            else {
                // Other days offer the full 00:00 to 23:30 range of the selected day.
                Debug.Log("[VfbDynamicSessionUiController][OnMultiDayStartTimeBtnClick] Not today, show all time");
                DateTime tempMinTime = new DateTime(selectedTimeAndSpaceData.MultiDaySelectedDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedDate.Day, 0, 0, 0);
                DateTime tempAddDayTime = tempMinTime.AddDays(1);
                DateTime tempMaxTime = new DateTime(tempAddDayTime.Year, tempAddDayTime.Month, tempAddDayTime.Day, 0, 0, 0)
                    .AddMinutes(-timeInteralInMin);
                view.ShowMultiDayStartTimeDropDownList(tempMinTime, tempMaxTime, timeInteralInMin);
            }
            
            // If the new start is at or after the end, the end becomes start + 30 min. The end
            // date label is not touched in this callback.
            view.RegisterMultiDayStartTimeDropDownListItemCb((object inSelectedTime) => {
                view.ShowSelectMultiDayStartTimeDropdownMenu(false);
                selectedTimeAndSpaceData.MultiDaySelectedStartTime = (DateTime)inSelectedTime;
                view.SetMultiDayStartTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedStartTime);
                Debug.Log("[VfbDynamicSessionUiController][OnMultiDayStartTimeBtnClick] Selected start time : " +
                          $"{selectedTimeAndSpaceData.MultiDaySelectedStartTime.ToString("yyyy/MM/dd HH:mm:ss")}");
                // Check if select start time is later than end time, if so, add 30 min for end time
                if (selectedTimeAndSpaceData.MultiDaySelectedStartTime >=
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime) {
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime =
                        selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddMinutes(timeInteralInMin);
                    view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);
                }
            });
            Debug.Log("[VfbDynamicSessionUiController][OnStartTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the multi-day end list. The range depends on whether the end date is the start
        /// date.
        /// </summary>
        public void OnMultiDayEndTimeBtnClick() {
            Debug.Log($"[VfbDynamicSessionUiController][OnMultiDayEndTimeBtnClick][Enter] selectedStartTime : " +
                      $"{selectedTimeAndSpaceData.SelectedStartTime.ToString("yyyy/MM/dd hh:mm:ss")}");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            if (view.IsReminderTimeDropDownMenuShowing()) {
                view.HideReminderTimeDropDownList();
            }
            view.CloseMultiDayStartTimeMenu();

            // Check same day
            if (selectedTimeAndSpaceData.MultiDaySelectedDate.Date ==
                selectedTimeAndSpaceData.MultiDaySelectedEndDate.Date) {
                // End time is start time + 30 min for dropdown min time 
                DateTime tempMinEndTime = selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddMinutes(timeInteralInMin);
                // Midnight after the start day for dropdown max time
                DateTime tempMaxEndTime =
                    selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddDays(1);
                tempMaxEndTime = new DateTime(tempMaxEndTime.Year, tempMaxEndTime.Month, tempMaxEndTime.Day, 0, 0, 0);
                view.ShowMultiDayEndTimeDropDownList(tempMinEndTime, tempMaxEndTime, timeInteralInMin);
            }
            else {
                // Different days: the whole end day from 00:00 to 23:30 is offered, since 23 hours
                // plus 60 - 30 minutes is 23:30.
                DateTime tempMinEndTime = new DateTime(
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year,
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                    selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day, 0, 0, 0);
                DateTime tempMaxEndTime =
                    new DateTime(selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year,
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day, 23, (60-timeInteralInMin), 0);
                view.ShowMultiDayEndTimeDropDownList(tempMinEndTime, tempMaxEndTime, timeInteralInMin);
            }

            // The callback guards against an end at or before the start. The end becomes start +
            // 30 min; if that lands past the end date, the end date moves to the day after the
            // start and its label is refreshed.
            view.RegisterMultiDayEndTimeDropDownListItemCb((object inSelectedTime) => {
                view.ShowSelectMultiDayEndTimeDropdownMenu(false);
                selectedTimeAndSpaceData.MultiDaySelectedEndTime = (DateTime)inSelectedTime;
                view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);
                Debug.Log("[VfbDynamicSessionUiController][OnMultiDayEndTimeBtnClick] MultiDaySelectedEndTime time : " +
                          $"{selectedTimeAndSpaceData.MultiDaySelectedEndTime.ToString("yyyy/MM/dd HH:mm:ss")}");
                if (selectedTimeAndSpaceData.MultiDaySelectedEndTime <=
                    selectedTimeAndSpaceData.MultiDaySelectedStartTime) {
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime =
                        selectedTimeAndSpaceData.MultiDaySelectedStartTime.AddMinutes(timeInteralInMin);
                    if (selectedTimeAndSpaceData.MultiDaySelectedEndTime.Date > selectedTimeAndSpaceData.MultiDaySelectedEndDate) {
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate =
                            selectedTimeAndSpaceData.MultiDaySelectedDate.AddDays(1);
                        selectedTimeAndSpaceData.MultiDaySelectedEndDate = new DateTime(
                            selectedTimeAndSpaceData.MultiDaySelectedEndDate.Year, selectedTimeAndSpaceData.MultiDaySelectedEndDate.Month,
                            selectedTimeAndSpaceData.MultiDaySelectedEndDate.Day,
                            selectedTimeAndSpaceData.MultiDaySelectedEndTime.Hour,
                            selectedTimeAndSpaceData.MultiDaySelectedEndTime.Minute,
                            selectedTimeAndSpaceData.MultiDaySelectedEndTime.Second);
                        view.SetMultiDayEndDateText(selectedTimeAndSpaceData.MultiDaySelectedEndDate.ToString("yyyy/MM/dd"));
                    }
                    view.SetMultiDayEndTimeDropListSelectedDateTime(selectedTimeAndSpaceData.MultiDaySelectedEndTime);
                }
            });
            Debug.Log("[VfbDynamicSessionUiController][OnMultiDayEndTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the reminder list after closing the calendar and the single-day time lists.
        /// </summary>
        public void OnReminderTimeBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnReminderTimeBtnClick][Enter]");
            if (view.IsCanlendarShowing()) {
                view.HideCanlendar();
            }
            view.CloseStartTimeMenu();
            view.CloseEndTimeMenu();
            view.ShowReminderTimeDropDownList();
            view.RegisterReminderDropDownListItemCb((object inSelectedData) => {
                // The payload is cast to the reminder item type. The model stores the value read
                // back from the view after it is applied, not selectedData.time directly.
                VfbDynamicSessionReminderTimeAndStrData selectedData = (VfbDynamicSessionReminderTimeAndStrData)inSelectedData;
                view.HideReminderTimeDropDownList();
                view.SetReminderDropListSelectedTime(selectedData.time);
                selectedTimeAndSpaceData.ReminderTime = view.GetReminderSelectedTime();
                Debug.Log("[VfbDynamicSessionUiController][OnReminderTimeBtnClick] tempSelectedTimeDesc : " +
                          $"{selectedData.desc}");
            });

            Debug.Log("[VfbDynamicSessionUiController][OnReminderTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Hides the time panel and opens the space list for the period of whichever mode the view
        /// reports. OnSelectDynamicSpaceItem receives the pick.
        /// </summary>
        public void OnChooseSpaceBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnChooseSpaceBtnClick][Enter]");
            view.ShowSelectTimeUi(false);

            Debug.Log($"[VfbDynamicSessionUiController][OnChooseSpaceBtnClick] Is single day : " +
                      $"{view.IsSingleDay()}");
            if (view.IsSingleDay()) {
                view.ShowChooseDynamicSpaceUi(true, selectedTimeAndSpaceData.SelectedStartTime,
                    selectedTimeAndSpaceData.SelectedEndTime,
                    OnSelectDynamicSpaceItem);
            }
            else {
                view.ShowChooseDynamicSpaceUi(true, selectedTimeAndSpaceData.MultiDaySelectedStartTime,
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime,
                    OnSelectDynamicSpaceItem);
            }
            // Highlights the current space in the list. On a fresh form this passes a null
            // selection.
            view.SelectTargetDynamicSpaceItem(selectedTimeAndSpaceData.SelectedOrgMeetingData);
            Debug.Log("[VfbDynamicSessionUiController][OnChooseSpaceBtnClick][Leave]");
        }

        /// <summary>
        /// Same flow as OnChooseSpaceBtnClick, except the list is first filtered by the current
        /// space's custom scene. A selected space is required, since its customScene is read
        /// without a check.
        /// </summary>
        public void OnChooseVersionBtnClick()
        {
            Debug.Log("[VfbDynamicSessionUiController][OnChooseVersionBtnClick][Enter]");

            view.FilterRoomItem(selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene);
            view.ShowSelectTimeUi(false);
            if (view.IsSingleDay())
            {
                view.ShowChooseDynamicSpaceUi(true, selectedTimeAndSpaceData.SelectedStartTime,
                    selectedTimeAndSpaceData.SelectedEndTime,
                    OnSelectDynamicSpaceItem);
            }
            else
            {
                view.ShowChooseDynamicSpaceUi(true, selectedTimeAndSpaceData.MultiDaySelectedStartTime,
                    selectedTimeAndSpaceData.MultiDaySelectedEndTime,
                    OnSelectDynamicSpaceItem);
            }
            view.SelectTargetDynamicSpaceItem(selectedTimeAndSpaceData.SelectedOrgMeetingData);


            Debug.Log("[VfbDynamicSessionUiController][OnChooseVersionBtnClick][Leave]");
        }

        /// <summary>
        /// Returns from the space list to the time panel. The single-day times and a null callback
        /// are passed regardless of mode, since the list is only being hidden.
        /// </summary>
        public void OnBackToSelectTimeBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnBackToSelectTimeBtnClick][Enter]");
            view.ShowSelectTimeUi(true);
            view.ShowChooseDynamicSpaceUi(false, selectedTimeAndSpaceData.SelectedStartTime,
                selectedTimeAndSpaceData.SelectedEndTime, null);
            Debug.Log("[VfbDynamicSessionUiController][OnBackToSelectTimeBtnClick][Leave]");
        }

        /// <summary>
        /// Space list callback. The payload is cast to OrgMeetingAndTypeModel and stored before the
        /// null check, so a null pick clears the model's space and is only logged, leaving the Next
        /// button as it was.
        /// </summary>
        void OnSelectDynamicSpaceItem(object inData) {
            selectedTimeAndSpaceData.SelectedOrgMeetingData = (OrgMeetingAndTypeModel)inData;
            if (selectedTimeAndSpaceData.SelectedOrgMeetingData != null) {
                Debug.Log("[VfbDynamicSessionUiController][OnChooseSpaceBtnClick] User select : " +
                          $"{selectedTimeAndSpaceData.SelectedOrgMeetingData.name}");
                view.ShowSelectedSpaceImg(selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene);
                view.ShowSelectedSpaceName(selectedTimeAndSpaceData.SelectedOrgMeetingData.name);

                // Show max CCU
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken,
                    (VfbSpaceInfo inVfbSpaceInfo) => {
                        int tempCcu = 0;
                        if (inVfbSpaceInfo != null) {
                            tempCcu = inVfbSpaceInfo.space.photon_ccu;
                        }

                        view.ShowSelectedSpaceMaxCcu(tempCcu);
                    }, (ErrorResponse inErr) => {
                        Debug.LogError("[VfbDynamicSessionUiController][OnChooseSpaceBtnClick] " +
                                       $"GetSpaceInfo failed: {inErr}");
                        view.ShowSelectedSpaceMaxCcu(0);
                    });

                // Uses the same rule as the edit overload: another space in the container with the
                // same custom scene but a different token. Unlike that overload, no "Version 1"
                // label is substituted here.
                bool tempHasMultiVersion = false;
                OrgMeetingAndTypeModel tempSpaceInfo =
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(selectedTimeAndSpaceData
                        .SelectedOrgMeetingData.roomToken);
                if (tempSpaceInfo != null) {
                    List<OrgMeetingAndTypeModel> tempSameContainerSpaces =
                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetSameContainerSpaces(tempSpaceInfo
                            .belongToContainer);
                    for (int i = 0; i < tempSameContainerSpaces.Count; i++) {
                        if (tempSameContainerSpaces[i].roomToken !=
                            selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken &&
                            tempSameContainerSpaces[i].customScene ==
                            selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene) {
                            tempHasMultiVersion = true;
                            break;
                        }
                    }
                }

                if (tempHasMultiVersion) {
                    view.ShowSpaceVersion(selectedTimeAndSpaceData.SelectedOrgMeetingData.versionInfo);
                }
                else {
                    view.ShowSpaceVersion("");
                }

                view.ShowSpaceOrgMeetingType(selectedTimeAndSpaceData.SelectedOrgMeetingData.orgMeetingType);
                view.SelectTargetDynamicSpaceItem(selectedTimeAndSpaceData.SelectedOrgMeetingData);
                // Picking a space enables Next, which is what unlocks the agenda multi-version
                // case.
                view.SetNextBtnEnable(true);
            }
            else {
                Debug.LogError("[VfbDynamicSessionUiController][OnChooseSpaceBtnClick] User select null!");
            }
        }
        
        #region Keyboard

        /// <summary>
        /// Places the shared keyboard in front of the user's head and binds it to the topic field,
        /// using different callbacks for non-VR and VR modes.
        /// </summary>
        void OpenKeyboard() {
            Debug.Log("[VfbDynamicSessionUiController][OpenKeyboard][Enter]");

            Transform tempHeadCamTrans = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // The keyboard sits 0.65 units along the head's forward direction and 0.55 units
            // lower, pitched 50 degrees further about the x axis than the head. Its scale is
            // 0.0005.
            Vector3 tempPos = tempHeadCamTrans.position + tempHeadCamTrans.forward * 0.65f + new Vector3(0f, -0.55f, 0f);
            Vector3 tempRot = new Vector3(tempHeadCamTrans.rotation.eulerAngles.x + 50f, tempHeadCamTrans.rotation.eulerAngles.y,
                tempHeadCamTrans.rotation.z);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            // Non-VR mode sends single key events that OnViewerCanvasEnterKeyPressed applies to
            // the topic itself. VR mode instead reports the whole text through
            // OnKeyboardInputChange.
            if (VRSystem.instance.IsNonVRMode) {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    gameObject.GetInstanceID(), tempPos, Vector3.one * 0.0005f, tempRot,
                    CurrentKeyboardPlace.Room, false, OnKeyboardCloseBtnClicked,
                    OnViewerCanvasEnterKeyPressed);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance
                    .SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
            }
            else {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    gameObject.GetInstanceID(), tempPos, Vector3.one * 0.0005f, tempRot,
                    CurrentKeyboardPlace.Room, false, OnKeyboardCloseBtnClicked, OnEnterKeyPressed, OnInputDirty);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            }

            // The keyboard is seeded with the current topic, so typing continues from the existing
            // text.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(view.GetTopicText());
            Debug.Log("[VfbDynamicSessionUiController][OpenKeyboard][Leave]");
        }

        /// <summary>
        /// Used by the non-VR ENTER key. It closes the keyboard under this instance's id and hides
        /// the topic cursor.
        /// </summary>
        void CloseKeyboard() {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            view.DisableInputTopicCursor();
        }

        /// <summary>
        /// The close button does the same as CloseKeyboard: it closes by instance id and hides the
        /// cursor.
        /// </summary>
        void OnKeyboardCloseBtnClicked() {
            Debug.Log("[VfbDynamicSessionUiController][OnKeyboardCloseBtnClicked][Enter]");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            view.DisableInputTopicCursor();
            Debug.Log("[VfbDynamicSessionUiController][OnKeyboardCloseBtnClicked][Leave]");
        }

        /// <summary>
        /// In VR mode only an OUTPUT key event closes the keyboard. The typed text itself arrives
        /// through OnKeyboardInputChange.
        /// </summary>
        void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString) {
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType) {
                Debug.Log("[VfbDynamicSessionUiController][OnEnterKeyPressed] User press enter, close keyboard");
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
                view.DisableInputTopicCursor();
            }
        }

        /// <summary>
        /// This is for none-VR room keyboard(no physical keyboard and can't input with controller)
        /// </summary>
        /// <param name="keyType"> key type </param>
        /// <param name="enterString"> entered string </param>
        void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString) {
            // Backspace drops the last character, and an empty topic stays empty.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE) {
                string tempStr = view.GetTopicText();
                if (tempStr.Length > 0) {
                    tempStr = tempStr.Remove(tempStr.Length - 1, 1);
                }

                view.SetTopicText(tempStr);
                view.EnableInputTopicCursor();
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT) {
                string tempStr = view.GetTopicText();
                tempStr += enterString;
                view.SetTopicText(tempStr);
                view.EnableInputTopicCursor();
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER) {
                CloseKeyboard();
            }
        }

        /// <summary>
        /// Replaces the whole topic with the keyboard's current text on every change.
        /// </summary>
        void OnKeyboardInputChange(string inStr) {
            view.SetTopicText(inStr);
            view.EnableInputTopicCursor();
        }

        void OnInputDirty(bool isDirty) {
        }

        void OnKeyboardClosed(object sender, EventArgs args) {
        }

        #endregion

        /// <summary>
        /// Packs the form into a DynamicSessionDataWithMultiDay and hands it to the invite UI
        /// through an event. The form must hold a selected space, since its fields are read without
        /// a check.
        /// </summary>
        public void OnGoToSelectUsersUiBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnGoToSelectUsersUiBtnClick][Enter]");
            DynamicSessionDataWithMultiDay tempData = new DynamicSessionDataWithMultiDay();

            // The topic is read from the view rather than the model, so keyboard edits are
            // included.
            tempData.topic = view.GetTopicText();
            tempData.customScene = selectedTimeAndSpaceData.SelectedOrgMeetingData.customScene;
            tempData.token = selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken;
            tempData.roomId = selectedTimeAndSpaceData.SelectedOrgMeetingData.roomId;
            tempData.hostCode = selectedTimeAndSpaceData.SelectedOrgMeetingData.hostCode;
            tempData.partCode = selectedTimeAndSpaceData.SelectedOrgMeetingData.partCode;
            // Both the single-day and the multi-day timestamps are filled whatever the mode, and
            // isSingleDay tells the receiver which pair applies.
            tempData.isSingleDay = view.IsSingleDay();

            // Single day config
            tempData.startTimestamp =
                TimeUtility.DateTimeToTimestamp(selectedTimeAndSpaceData.SelectedStartTime);
            tempData.endTimestamp = TimeUtility.DateTimeToTimestamp(selectedTimeAndSpaceData.SelectedEndTime);
            // Multi day config
            tempData.multiDayStartTimestamp =
                VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(selectedTimeAndSpaceData.MultiDaySelectedStartTime);
            tempData.multiDayEndTimestamp =
                VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(selectedTimeAndSpaceData.MultiDaySelectedEndTime);

            // Don't support repeat now
            tempData.recurringType = "none";
            tempData.recurringLength = 0;
            tempData.creatorName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            tempData.remindBeforeStart = view.GetReminderSelectedTime();
            tempData.needShowSessionCode = view.GetGenerateSessionIdCode();
            tempData.allowGuestToContainer = view.GetAllowGuestToContainer();
            
            // Settings for from space bulletin
            tempData.isFromSpaceAgenda = selectedTimeAndSpaceData.isFromSpaceAgenda;
            tempData.isMultiVersion = selectedTimeAndSpaceData.isMultiVersion;
            
            // Update org id based on org roomToken (old session will not have org id yet!)
            if (string.IsNullOrEmpty(selectedTimeAndSpaceData.SelectedOrgMeetingData.orgId)) {
                Debug.Log("[VfbDynamicSessionUiController][OnGoToSelectUsersUiBtnClick] Get org id based on the selected " +
                          "room token");
                OrgMeetingAndTypeModel tempSpaceData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                    .GetOrgMeetingData(selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken);
                if (tempSpaceData != null) {
                    selectedTimeAndSpaceData.SelectedOrgMeetingData.orgId = tempSpaceData.orgId;
                }
            }

            // The event carries the editing id (-1 for a new session), a true flag, and the form's
            // world position and euler rotation alongside the session data.
            EventBus.TriggerEvent(new VfbShowInviteParticipantUiEvent(selectedTimeAndSpaceData.SelectedOrgMeetingData.orgId,
                selectedTimeAndSpaceData.SelectedOrgMeetingData.roomToken,
                selectedTimeAndSpaceData.SelectedOrgMeetingData.name, tempData, editingSessionId, true, transform.position, transform.rotation.eulerAngles));

            // Hide the ui which contains controller
            OnCloseBtnClick();

            Debug.Log("[VfbDynamicSessionUiController][OnGoToSelectUsersUiBtnClick][Leave]");
        }

        public void OnCloseBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnCloseBtnClick][Enter]");
            EventBus.TriggerEvent(new VfbHideCreateSessionUiEvent());
            Debug.Log("[VfbDynamicSessionUiController][OnCloseBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the delete confirmation with the editing id and the stored emails. If SetEmails
        /// was never called, the emails are null.
        /// </summary>
        public void OnDeleteBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnDeleteBtnClick][Enter]");
            view.ShowDeleteConfirmDialog(true);
            view.SetDeleteTargetSessionId(editingSessionId);
            view.SetUserEmailsForDeleteSession(emails);
            Debug.Log("[VfbDynamicSessionUiController][OnDeleteBtnClick][Leave]");
        }

        /// <summary>
        /// Raises the calendar event first and then hides this form.
        /// </summary>
        public void OnBackBtnClick() {
            Debug.Log("[VfbDynamicSessionUiController][OnBackBtnClick][Enter]");
            // Show session list ui
            EventBus.TriggerEvent(new GoBackToCalendarEvent());
            EventBus.TriggerEvent(new VfbHideCreateSessionUiEvent());
            Debug.Log("[VfbDynamicSessionUiController][OnBackBtnClick][Enter]");
        }

        /// <summary>
        /// From space agenda case, if non-org member enters create session ui, the selected space will be null.
        /// </summary>
        /// <param name="inEvent"></param>
        void OnVfbCheckSelectedSpaceUnavailableEvent(VfbCheckSelectedSpaceUnavailableEvent inEvent) {
            Debug.Log("[VfbDynamicSessionUiController][OnVfbCheckSelectedSpaceUnavailableEvent][Enter]");
            // Clear selected space and disable next button to notify user
            selectedTimeAndSpaceData.SelectedOrgMeetingData = null;
            view.ShowSelectedSpaceImg("");
            view.ShowSelectedSpaceName("");
            view.ShowSpaceVersion("");
            view.ShowSpaceOrgMeetingType("");
            view.ShowSelectedSpaceMaxCcu(0);
            view.SetNextBtnEnable(false);
            Debug.Log("[VfbDynamicSessionUiController][OnVfbCheckSelectedSpaceUnavailableEvent][Leave]");
        }

        /// <summary>
        /// Passes the flag straight to the view's conflict panel.
        /// </summary>
        public void ShowSpaceConflictUi(bool inShow) {
            Debug.Log("[VfbDynamicSessionUiController][ShowSpaceConflictUi][Enter]");
            view.ShowSpaceConflictUi(inShow);
            Debug.Log("[VfbDynamicSessionUiController][ShowSpaceConflictUi][Leave]");
        }

        /// <summary>
        /// Clears only the model's space and disables Next. The space widgets keep showing the old
        /// space, unlike the event handler above.
        /// </summary>
        public void ClearSelectedSpaceDataAndDisableNextBtn() {
            Debug.Log("[VfbDynamicSessionUiController][ClearSelectedSpaceDataAndDisableNextBtn][Enter]");
            selectedTimeAndSpaceData.SelectedOrgMeetingData = null;
            view.SetNextBtnEnable(false);
            Debug.Log("[VfbDynamicSessionUiController][ClearSelectedSpaceDataAndDisableNextBtn][Leave]");
        }
    }
}
