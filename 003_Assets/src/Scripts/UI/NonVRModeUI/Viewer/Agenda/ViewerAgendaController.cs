using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // Agenda list of the viewer login page: the rooms of the day, a join button and an error line.
    public class ViewerAgendaController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Button joinButton;
        [SerializeField] private Button refreshButton;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private TextMeshProUGUI errorMessageText;
        [SerializeField] private GameObject loadingIcon;
        [SerializeField] private ToggleGroup itemToggleGroup;

        // roomId, roomCode, roomTitle, roomToken, sceneKey
        public Action<string, string, string, string, string> clickCallback;
        public Action refreshCallback;

        private bool isDetailMode = false;
        private bool isAgendaRetrieved = false;

        public bool IsAgendaRetrieved => isAgendaRetrieved;

        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsUiVisible()
        {
            return uiRoot != null && uiRoot.activeSelf;
        }

        public void RetrieveAgendaDataAndDisplay()
        {
            Debug.Log("[ViewerAgendaController::RetrieveAgendaDataAndDisplay]");
            DisplayErrorMessage("");
            ResetItemsDisplayMode();
            isAgendaRetrieved = true;
            SetGameObjectActive(loadingIcon, false);
            refreshCallback?.Invoke();
        }

        public void ReloadAgendaRoomInfo()
        {
            Debug.Log("[ViewerAgendaController::ReloadAgendaRoomInfo]");
            isAgendaRetrieved = false;
            SetGameObjectActive(loadingIcon, true);
            RetrieveAgendaDataAndDisplay();
        }

        public void OnRefreshAgendaButtonClick()
        {
            Debug.Log("[ViewerAgendaController::OnRefreshAgendaButtonClick]");
            ReloadAgendaRoomInfo();
        }

        public void OnRoomItemClick(string roomId, string roomCode, string roomTitle, string roomToken, string sceneKey)
        {
            Debug.Log("[ViewerAgendaController::OnRoomItemClick]");
            clickCallback?.Invoke(roomId, roomCode, roomTitle, roomToken, sceneKey);
        }

        public void SetJoinButtonInteractable(bool value)
        {
            if (joinButton != null)
                joinButton.interactable = value;
        }

        public void DisplayErrorMessage(string message)
        {
            if (errorMessageText != null)
            {
                errorMessageText.text = message;
                SetGameObjectActive(errorMessageText.gameObject, !string.IsNullOrEmpty(message));
            }
        }

        public void ResetItemsDisplayMode()
        {
            isDetailMode = false;
            if (itemToggleGroup != null)
                itemToggleGroup.SetAllTogglesOff();
        }

        public void OnLanguageChange()
        {
            if (titleText != null && !string.IsNullOrEmpty(titleTextKey))
                titleText.text = LanguageManager.Instance.GetTextValue(titleTextKey);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
