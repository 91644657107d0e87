/*
 * Shows a recording marker while meeting minutes are being recorded and hides it when recording
 * stops, keeping the marker's label in the current language. Awake hides the marker, then
 * subscribes to the start, stop and settings-changed events on the event bus, and OnDestroy
 * removes those same three subscriptions. The label is refilled on each enable and again whenever
 * the language setting changes.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Events.MeetingMinutes;
using VRMeeting;
using VRMeeting.Events.PDS;

public class PDSRecordingNoticeFunction : MonoBehaviour
{
    /// <summary>
    /// Object switched on and off to show the marker; its active state is the only recording state
    /// this component keeps.
    /// </summary>
    [SerializeField] GameObject recordingNoticeTextObj;

    [SerializeField] TextMeshPro recordingNoticeText;

    private void Awake()
    {
        // Hiding before subscribing makes the marker start off until a start-recording event
        // arrives.
        HideNotice();
        // Subscribing in Awake rather than OnEnable keeps these handlers receiving events while
        // the component is disabled, until it is destroyed.
        CommonComponent.EventBus.StartListeningEvent<MeetingMinutesStartToRecordEvent>(OnStartRecordingMeetingMinutes);
        CommonComponent.EventBus.StartListeningEvent<MeetingMinutesStopToRecordEvent>(OnStopRecordingMeetingMinutes);
        CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }
    private void OnDestroy()
    {
        CommonComponent.EventBus.StopListeningEvent<MeetingMinutesStartToRecordEvent>(OnStartRecordingMeetingMinutes);
        CommonComponent.EventBus.StopListeningEvent<MeetingMinutesStopToRecordEvent>(OnStopRecordingMeetingMinutes);
        CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnEnable()
    {
        ChangeLanguage();
    }

    private void ChangeLanguage()
    {
        // The label is a dot glyph and a space followed by the localized hint text.
        recordingNoticeText.text = "● " + SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Hint_Rec");
    }

    private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
        // Only language changes refresh the label; other setting ids are ignored.
        if (theEvent.settingItemId == SettingsItemId.Language)
        {
            ChangeLanguage();
        }
    }

    private void OnStartRecordingMeetingMinutes(MeetingMinutesStartToRecordEvent theEvent)
    {
        ShowNotice();
    }

    private void OnStopRecordingMeetingMinutes(MeetingMinutesStopToRecordEvent theEvent)
    {
        HideNotice();
    }

    private void ShowNotice()
    {
        // The activeSelf check skips SetActive when the object is already in the wanted state.
        if (!recordingNoticeTextObj.activeSelf)
        {
            recordingNoticeTextObj.SetActive(true);
        }
    }

    private void HideNotice()
    {
        if (recordingNoticeTextObj.activeSelf)
        {
            recordingNoticeTextObj.SetActive(false);
        }
    }
}
