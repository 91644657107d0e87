/*
 * Keeps the left wedge's hint label in the current language. The view is captured when the base
 * class hands it to SetMenuView. The text is refreshed on every enable and whenever a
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
    public class PDSWedgeLeftMenuControlller : MenuController
    {
        /// <summary>
        /// Null unless the view given to SetMenuView is a PDSWedgeLeftMenuView, because of the as
        /// cast. ChangeLanguage uses it without a check.
        /// </summary>
        private PDSWedgeLeftMenuView leftWedge;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            leftWedge = view as PDSWedgeLeftMenuView;
        }

        protected override void Awake()
        {
            base.Awake();

            // Subscribed in Awake and removed in OnDestroy, so the label also updates while the
            // object is disabled.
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
            // A null lookup falls back to the English literal; an empty string is passed through
            // as it is.
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_LeftMenu");
            leftWedge.ChangeLanguage(text ?? "Left Menu");
        }
    }
}
