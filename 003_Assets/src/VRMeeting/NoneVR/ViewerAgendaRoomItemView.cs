using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    // One meeting of the viewer agenda: date, title, room id and codes, its icons, and the download of its scene.
    public class ViewerAgendaRoomItemView : MenuView
    {
        [SerializeField] private TextMeshProUGUI dateText = null;
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI roomIdText = null;
        [SerializeField] private TextMeshProUGUI hostCodeText = null;
        [SerializeField] private TextMeshProUGUI guestCodeText = null;
        [SerializeField] private TextMeshProUGUI inMeetingText = null;
        [SerializeField] private string inMeetingTextKey = "";
        [SerializeField] private GameObject detailRoot = null;
        [SerializeField] private GameObject hostInfoRoot = null;
        [SerializeField] private GameObject recurrentIcon = null;
        [SerializeField] private GameObject inMeetingIcon = null;
        [SerializeField] private GameObject sceneDownloadPanel = null;
        [SerializeField] private GameObject waitingDownloadRoot = null;
        [SerializeField] private Image sceneDownloadProgressBar = null;
        [SerializeField] private TextMeshProUGUI sceneDownloadProgressText = null;

        /// <summary>
        /// This is true only when the panel object itself is active; a parent's state is ignored.
        /// </summary>
        public bool IsDownloadPanelVisible => sceneDownloadPanel != null && sceneDownloadPanel.activeSelf;

        public void OnLanguageChange()
        {
            // Nothing changes when the label, its key or the LanguageManager instance is missing.
            if (inMeetingText != null && !string.IsNullOrEmpty(inMeetingTextKey) && LanguageManager.Instance != null)
            {
                SetText(inMeetingText, LanguageManager.Instance.GetTextValue(inMeetingTextKey));
            }
        }

        public void UpdateInfo(string date, string title, string roomId, string hostCode, string guestCode)
        {
            SetText(dateText, date);
            SetText(titleText, title);
            SetText(roomIdText, roomId);
            SetText(hostCodeText, hostCode);
            SetText(guestCodeText, guestCode);
        }

        public void SetDisplayMode(bool isDetailMode, bool isDisplayHostInfo)
        {
            SetGameObjectActive(detailRoot, isDetailMode);
            // Host info is shown only in detail mode, whatever isDisplayHostInfo says.
            SetGameObjectActive(hostInfoRoot, isDetailMode && isDisplayHostInfo);
        }

        public void SetRecurrentIconVisible(bool value)
        {
            SetGameObjectActive(recurrentIcon, value);
        }

        public void SetInMeetingIconVisible(bool value)
        {
            SetGameObjectActive(inMeetingIcon, value);
        }

        public void SetSceneDownloadPanelActive(bool value)
        {
            SetGameObjectActive(sceneDownloadPanel, value);
        }

        public void SetWaitingDownloadVisible(bool value)
        {
            SetGameObjectActive(waitingDownloadRoot, value);
        }

        public void SetSceneDownloadProgress(float progress)
        {
            // Progress is clamped to [0, 1] before use. For example, 0.456 gives fill 0.456 and
            // the text "46%", and 1.3 gives "100%".
            float value = Mathf.Clamp01(progress);
            if (sceneDownloadProgressBar != null)
            {
                sceneDownloadProgressBar.fillAmount = value;
            }
            SetText(sceneDownloadProgressText, Mathf.RoundToInt(value * 100f) + "%");
        }

        /// <summary>
        /// A missing label is skipped, so the other fields still update.
        /// </summary>
        private void SetText(TextMeshProUGUI textUi, string value)
        {
            if (textUi != null)
            {
                textUi.SetText(value);
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // SetActive is skipped when the object is already in the requested state.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
