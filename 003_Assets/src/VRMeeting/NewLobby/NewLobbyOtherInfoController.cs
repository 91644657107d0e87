/*
 * Shows a warning icon in the lobby when the version manager reports that the server version is
 * not valid, and opens an update-notice dialog when that icon is clicked. The dialog is built from
 * a prefab and filled with localized text through UpdateText. Its confirm callback broadcasts a
 * close request for server-version overlays on every target.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    // For other miscellaneous info. Including:
    // 1. Version check
    public class NewLobbyOtherInfoController : NewLobbyBaseController
    {
        /// <summary>
        /// Set only in OnEnabled: active when IsServerVersionValid is false, inactive when it is
        /// true.
        /// </summary>
        [SerializeField] private GameObject versionWarningIcon;

        protected override void OnEnabled()
        {
            if (VRMeetingVersionControlManager.instance.IsServerVersionValid)
            {
                versionWarningIcon.SetActive(false);
            }
            else
            {
                versionWarningIcon.SetActive(true);
            }
        }

        protected override void OnDisabled()
        {
        }

        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
        }

        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
        }


        /// <summary>
        /// Click entry point for the warning icon; all of the dialog work happens in
        /// OpenVersionValidationMenu.
        /// </summary>
        public void OnVersionWarningIconClicked()
        {
            OpenVersionValidationMenu();
        }

        private void OpenVersionValidationMenu()
        {
            // The local starts as null, so each call instantiates a new board from the
            // version-check prefab. The board is placed at the shared lobby menu position and
            // angle and scaled five times.
            NewLobbyVersionCheckDialogController commongeDialogController = null;
            if (null == commongeDialogController)
            {
                GameObject versionCheckDialogObj = Instantiate(VRMeetingPrefabManager.instance.LobbyPrefab.NewLobbyMenuPrefabsCategory.versionCheckBoard);
                versionCheckDialogObj.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                versionCheckDialogObj.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                versionCheckDialogObj.transform.localScale = Vector3.one * 5f;
                commongeDialogController = versionCheckDialogObj.GetComponent<NewLobbyVersionCheckDialogController>();
            }
            // Both branches pass the same title, message and OK text. Only the non-headset branch
            // passes a link line as the third argument; the headset branch passes null there.
            if (NewLobbyUtils.IsAIOHeadsetDevice())
            {
                commongeDialogController.InitCommonDialog(UpdateText("STRING_MessageMenu_VersionCheck_Title_NonBlock", "New update available"),
                   UpdateText("STRING_MessageMenu_VersionCheck_Content_NonBlock_VR", "VR Content"),
                   null,
                   UpdateText("STRING_MessageMenu_Btn_OK", "OK"),
                   null, null, OnConfirmBtnClicked);
            }
            else
            {
                commongeDialogController.InitCommonDialog(UpdateText("STRING_MessageMenu_VersionCheck_Title_NonBlock", "New update available"),
                   UpdateText("STRING_MessageMenu_VersionCheck_Content_NonBlock_VR", "VR Content"),
                   UpdateText("STRING_Viewer_VersionCheck_Link1_VR", "Open Sync website on desktop"),
                   UpdateText("STRING_MessageMenu_Btn_OK", "OK"),
                   null, null, OnConfirmBtnClicked);
            }
        }

        private void OnConfirmBtnClicked(bool dontShowAgain)
        {
            // Asks every overlay target to close the server-version check display.
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion,
                VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
        }


        #region Language

        /// <summary>
        /// Returns the localized value for the key, or defaultText when the lookup gives null or an
        /// empty string. For example, a missing "STRING_MessageMenu_Btn_OK" entry gives "OK".
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            var localizedText = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(localizedText))
            {
                return defaultText;
            }
            return localizedText;
        }

        #endregion


    }
}
