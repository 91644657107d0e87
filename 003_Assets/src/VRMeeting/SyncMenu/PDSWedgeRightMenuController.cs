/*
 * Keeps the right wedge's hint label in the current language. It mirrors the left controller: the
 * view is captured in SetMenuView, and the text is refreshed on enable and whenever a
 * settings-change event reports the Language item.
 */
using UnityEngine;
using VRMeeting.Localization;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Events.PDS;
using CommonComponent;

namespace VRMeeting.SyncMenu
{
    public class PDSWedgeRightMenuController : MenuController
    {
        /// <summary>
        /// Null unless the view is a PDSWedgeRightMenuView, because of the as cast. ChangeLanguage
        /// calls SetText on it without a check.
        /// </summary>
        private PDSWedgeRightMenuView rightWedge;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            rightWedge = view as PDSWedgeRightMenuView;
        }

        protected override void Awake()
        {
            base.Awake();

            // Subscribed in Awake and removed in OnDestroy, so language changes reach the label
            // even while the object is disabled.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnEnable()
        {
            ChangeLanguage();
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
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
            // A null lookup falls back to the English literal; an empty result is used as it is.
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_RightMenu");
            rightWedge.SetText(text ?? "Right menu");
        }
    }
}
