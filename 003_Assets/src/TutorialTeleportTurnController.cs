/*
 * Shows the localized title, content, skip and next texts of a tutorial panel and refreshes them
 * on language changes. Text is set on each enable, and the settings listener lives only between
 * OnEnable and OnDisable, so a panel changed while hidden is brought up to date when it is next
 * enabled.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.PDS;

public class TutorialTeleportTurnController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI title;

    [SerializeField] private TextMeshProUGUI content;

    [SerializeField] private TextMeshProUGUI skip;

    [SerializeField] private TextMeshProUGUI next;

    private void OnEnable()
    {
        ChangeLanguage();
        EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
    }
    private void OnDisable()
    {
        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
    }

    private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
        // Only the language setting matters here; other changes are ignored.
        if (theEvent.settingItemId == SettingsItemId.Language)
        {
            ChangeLanguage();
        }
    }

    private void ChangeLanguage()
    {
        // The title and content keys are specific to this panel.
        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Teleport_and_Turn_Title");
        content.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Teleport_and_Turn_Content");
        // The skip and next button keys are the same ones the other tutorial panels use.
        skip.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_Btn_SkipTutorial");
        next.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_Btn_Next");
    }
}
