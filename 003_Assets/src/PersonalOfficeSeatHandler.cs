/*
 * Shows the seats object only while TutorialFundation.IsSurvivalGuideStart is false. OnEnable
 * subscribes to a settings-changed event, three tutorial events and the personal saved data load
 * callback, then refreshes once, and OnDisable removes the same handlers. Every handler ends in
 * RefreshStatus, which reads the current flag rather than anything carried by the event, so the
 * order in which events arrive does not change the result.
 */
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.PDS;
using VRMeeting.SavedData;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Tutorial;
using CommonComponent;
using CommonComponent.HandTracking;

public class PersonalOfficeSeatHandler : MonoBehaviour
{
    /// <summary>
    /// Object whose active state is set only by RefreshStatus.
    /// </summary>
    [SerializeField] private GameObject seats;

    void OnEnable()
    {
        Debug.Log("[PersonalOfficeSeatHandler][OnEnable][Enter]");
        EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
        EventBus.StartListeningEvent<TutorialStartEvent>(OnTutorialStart);
        EventBus.StartListeningEvent<TutorialDoneEvent>(OnTutorialDone);
        EventBus.StartListeningEvent<TutorialSkipEvent>(OnTutorialSkip);

        var savedData = VRMeetingDataManager.instance.PersonalSavedData;
        // A finished load of saved data can change the tutorial state, so it triggers a refresh as
        // well.
        savedData.LoadDataCallback += OnLoadPersonalData;

        // Refreshing at once makes the seats match the current state without waiting for the first
        // event.
        RefreshStatus();

        Debug.Log("[PersonalOfficeSeatHandler][OnEnable][Leave]");
    }

    void OnDisable()
    {
        Debug.Log("[PersonalOfficeSeatHandler][OnDisable][Enter]");
        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
        EventBus.StopListeningEvent<TutorialStartEvent>(OnTutorialStart);
        EventBus.StopListeningEvent<TutorialDoneEvent>(OnTutorialDone);
        EventBus.StopListeningEvent<TutorialSkipEvent>(OnTutorialSkip);

        var savedData = VRMeetingDataManager.instance.PersonalSavedData;
        savedData.LoadDataCallback -= OnLoadPersonalData;

        Debug.Log("[PersonalOfficeSeatHandler][OnDisable][Leave]");
    }

    void OnSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
        Debug.Log("[PersonalOfficeSeatHandler][OnSettingsChanged][Enter]");
        // Only this setting id causes a refresh; any other settings change just logs.
        if (theEvent.settingItemId == SettingsItemId.SurvivalGuideTutorialPassed)
        {
            Debug.Log("[PersonalOfficeSeatHandler][OnSettingsChanged] settingItemId is SurvivalGuideTutorialPassed");
            RefreshStatus();
        }
        Debug.Log("[PersonalOfficeSeatHandler][OnSettingsChanged][Leave]");
    }

    void OnTutorialDone(TutorialDoneEvent theEvent) 
    { 
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialDone][Enter]");
        RefreshStatus();
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialDone][Leave]");
    }

    void OnTutorialSkip(TutorialSkipEvent theEvent)
    { 
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialSkip][Enter]");
        RefreshStatus();
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialSkip][Leave]");
    }

    void OnTutorialStart(TutorialStartEvent theEvent)
    { 
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialStart][Enter]");
        RefreshStatus();
        Debug.Log("[PersonalOfficeSeatHandler][OnTutorialStart][Leave]");
    }

    /// <summary>
    /// The success flag is not read, so a failed load refreshes too.
    /// </summary>
    void OnLoadPersonalData(bool success) 
    { 
        Debug.Log("[PersonalOfficeSeatHandler][OnLoadPersonalData][Enter]");
        RefreshStatus();
        Debug.Log("[PersonalOfficeSeatHandler][OnLoadPersonalData][Leave]");
    }

    void RefreshStatus()
    {
        Debug.Log("[PersonalOfficeSeatHandler][RefreshStatus][Enter] SurvivalGuideTutorialPassed " + TutorialFundation.IsSurvivalGuideStart);
        // When IsSurvivalGuideStart is true the seats are hidden, and when it is false they are
        // shown.
        seats.SetActive(!TutorialFundation.IsSurvivalGuideStart);
        Debug.Log("[PersonalOfficeSeatHandler][RefreshStatus][Leave]");
    }
}
