/*
 * Keeps the sync-menu microphone button in step with three mute sources: the user, a conference
 * call and host control. LocalMicMuteEvent and LocalMicUnmuteEvent decide which of the mute,
 * unmute and locked buttons is active. The three flags remember each source, so lifting one lock
 * restores the user's own state only when no other lock remains. The button handlers set
 * isSelfMuted and raise the same events this component listens to, so the view changes through
 * OnLocalMicMute and OnLocalMicUnmute.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.SyncMenu.CentralFunction
{
  public class PDSMuteMicFunction : MonoBehaviour
  {
    [SerializeField]
    private GameObject muteHitTargetObject;

    [SerializeField]
    private GameObject unmuteHitTargetObject;

    [SerializeField]
    private GameObject muteButtonObject;

    [SerializeField]
    private GameObject unmuteButtonObject;

    [SerializeField]
    private GameObject lockedMuteButtonObject;

    [SerializeField]
    private TextMeshProUGUI muteHintText;

    [SerializeField]
    private TextMeshProUGUI unmuteHintText;

    /// <summary>
    /// Set by host-control mute events; while it is true, a conference-call unmute leaves the
    /// locked button showing.
    /// </summary>
    private bool isHostControlMuted;

    /// <summary>
    /// Set by conference-call mute events; while it is true, a host-control unmute leaves the
    /// locked button showing.
    /// </summary>
    private bool isConferenceCallMuted;

    /// <summary>
    /// The user's own mute choice, restored once both locks are lifted; only the button handlers
    /// and InitState set it.
    /// </summary>
    private bool isSelfMuted;

    private void Awake()
    {
      // Runs before the listeners are added and calls OnLocalMicMute directly, so an already muted
      // microphone is shown without raising an event; when not muted, the button objects keep
      // their scene state.
      InitState();
      CommonComponent.EventBus.StartListeningEvent<HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMute);
      CommonComponent.EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
      CommonComponent.EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
      CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnEnable()
    {
      ChangeLanguage();
    }

    private void InitState()
    {
      Debug.Log($"[PDSMuteMicFunction::InitState] Is mute: {VRMeetingVoiceChatManager.instance.IsLocalPlayerMute()}");
      if (VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
      {
        isSelfMuted = true;
        OnLocalMicMute(new LocalMicMuteEvent((int)MuteRequester.Me));
      }
    }

    private void OnDestroy()
    {
      CommonComponent.EventBus.StopListeningEvent<HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMute);
      CommonComponent.EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
      CommonComponent.EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
      CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
      if (theEvent.settingItemId == SettingsItemId.Language)
      {
        ChangeLanguage();
      }
    }

    private void ChangeLanguage()
    {
      muteHintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Mute");
      unmuteHintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Unmute");
    }

    private void OnLocalMicMute(LocalMicMuteEvent theEvent)
    {
      Debug.Log($"[PDSMuteMicFunction::OnLocalMicMute] Requester: {theEvent.requester}");
      // A self mute swaps the mute button for the unmute button, while a conference-call or
      // host-control mute hides both and shows the locked button. This handler leaves isSelfMuted
      // unchanged, and any other requester value changes nothing.
      switch (theEvent.requester)
      {
        case (int)MuteRequester.Me:
          muteButtonObject?.SetActive(false);
          unmuteButtonObject?.SetActive(true);
          lockedMuteButtonObject?.SetActive(false);
          break;
        case (int)MuteRequester.ConferenceCall:
          isConferenceCallMuted = true;
          muteButtonObject?.SetActive(false);
          unmuteButtonObject?.SetActive(false);
          lockedMuteButtonObject?.SetActive(true);
          break;
        case (int)MuteRequester.HostControl:
          isHostControlMuted = true;
          muteButtonObject?.SetActive(false);
          unmuteButtonObject?.SetActive(false);
          lockedMuteButtonObject?.SetActive(true);
          break;
      }
    }

    private void OnLocalMicUnmute(LocalMicUnmuteEvent theEvent)
    {
      Debug.Log($"[PDSMuteMicFunction::OnLocalMicUnmute] Requester: {theEvent.requester}");
      // A self unmute sets the visuals directly and does not check the two lock flags.
      switch (theEvent.requester)
      {
        case (int)MuteRequester.Me:
          muteButtonObject?.SetActive(true);
          unmuteButtonObject?.SetActive(false);
          lockedMuteButtonObject?.SetActive(false);
          break;
        case (int)MuteRequester.ConferenceCall:
          isConferenceCallMuted = false;
          // Example: host control and the conference call are both muted and the call unmutes, so
          // isConferenceCallMuted becomes false but isHostControlMuted is still true and the
          // locked button stays; when host control later unmutes, both flags are false and the
          // view shows mute or unmute according to isSelfMuted.
          if (!isHostControlMuted)
          {
            muteButtonObject?.SetActive(!isSelfMuted);
            unmuteButtonObject?.SetActive(isSelfMuted);
            lockedMuteButtonObject?.SetActive(false);
          }
          break;
        case (int)MuteRequester.HostControl:
          isHostControlMuted = false;
          if (!isConferenceCallMuted)
          {
            muteButtonObject?.SetActive(!isSelfMuted);
            unmuteButtonObject?.SetActive(isSelfMuted);
            lockedMuteButtonObject?.SetActive(false);
          }
          break;
      }
    }

    private void OnHostControlBeRequestedToMute(HostControlBeRequestedToMuteEvent theEvent)
    {
      Debug.Log($"[PDSMuteMicFunction::OnHostControlBeRequestedToMute] Is muted: {theEvent.isMute}");
    }

    public void MuteSelfMic()
    {
      // The flag is set before LocalMicMuteEvent is raised, so it is current if a lock is lifted
      // later; the visuals change through this component's own OnLocalMicMute subscription.
      isSelfMuted = true;
      CommonComponent.EventBus.TriggerEvent(new MenuItemSelectEvent());
      CommonComponent.EventBus.TriggerEvent(new LocalMicMuteEvent((int)MuteRequester.Me));
      CommonComponent.EventBus.TriggerEvent(new TelemetryLocalMicMuteEvent());
      CommonComponent.EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("Mute"));
    }

    public void UnmuteSelfMic()
    {
      // Mirrors MuteSelfMic: the flag is cleared first, and the view updates through the
      // OnLocalMicUnmute subscription.
      isSelfMuted = false;
      CommonComponent.EventBus.TriggerEvent(new MenuItemSelectEvent());
      CommonComponent.EventBus.TriggerEvent(new LocalMicUnmuteEvent((int)MuteRequester.Me));
      CommonComponent.EventBus.TriggerEvent(new TelemetryLocalMicUnmuteEvent());
      CommonComponent.EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("Unmute"));
    }
  }
}
