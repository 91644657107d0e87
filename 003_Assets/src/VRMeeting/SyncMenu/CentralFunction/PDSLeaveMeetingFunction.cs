/*
 * Drives the sync-menu button that takes the user out of the current space. It shows or hides that
 * button through the icon strategy and keeps its hint text in the current language. On click it
 * either stops the application, opens the building-switch panel or shows the leave-session dialog.
 * The language and portal-close handlers are subscribed in Awake and removed in OnDestroy, so they
 * stay live while the menu object is inactive. The confirm path runs through
 * OnLeaveMeetingConfirmed, which for a dynamic-organisation room first asks about clearing
 * windows, and then through LeaveMeetingConfirmedActions, which either stops the app or requests
 * RoomDisconnectionState and clears isLeaving.
 */
using System;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VerseHomeUI;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.SelfView;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.WhiteBoard;
using VRMeeting.Menu;
using VRMeeting.Menu.CentralMenu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Minimap;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Events;
using VRMeetingProto;

namespace VRMeeting.SyncMenu.CentralFunction
{
  public class PDSLeaveMeetingFunction : MonoBehaviour
  {
    [SerializeField]
    private TextMeshProUGUI hintText;

    [SerializeField]
    private InteractButton leaveBtn;

    /// <summary>
    /// Key given to the icon strategy in UpdateView to decide whether the leave button is shown; it
    /// defaults to the viverse entry and can be changed in the Inspector.
    /// </summary>
    [SerializeField]
    private IconTypeSO.IconType iconType = IconTypeSO.IconType.viverse;

    /// <summary>
    /// Created once per component when it is constructed; only its isNeedShow answer is used here.
    /// </summary>
    private PDSSyncMenuIconsStrategy strategy = PDSSyncMenuIconsStrategy.Create();

    /// <summary>
    /// Passed by reference to DestroyViverseHomeDialogue when the leave flow is cancelled or moves
    /// on to the clear-windows dialog.
    /// </summary>
    private ViverseHomeDialog leavingDialogController;

    /// <summary>
    /// Makes LeaveCurrentMeeting ignore clicks while a leave is in progress; the confirm, cancel
    /// and portal-close paths set it back to false.
    /// </summary>
    private bool isLeaving;

    private void Awake()
    {
      Debug.Log("[PDSLeaveMeetingFunction::Awake]");
      // Subscribed here and removed only in OnDestroy, so events that arrive while the menu object
      // is inactive still reach these handlers.
      EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
      EventBus.StartListeningEvent<ViverseCloseSuperAppPortalEvent>(OnViverseCloseSuperAppPortal);
    }

    private void OnEnable()
    {
      // Runs each time the menu is shown, so a language or strategy change made while it was
      // inactive is picked up.
      ChangeLanguage();
      UpdateView();
    }

    private void OnDestroy()
    {
      Debug.Log("[PDSLeaveMeetingFunction::OnDestroy]");
      EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
      EventBus.StopListeningEvent<ViverseCloseSuperAppPortalEvent>(OnViverseCloseSuperAppPortal);
    }

    private void OnViverseCloseSuperAppPortal(ViverseCloseSuperAppPortalEvent theEvent)
    {
      // Resets the leaving state only when DialogUtils reports a leave in progress; otherwise the
      // event is ignored.
      if (DialogUtils.GetIsLeaving())
      {
        Debug.Log("[PDSLeaveMeetingFunction::OnViverseCloseSuperAppPortal] DialogUtils.ResetLeavingVFB");
        isLeaving = false;
        DialogUtils.ResetLeavingVFB();
      }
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
      // Falls back to the English label only when the lookup returns null; an empty string from
      // the lookup is shown as is.
      hintText.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_BtnHint_Menu_BackToOpenSpace") ?? "Back to Open space";
    }

    private void UpdateView()
    {
      var needShow = strategy.isNeedShow(iconType);
      // A false answer deactivates the whole button GameObject rather than just disabling
      // interaction.
      leaveBtn.gameObject.SetActive(needShow);
    }

