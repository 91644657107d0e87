/*
 * Lobby settings menu. While it is enabled, a LoginSettingBackBtnClickEvent from the 2D UI closes
 * it exactly as its own back button does, and language choices made in LanguageSettings are routed
 * to OnLanguageChanged. The legal-information button creates a document selection menu under
 * thirdPartyLegalInfoMenuRoot on first use and reuses it afterwards, showing waitForRequestObj
 * until that menu reports its close is complete.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
    public class LobbySettingMenuController : MenuController
    {
        [SerializeField] private LanguageSettings languageSettings;
        [SerializeField] private VisualQualitySettings visualQualitySettings;
        [SerializeField] private GameObject waitForRequestObj;

        [SerializeField] private Transform thirdPartyLegalInfoMenuRoot;

        private DocSelectMenuController docSelectMenuControllerMenuController;
        private LobbySettingMenuView lobbySettingMenuViewMenuView;

        protected override void SetMenuView(MenuView view)
        {
            lobbySettingMenuViewMenuView = view as LobbySettingMenuView;
        }

        protected override void CreateMenuModel()
        {
            //do nothing
        }

        private void OnEnable()
        {
            // Paired with StopListeningEvent in OnDisable, so the back-click handler is active
            // only while this menu is enabled.
            CommonComponent.EventBus.StartListeningEvent<Events.UI.LoginSettingBackBtnClickEvent>(On2DUISettingBackBtnClick);
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(this.gameObject.name));
            lobbySettingMenuViewMenuView.ChangeLanguage();
            languageSettings.SetInitLanguage();
            // Assigned rather than added, so enabling the menu again replaces the handler instead
            // of stacking copies.
            languageSettings.LanguageSelectedCallback = OnLanguageChanged;
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.UI.LoginSettingBackBtnClickEvent>(On2DUISettingBackBtnClick);
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(this.gameObject.name));
        }

        public void OnBackBtnClicked()
        {
            // Sends the selection event and the close notice before closing the menu.
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuItemSelectEvent());
            CommonComponent.EventBus.TriggerEvent(new Events.UI.LobbySettingMenuCloseEvent());
            Close();
        }

        private void On2DUISettingBackBtnClick(Events.UI.LoginSettingBackBtnClickEvent nowEvent)
        {
            OnBackBtnClicked();
        }

        public void OnThirdPartyLegalInfoBtnClicked()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuItemSelectEvent());
            // The document menu is instantiated only once and kept for later clicks.
            if (null == docSelectMenuControllerMenuController)
            {
                GameObject DocSelectMenuObj = Object.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.docSelectMenu, thirdPartyLegalInfoMenuRoot);
                docSelectMenuControllerMenuController = DocSelectMenuObj.GetComponent<DocSelectMenuController>();
            }
            // If the prefab lacks a DocSelectMenuController, nothing is opened and the wait
            // indicator is never shown.
            if (docSelectMenuControllerMenuController != null)
            {
                waitForRequestObj.SetActive(true);
                // The wait indicator is hidden through DisableWaitForRequestObj once the document
                // menu's close completes.
                docSelectMenuControllerMenuController.CloseCompleteCallback += DisableWaitForRequestObj;
                docSelectMenuControllerMenuController.Open();

            }
        }
        private void DisableWaitForRequestObj()
        {
            Debug.Log("[LobbySettingMenuController] DisableWaitForRequestObj");
            waitForRequestObj.SetActive(false);
        }
        /// <summary>
        /// Refreshes this menu's texts and the visual-quality label, then broadcasts the new
        /// language code to other listeners.
        /// </summary>
        private void OnLanguageChanged(string languageCodeStr)
        {
            lobbySettingMenuViewMenuView.ChangeLanguage();
            visualQualitySettings.SetVisualQualityText();
            CommonComponent.EventBus.TriggerEvent(new Events.UI.LanguageChangeEvent(languageCodeStr));
        }
    }
}
