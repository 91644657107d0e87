/*
 * Draws two IMGUI buttons that switch LanguageManager to English or Traditional Chinese and then
 * broadcast a Language PDSSettingsChangedEvent, which makes listeners such as Control360PanelView
 * reload their localized hint texts.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.PDS;


public class TestChangeLanguage : MonoBehaviour
{
    private void OnGUI()
    {
        if (GUI.Button(new Rect(10f, 10f, 150f, 40f), "English"))
        {
            string targetLanguage = "en-US";
            LanguageManager.Instance.ChangeLanguage(targetLanguage);
            
            // The event follows the language change, so listeners read the newly selected
            // language.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Language, targetLanguage));
        }
        
        if (GUI.Button(new Rect(10f, 50f, 150f, 40f), "繁體中文"))
        {
            string targetLanguage = "zh-TW";
            LanguageManager.Instance.ChangeLanguage(targetLanguage);

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Language, targetLanguage));
        }
    }
}