    public void LeaveCurrentMeeting()
    {
      Debug.Log("$[PDSLeaveMeetingFunction::LeaveCurrentMeeting]");
      EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("Leave space"));
      // The lobby landing state and a missing current file room are checked before isLeaving, so
      // in these two cases a click stops the application even while a leave is in progress.
      if (VRMeetingStateManager.instance.GetCurStateId() == (int)VRMeetingStateEnum.NewLobbyLandingState)
      {
        Debug.Log("[PDSLeaveMeetingFunction]:[LeaveCurrentMeeting]: In NewLobbyLandingState, StopApplication");
        VRMeetingErrorHandlingManager.instance.StopApplication();
      }
      else if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
      {
        Debug.Log("[PDSLeaveMeetingFunction]:[LeaveCurrentMeeting]: CurrentFileRoomData == null, StopApplication");
        VRMeetingErrorHandlingManager.instance.StopApplication();
      }
      else if (isLeaving)
      {
        // A leave already underway makes repeated clicks do nothing beyond this log.
        Debug.Log("[PDSLeaveMeetingFunction]:[LeaveCurrentMeeting]: Leaving the meeting room, return");
      }
      else
      {
        // The sync menu closes first, and LeaveMeetingDialogOpenedEvent is raised in both branches
        // below, including when the building panel opens instead of a dialog.
        EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
        // In the user's own container space the building-switch panel is toggled instead of the
        // leave-session dialog.
        if (IsInMyContainerSpace())
        {
          EventBus.TriggerEvent(new VRMeeting.Events.UsersProfile.OpenOrCloseSwitchBuildingPanelEvent());
        }
        else
        {
          DialogUtils.ShowLeaveSessionDialogVFB(null);
        }
        EventBus.TriggerEvent(new LeaveMeetingDialogOpenedEvent());
      }
    }

    private void OnLeaveMeetingConfirmed()
    {
      Debug.Log("[PDSLeaveMeetingFunction::OnLeaveMeetingConfirmed]");
      // Only a dynamic-organisation room with session and file-room data goes to the clear-windows
      // question; every other case, including null SessionData, goes straight to
      // LeaveMeetingConfirmedActions.
      if (null != VRMeetingDataManager.instance.SessionData && null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
      {
        if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
        {
          Debug.Log("[PDSLeaveMeetingFunction::OnLeaveMeetingConfirmed] It's dynamic meeting room, need to ask user to clear published windows");
          VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
          // The yes callback and the no callback both end in LeaveMeetingConfirmedActions, so
          // either answer completes the leave; the return keeps the leave from also running right
          // away.
          VRMeetingDialogManager.instance.OpenDialog("ClearRoom", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ViverseConfirmCancel, "", "STRING_MessageMenu_Message_ClearWindows", "STRING_MessageMenu_Btn_Yes", "STRING_MessageMenu_Btn_No", delegate
          {
            Debug.Log("[PDSLeaveMeetingFunction::OnLeaveMeetingConfirmed] Try to clear self published windows");
            LeaveMeetingConfirmedActions();
          }, LeaveMeetingConfirmedActions, true, false, null, VRMeetingDialogManager.DialogIconType.Warning, null, null);
          return;
        }
      }
      LeaveMeetingConfirmedActions();
    }

    private void LeaveMeetingConfirmedActions()
    {
      // A fast-pass ticket stops the application instead of returning to the personal office.
      if (ExtendArgumentUtils.BHasFastPassTicket)
      {
        VRMeetingErrorHandlingManager.instance.StopApplication();
      }
      else
      {
        // These flags are set before StateToChangeEvent is triggered, so they are already in place
        // when the RoomDisconnectionState change is requested.
        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
        ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
        EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
        EventBus.TriggerEvent(new MenuItemSelectEvent());
        EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
      }
      isLeaving = false;
    }

    private void OnLeaveMeetingAndSignOutConfirmed()
    {
      Debug.Log("[PDSLeaveMeetingFunction::OnLeaveMeetingAndSignOutConfirmed]");
      // Sets the sign-out flag and then takes the normal confirm path, including the clear-windows
      // question for dynamic rooms.
      VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;
      OnLeaveMeetingConfirmed();
    }

    private void OnLeaveMeetingCanceled()
    {
      Debug.Log("[PDSLeaveMeetingFunction::OnLeaveMeetingCanceled]");
      VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
      isLeaving = false;
    }

    /// <summary>
    /// True only when the current file room exists, its token belongs to a container-type
    /// organisation and that token is a key in OmcBuildings. Any SystemException, such as a
    /// NullReferenceException from missing session data, is logged and treated as false, so the
    /// caller falls back to the leave-session dialog.
    /// </summary>
    private bool IsInMyContainerSpace()
    {
      try
      {
        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
        {
          Debug.Log($"[PDSLeaveMeetingFunction][IsInContainerSpace] NULL");
          return false;
        }
        var orgToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        if (!ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(orgToken))
        {
          return false;
        }
        if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.OmcBuildings.ContainsKey(orgToken))
        {
          return true;
        }
        return false;
      }
      catch (SystemException e)
      {
        Debug.Log($"[PDSLeaveMeetingFunction][IsInMyContainerSpace][ERROR] {e.Message}");
        return false;
      }
    }
  }
}
