using System;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.UI
{
    // What the user has chosen so far in the create / edit session ui.
    public class VfbDynamicSessionUiModel
    {
        /// <summary>
        /// Null until a space is chosen.
        /// </summary>
        public OrgMeetingAndTypeModel SelectedOrgMeetingData;

        // Single day session
        public DateTime SelectedDate = DateTime.Now;
        public DateTime SelectedStartTime;
        public DateTime SelectedEndTime;

        // Multi day session
        public bool IsSingleDay = true;
        public DateTime MultiDaySelectedDate = DateTime.Now;
        public DateTime MultiDaySelectedEndDate = DateTime.Now;
        public DateTime MultiDaySelectedStartTime;
        public DateTime MultiDaySelectedEndTime;

        // Seconds before the start to remind the participants.
        public long ReminderTime = 15 * 60;
        public string description = "";
        public bool AllowGuestToContainer;
        public bool NeedShowSessionCode;

        // Id of the session being edited, -1 when a new session is created.
        public long EditingSessionId = -1;

        public bool isFixStartTime;
        public bool isFromSpaceAgenda;
        public bool isMultiVersion;
    }
}
