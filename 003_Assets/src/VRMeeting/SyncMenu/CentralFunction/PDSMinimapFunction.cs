/*
 * Drives the sync-menu minimap button. It keeps the hint text in the current language, and a click
 * asks for the minimap to open and then closes the sync menu. The language handler is subscribed
 * in Awake and removed in OnDestroy, so it runs even while the menu is hidden. OnEnable refreshes
 * the text and re-enables the button each time the menu appears.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VRMeeting.Events.Minimap;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SyncMenu.CentralFunction
{
  public class PDSMinimapFunction : MonoBehaviour
  {
    [SerializeField]
    private TextMeshProUGUI hintText;

    [SerializeField]
    private InteractButton mapBtn;

    [SerializeField]
    private IconTypeSO.IconType iconType = IconTypeSO.IconType.minimap;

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
      // Only a null result from the lookup falls back to the English label.
      hintText.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_BtnHint_Menu_Minimap") ?? "Minimap";
    }

    private void UpdateView()
    {
      mapBtn.SetBtnEnable(true);
    }

    public void OpenMinimap()
    {
      Debug.Log($"[PDSMinimapFunction][OpenMinimap]");
      CommonComponent.EventBus.TriggerEvent(new OpenMinimapEvent(false));
      CommonComponent.EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
    }
  }
}
