/*
 * Drives the sync-menu settings button. Each time the menu is enabled, it enables or disables the
 * button from the offline flag and refreshes the hint text. A click closes the sync menu, opens
 * the settings menu at the previously opened page positioned to follow the user, and sends a
 * telemetry click event. Listeners are added in Awake and removed in OnDestroy, so language
 * changes reach the hint while the menu is hidden.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SyncMenu.CentralFunction
{
  public class PDSSettingsFunction : MonoBehaviour
  {
    [SerializeField]
    private TextMeshProUGUI hintText;

    [SerializeField]
    private InteractButton settingButton;

    private void Awake()
    {
      CommonComponent.EventBus.StartListeningEvent<PDSCloseSettingsPanelEvent>(OnCloseSettingsPanel);
      CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnEnable()
    {
      UpdateView();
      ChangeLanguage();
    }

    private void OnDestroy()
    {
      CommonComponent.EventBus.StopListeningEvent<PDSCloseSettingsPanelEvent>(OnCloseSettingsPanel);
      CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
    }

    private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
      if (theEvent.settingItemId == SettingsItemId.Language)
      {
        ChangeLanguage();
      }
    }

    private void UpdateView()
    {
      // The offline flag is read only on enable, so a change while the menu is open affects the
      // button only after the menu is shown again.
      settingButton.SetBtnEnable(!PDSSyncMenuController.IsOffline);
    }

    private void ChangeLanguage()
    {
      hintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Settings");
    }

    private void OnCloseSettingsPanel(PDSCloseSettingsPanelEvent theEvent)
    {
    }

    public void CreateSettingsMenu()
    {
      // The sync menu closes before the settings menu opens, and the telemetry event is sent last.
      CommonComponent.EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
      VRMeeting.Menu.PDSSettingsMenuHelper.OpenSettingsMenu(VRMeeting.Menu.PDSSettingsMenuHelper.SettingsPage.PreviousOpened, VRMeeting.Menu.LaunchSettingsMenuMethod.Manually, VRMeeting.Menu.PDSGlobalSettingsMenuController.SpawnPosType.FollowUser, null, false);
      CommonComponent.EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("Settings menu"));
    }
  }
}
