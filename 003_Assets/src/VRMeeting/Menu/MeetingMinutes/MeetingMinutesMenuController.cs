using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.MeetingMinutes;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu.MeetingMinutes
{
    /// <summary>
    /// Meeting minutes part of the host control panel: the host starts a recording of the given length and stops it;
    /// the remaining time is shown while the room records.
    /// </summary>
    public class MeetingMinutesMenuController : MonoBehaviour
    {
        [SerializeField] private InteractButton startRecordingBtn;
        [SerializeField] private InteractButton stopRecordingBtn;
        [SerializeField] private TextMeshProUGUI remainingTimeText;
        /// <summary>
        /// The length of a requested recording, in minutes. It is sent in seconds, so 60 becomes
        /// 3600.
        /// </summary>
        [SerializeField] private int recordingTimeInMin = 60;

        private bool canControl = false;
        private bool isBtnEnable = true;
        private MeetingMinuteRoomStatusModelDb statusData;

        public bool IsRecording => statusData != null && statusData.isRecording;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<MeetingMinutesReturnRecordingStatusEvent>(OnMeetingMinutesReturnRecordingStatusEvent);
            EventBus.StartListeningEvent<MeetingMinutesStartToRecordEvent>(OnMeetingMinutesStartToRecordEvent);
            EventBus.StartListeningEvent<MeetingMinutesStopToRecordEvent>(OnMeetingMinutesStopToRecordEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MeetingMinutesReturnRecordingStatusEvent>(OnMeetingMinutesReturnRecordingStatusEvent);
            EventBus.StopListeningEvent<MeetingMinutesStartToRecordEvent>(OnMeetingMinutesStartToRecordEvent);
            EventBus.StopListeningEvent<MeetingMinutesStopToRecordEvent>(OnMeetingMinutesStopToRecordEvent);
        }

        public void Initialize(bool inCanControl)
        {
            canControl = inCanControl;
            // Activated before the query, so OnEnable has registered the status listener when the
            // query is sent. A user who can't control keeps the panel hidden and sends no query.
            gameObject.SetActive(canControl);
            if (canControl)
            {
                EventBus.TriggerEvent(new MeetingMinutesQueryRecordingStatusEvent());
            }
            UpdateView();
        }

        public void SetBtnEnable(bool isEnable)
        {
            isBtnEnable = isEnable;
            UpdateView();
        }

        /// <summary> No longer co-host: the recording can't be controlled from here anymore. </summary>
        public void UnAssignedCoHost()
        {
            canControl = false;
            // Deactivating runs OnDisable, so status events stop updating this panel.
            gameObject.SetActive(false);
        }

        public void OnStartRecordingBtnClick()
        {
            // A second start is ignored while the known status says the room is recording.
            if (!canControl || IsRecording)
            {
                return;
            }
            // 60L makes the product a long: 60 minutes becomes 3600 seconds.
            EventBus.TriggerEvent(new MeetingMinutesUiRequestStartRecordingEvent(recordingTimeInMin * 60L));
        }

        public void OnStopRecordingBtnClick()
        {
            if (!canControl || !IsRecording)
            {
                return;
            }
            EventBus.TriggerEvent(new MeetingMinutesUiRequestStopRecordingEvent());
        }

        private void OnMeetingMinutesReturnRecordingStatusEvent(MeetingMinutesReturnRecordingStatusEvent inEvent)
        {
            statusData = inEvent.status;
            UpdateView();
        }

        private void OnMeetingMinutesStartToRecordEvent(MeetingMinutesStartToRecordEvent inEvent)
        {
            // Instead of using the start event, the full status is asked for again, and the view
            // is updated when it returns.
            EventBus.TriggerEvent(new MeetingMinutesQueryRecordingStatusEvent());
        }

        private void OnMeetingMinutesStopToRecordEvent(MeetingMinutesStopToRecordEvent inEvent)
        {
            if (statusData != null)
            {
                // Only the local copy is marked as stopped, with no new query, so the view
                // switches back at once.
                statusData.isRecording = false;
            }
            UpdateView();
        }

        private void UpdateView()
        {
            bool recording = IsRecording;
            if (null != startRecordingBtn)
            {
                startRecordingBtn.gameObject.SetActive(!recording);
                // Both buttons get the same enable state. Which of them shows depends only on the
                // recording flag.
                startRecordingBtn.SetBtnEnable(isBtnEnable && canControl);
            }
            if (null != stopRecordingBtn)
            {
                stopRecordingBtn.gameObject.SetActive(recording);
                stopRecordingBtn.SetBtnEnable(isBtnEnable && canControl);
            }
            if (null != remainingTimeText)
            {
                if (recording)
                {
                    // remainingTime is taken as seconds and shown as mm:ss, so 3725 shows as
                    // 62:05. Past 99 minutes the minutes get more digits.
                    long min = statusData.remainingTime / 60;
                    long sec = statusData.remainingTime - (60 * min);
                    remainingTimeText.text = string.Format("{0:00}:{1:00}", min, sec);
                }
                else
                {
                    remainingTimeText.text = string.Empty;
                }
            }
        }
    }
}
