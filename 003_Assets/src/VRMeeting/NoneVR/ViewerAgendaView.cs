/*
 * Drives the viewer agenda screen, which exists as one default layout plus a portrait and a
 * landscape copy. Each public setter checks VRMeeting2DMenuManager.UiPlatform. On Ipad it writes
 * the same state to both the portrait and landscape widgets so the two orientation copies stay in
 * step; otherwise it writes only the default widget. OnLanguageChange is the exception and
 * refreshes every copy whatever the platform, and the loading circle has only one instance. Any
 * field may be left unassigned in the Inspector, because the private helpers skip null targets
 * instead of throwing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Keeps no state of its own beyond Inspector references. Current visibility and text live on
    /// the Unity objects themselves, and the only read-back, IsLoadingCirclVisible, queries the
    /// GameObject directly.
    /// </summary>
    public class ViewerAgendaView : MenuView
    {
        /// <summary>
        /// Default layout widgets, used when the platform is not Ipad. The title and no-agenda
        /// texts are written only by OnLanguageChange; the error text is written by callers through
        /// SetErrorMessageText.
        /// </summary>
        [SerializeField] private TextMeshProUGUI agendaTitleText = null;
        [SerializeField] private TextMeshProUGUI errorMsgText = null;
        [SerializeField] private GameObject loadingCircleObject = null;
        [SerializeField] private Button joinButton = null;
        [SerializeField] private Button toggleSwitchModeButton = null;
        [SerializeField] private TextMeshProUGUI joinButtonText = null;
        [SerializeField] private GameObject noAgendaPanel = null;
        [SerializeField] private TextMeshProUGUI noAgendaTitleText = null;
        [SerializeField] private TextMeshProUGUI noAgendaContentText = null;
        
        /// <summary>
        /// Portrait copy of the same widgets. On Ipad every setter writes here and to the landscape
        /// copy in the same call.
        /// </summary>
        [SerializeField] private TextMeshProUGUI portraitAgendaTitleText = null;
        [SerializeField] private TextMeshProUGUI portraitErrorMsgText = null;
        [SerializeField] private Button portraitJoinButton = null;
        [SerializeField] private Button portraitToggleSwitchModeButton = null;
        [SerializeField] private TextMeshProUGUI portraitJoinButtonText = null;
        [SerializeField] private GameObject portraitNoAgendaPanel = null;
        [SerializeField] private TextMeshProUGUI portraitNoAgendaTitleText = null;
        [SerializeField] private TextMeshProUGUI portraitNoAgendaContentText = null;

        /// <summary>
        /// Landscape copy, written alongside the portrait copy on Ipad so the two never hold
        /// different values.
        /// </summary>
        [SerializeField] private TextMeshProUGUI landscapeAgendaTitleText = null;
        [SerializeField] private TextMeshProUGUI landscapeErrorMsgText = null;
        [SerializeField] private Button landscapeJoinButton = null;
        [SerializeField] private Button landscapeToggleSwitchModeButton = null;
        [SerializeField] private TextMeshProUGUI landscapeJoinButtonText = null;
        [SerializeField] private GameObject landscapeNoAgendaPanel = null;
        [SerializeField] private TextMeshProUGUI landscapeNoAgendaTitleText = null;
        [SerializeField] private TextMeshProUGUI landscapeNoAgendaContentText = null;
        /// <summary>
        /// Reads four localization keys into all three layouts, including the copies the current
        /// platform does not use. Each layout shares the same keys for its title, join label and
        /// no-agenda texts. When LanguageManager.Instance is null nothing is changed, and each
        /// widget keeps its previous text.
        /// </summary>
        public void OnLanguageChange()
        {
            UpdateTextByLocalization(agendaTitleText, "STRING_LobbyUI_MeetingList_Agenda_Title");
            UpdateTextByLocalization(joinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");
            UpdateTextByLocalization(noAgendaTitleText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Title");
            UpdateTextByLocalization(noAgendaContentText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Content");

            UpdateTextByLocalization(portraitAgendaTitleText, "STRING_LobbyUI_MeetingList_Agenda_Title");
            UpdateTextByLocalization(portraitJoinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");
            UpdateTextByLocalization(portraitNoAgendaTitleText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Title");
            UpdateTextByLocalization(portraitNoAgendaContentText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Content");

            UpdateTextByLocalization(landscapeAgendaTitleText, "STRING_LobbyUI_MeetingList_Agenda_Title");
            UpdateTextByLocalization(landscapeJoinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");
            UpdateTextByLocalization(landscapeNoAgendaTitleText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Title");
            UpdateTextByLocalization(landscapeNoAgendaContentText, "STRING_Viewer_RoomLoginMenu_NoAgenda_Content");
        }
        /// <summary>
        /// Changes only whether the join button accepts clicks, without hiding it;
        /// SetJoinButtonVisible is the separate control for showing it. On Ipad both orientation
        /// copies change together so they cannot disagree.
        /// </summary>
        public void SetJoinButtonInteractable(bool value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetButtonInteractable(portraitJoinButton, value);
                SetButtonInteractable(landscapeJoinButton, value);
            } else {
                SetButtonInteractable(joinButton, value);
            }
        }
        /// <summary>
        /// Shows or hides the join button's GameObject. An inactive button cannot be clicked,
        /// whatever interactable flag SetJoinButtonInteractable has set.
        /// </summary>
        public void SetJoinButtonVisible(bool value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetButtonActive(portraitJoinButton, value);
                SetButtonActive(landscapeJoinButton, value);
            } else {
                SetButtonActive(joinButton, value);
            }
        }
        /// <summary>
        /// Uses the same platform split as the join button, but exposes only visibility for this
        /// button, never interactability.
        /// </summary>
        public void SetToggleSwitchModeButtonVisible(bool value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetButtonActive(portraitToggleSwitchModeButton, value);
                SetButtonActive(landscapeToggleSwitchModeButton, value);
            } else {
                SetButtonActive(toggleSwitchModeButton, value);
            }
        }
        /// <summary>
        /// Shows or hides the whole no-agenda panel. Its texts come from OnLanguageChange, not from
        /// this method.
        /// </summary>
        public void SetNoAgendaPanelVisible(bool value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetGameObjectActive(portraitNoAgendaPanel, value);
                SetGameObjectActive(landscapeNoAgendaPanel, value);
            } else {
                SetGameObjectActive(noAgendaPanel, value);
            }
        }
        /// <summary>
        /// Only replaces the text and leaves visibility alone. A hidden error text keeps the new
        /// value until SetErrorMessageVisible shows it.
        /// </summary>
        public void SetErrorMessageText(string value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetText(portraitErrorMsgText, value);
                SetText(landscapeErrorMsgText, value);
            } else {
                SetText(errorMsgText, value);
            }
        }

        /// <summary>
        /// Activates or deactivates the GameObject that hosts each error text, and skips the call
        /// when it is already in the requested state.
        /// </summary>
        public void SetErrorMessageVisible(bool value)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetTextActive(portraitErrorMsgText, value);
                SetTextActive(landscapeErrorMsgText, value);
            } else {
                SetTextActive(errorMsgText, value);
            }
        }

        /// <summary>
        /// A single loading indicator serves all layouts, so this method has no platform branch.
        /// SetActive is skipped when activeSelf already matches the requested value.
        /// </summary>
        public void SetLoadingCircleVisible(bool value)
        {
            if (loadingCircleObject != null && loadingCircleObject.activeSelf != value)
            {
                loadingCircleObject.SetActive(value);
            }
        }
        /// <summary>
        /// Reports the indicator's own activeSelf flag, not whether it is actually visible in the
        /// hierarchy, so the result stays true under an inactive parent. An unassigned indicator
        /// counts as not visible.
        /// </summary>
        public bool IsLoadingCirclVisible()
        {
            if (loadingCircleObject != null)
            {
                return loadingCircleObject.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Looks up localizationKey through LanguageManager.Instance and writes the result straight
        /// into the text. It returns early when either the manager or the target is missing.
        /// </summary>
        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey)
        {
            if (LanguageManager.Instance == null || textPro == null) return;
            textPro.text = LanguageManager.Instance.GetTextValue(localizationKey);
        }

        /// <summary>
        /// Null-tolerant activation that calls SetActive only when activeSelf differs from value.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
        /// <summary>
        /// Null-tolerant setter for Button.interactable that leaves the GameObject's active state
        /// alone.
        /// </summary>
        private void SetButtonInteractable(Button theButton, bool value)
        {
            if (theButton != null)
            {
                theButton.interactable = value;
            }
        }
        /// <summary>
        /// Checks the Button reference itself, then hides or shows its whole GameObject through
        /// SetGameObjectActive.
        /// </summary>
        private void SetButtonActive(Button theButton, bool value)
        {
            if (theButton != null)
            {
                SetGameObjectActive(theButton.gameObject, value);
            }
        }
        /// <summary>
        /// Applies the same change-only activation as SetGameObjectActive to the GameObject that
        /// hosts the text component.
        /// </summary>
        private void SetTextActive(TextMeshProUGUI textPro, bool value)
        {
            if (textPro != null && textPro.gameObject.activeSelf != value)
            {
                textPro.gameObject.SetActive(value);
            }
        }
        /// <summary>
        /// Writes through TMP SetText and skips a null target.
        /// </summary>
        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
