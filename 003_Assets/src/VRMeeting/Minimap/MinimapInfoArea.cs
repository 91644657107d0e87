/*
 * Shows the owner, time range and topic of the current dynamic session, together with localized
 * field labels. Each time the panel is enabled it reads the session from VRMeetingDataManager,
 * refreshes the labels, and starts listening for language setting changes. Those changes only
 * re-resolve the labels; the session values are filled once per enable.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.Models;

namespace VRMeeting.Minimap
{
    public class MinimapInfoArea : MonoBehaviour
    {
        [Header("Text")]
        [SerializeField]
        private TextMeshProUGUI     sessionOwnerLabelText;
        [SerializeField]
        private TextMeshProUGUI     sessionOwnerText;
        [SerializeField]
        private TextMeshProUGUI     sessionTimeLabelText;
        [SerializeField]
        private TextMeshProUGUI     sessionTimeText;
        [SerializeField]
        private TextMeshProUGUI     sessionTopicLabelText;
        [SerializeField]
        private TextMeshProUGUI     sessionTopicText;

        private void OnEnable()
        {
            // Session values are read here only, so they stay as they are until the panel is
            // enabled again.
            GetDynamicSessionInfo();

            ChangeLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        // Event Methods
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[MinimapInfoArea::OnLanguageSettingsChanged]");

                ChangeLanguage();
            }
        }

        // Non-Event Methods:
        private void ChangeLanguage()
        {
            sessionOwnerLabelText.text  = LanguageManager.Instance.GetTextValue("STRING_Map_Label_SessionOwner");
            sessionTimeLabelText.text   = LanguageManager.Instance.GetTextValue("STRING_Map_Label_SessionTime");
            sessionTopicLabelText.text  = LanguageManager.Instance.GetTextValue("STRING_Map_Label_SessionTopic");
        }

        private void GetDynamicSessionInfo()
        {
            var data = VRMeetingDataManager.instance.SessionData.CurrentVfbDynamicSessionData;

            // With no session data the value texts keep whatever they showed before.
            if (data != null)
            {
                long timeStamp = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
                long startTimeStamp = data.sessionStartTime;
                long endTimeStamp = data.sessionEndTime;

                // The session counts as active in the half-open window from start up to but not
                // including end, and only if it is not removed. For example, with start 1000 and
                // end 2000, a current timestamp of 1999 shows the session and 2000 clears it.
                if (timeStamp >= startTimeStamp && timeStamp < endTimeStamp && !data.removed)
                {
                    Debug.Log("[MinimapInfoArea::GetDynamicSessionInfo] In dynamic session: " + data.topic);

                    sessionOwnerText.text = data.creatorName;
                    // Both ends are converted to local time and joined as "start-" on one line and
                    // the end time on the next.
                    sessionTimeText.text = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(data.sessionStartTime, 0).ToLocalTime().ToString("yyyy/MM/dd HH:mm tt")
                                            + "-\n"
                                            + VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(data.sessionEndTime, 0).ToLocalTime().ToString("yyyy/MM/dd HH:mm tt");
                    sessionTopicText.text = data.topic;
                }
                else
                {
                    Debug.Log("[MinimapInfoArea::GetDynamicSessionInfo] Not in dynamic session time or is removed.");

                    // Outside the window, or for a removed session, the value texts are cleared
                    // while the labels stay.
                    sessionOwnerText.text   = string.Empty;
                    sessionTimeText.text    = string.Empty;
                    sessionTopicText.text   = string.Empty;
                }
            }
            else
            {
                Debug.Log("[MinimapInfoArea::GetDynamicSessionInfo] No dynamic session.");
            }
        }
    }
}
