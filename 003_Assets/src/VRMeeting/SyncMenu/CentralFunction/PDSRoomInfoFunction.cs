/*
 * Drives the sync-menu room-information button and the dialog it opens. UpdateView uses the icon
 * strategy and the static DisableButton flag to choose between the normal, disabled and hidden
 * states. ShowRoomInfoDialog builds a rich-text message with the room ID and a code taken from the
 * current session data. Hosts get a second button that opens a host-code dialog, and that dialog's
 * own second button leads back to ShowRoomInfoDialog, so the two views can be switched back and
 * forth.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;

namespace VRMeeting.SyncMenu.CentralFunction
{
  public class PDSRoomInfoFunction : MonoBehaviour
  {
    /// <summary>
    /// Static, so one value covers every instance; it is read only in UpdateView, so a change shows
    /// the next time the menu is enabled.
    /// </summary>
    public static bool DisableButton;

    [SerializeField]
    private GameObject normalStateObject;

    [SerializeField]
    private GameObject colliderObject;

    [SerializeField]
    private GameObject disabledStateObject;

    [SerializeField]
    private TextMeshProUGUI hintText;

    /// <summary>
    /// Its ignoreLayout flag, not its active state, is what removes the button's slot when the
    /// strategy hides it.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.LayoutElement infoLayout;

    [SerializeField]
    private IconTypeSO.IconType iconType = IconTypeSO.IconType.info;

    private PDSSyncMenuIconsStrategy strategy = PDSSyncMenuIconsStrategy.Create();

    private void Awake()
    {
      CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnEnable()
    {
      ChangeLanguage();
      UpdateView();
    }

    private void OnDestroy()
    {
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
      hintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_RoomInformation");
    }

    private void UpdateView()
    {
      var needShow = strategy.isNeedShow(iconType);

      if (needShow)
      {
        infoLayout.gameObject.SetActive(true);
        infoLayout.ignoreLayout = false;
        // The disabled look also turns off the collider object, so the button cannot be hit.
        if (DisableButton)
        {
          normalStateObject.SetActive(false);
          colliderObject.SetActive(false);
          disabledStateObject.SetActive(true);
        }
        else
        {
          normalStateObject.SetActive(true);
          colliderObject.SetActive(true);
          disabledStateObject.SetActive(false);
        }
      }
      else
      {
        // Hidden means all three visuals are off, while the layout object stays active with
        // ignoreLayout set, so the surrounding layout gives it no space.
        normalStateObject.SetActive(false);
        colliderObject.SetActive(false);
        disabledStateObject.SetActive(false);

        infoLayout.gameObject.SetActive(true); 
        infoLayout.ignoreLayout = true;
      }
    }

    public void ShowRoomInfoDialog()
    {
      Debug.Log("[PDSRoomInfoFunction::ShowRoomInfoDialog]");
      CommonComponent.EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
      // Both branches pass false, so the first dialog always shows the guest code. Hosts get a
      // ConfirmCancel dialog whose second button opens the host-code view, while guests get a
      // Confirm dialog with both callbacks set to OnRoomInfoConfirmedClick.
      if (VRMeetingDataManager.instance.UsersData.Me.IsHost)
      {
        VRMeetingDialogManager.instance.OpenDialog("RoomInfoForGuestCodeDialogue", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
          "STRING_MessageMenu_Title_RoomInformation", CompileRoomInfoMsg(false), "STRING_MessageMenu_Btn_OK", "STRING_HostCode",
          OnRoomInfoConfirmedClick, OnToHostCodeClick);
        return;
      }
      VRMeetingDialogManager.instance.OpenDialog("RoomInfoForGuestCodeDialogue", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.Confirm,
        "STRING_MessageMenu_Title_RoomInformation", CompileRoomInfoMsg(false), "STRING_MessageMenu_Btn_OK", "STRING_MessageMenu_Btn_OK",
        OnRoomInfoConfirmedClick, OnRoomInfoConfirmedClick);
    }

    /// <summary>
    /// CurrentFileRoomData is read without a null check, so it must be set. With inShowHost false,
    /// the label is the guest-code key and the value is guestCode. With true, the value is
    /// password, unless password equals guestCode and the meeting room has a non-empty
    /// AuthenticationCode, in which case that code is shown. The message puts the room-ID label,
    /// room ID, code label and code on four lines, with labels at 70% size and values at 100%.
    /// </summary>
    private string CompileRoomInfoMsg(bool inShowHost)
    {
      string hostOrGuestCodeInfo = "STRING_GuestCode";
      string hostOrGuestCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;
      if (inShowHost)
      {
        hostOrGuestCodeInfo = "STRING_HostCode";
        hostOrGuestCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.password;
        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.password ==
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode &&
            !string.IsNullOrEmpty(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode))
        {
          hostOrGuestCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
        }
      }

      return "<align=\"center\"><size=70%><color=#5B5B5B>" + LanguageManager.Instance.GetTextValue("STRING_RoomID") +
             "\r\n<size=100%><color=#333333>" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId +
             "\r\n<size=70%><color=#5B5B5B>" + LanguageManager.Instance.GetTextValue(hostOrGuestCodeInfo) +
             "\r\n<size=100%><color=#333333>" + hostOrGuestCode;
    }

    private void OnRoomInfoConfirmedClick()
    {
      Debug.Log("[PDSRoomInfoFunction::OnRoomInfoConfirmedClick]");
    }

    private void OnToHostCodeClick()
    {
      Debug.Log("[PDSRoomInfoFunction::OnToHostCodeClick]");
      // Same dialog pattern with the host-code message; its second button calls
      // ShowRoomInfoDialog, which returns to the guest-code view.
      VRMeetingDialogManager.instance.OpenDialog("RoomInfoForHostCodeDialogue", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
        "STRING_MessageMenu_Title_RoomInformation", CompileRoomInfoMsg(true), "STRING_MessageMenu_Btn_OK", "STRING_GuestCode",
        OnRoomInfoConfirmedClick, ShowRoomInfoDialog);
    }
  }
}
