/*
 * Controls a mode-selection screen built from two roots: an old-version root with plain labels,
 * and a second root with a VR toggle, a viewer toggle and a confirm button. SetUiVisible only ever
 * shows the second root. Callers read the chosen mode back from the toggle states and set the
 * confirm button's interactable state from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SelectVRNonVRModeStateCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private GameObject oldVersionUiRoot = default;
        [SerializeField] private GameObject viverseUiRoot = default;

        [SerializeField] private TextMeshProUGUI selectModeText = default;
        [SerializeField] private TextMeshProUGUI vrModeText = default;
        [SerializeField] private TextMeshProUGUI nonVRModeText = default;

        [SerializeField] private TextMeshProUGUI viverseSelectModeText = default;
        [SerializeField] private TextMeshProUGUI viverseVRModeText = default;
        [SerializeField] private TextMeshProUGUI viverseNonVRModeText = default;
        [SerializeField] private TextMeshProUGUI viverseConfirmButtonText = default;

        [SerializeField] private Toggle viverseVRModeToggle = default;
        [SerializeField] private Toggle viverseNonVRModeToggle = default;
        [SerializeField] private Button viverseConfirmButton = default;

        [SerializeField] private RectTransform vrModeRect;
        [SerializeField] private RectTransform nonVRModeRect;

        /// <summary>
        /// The old-version root is hidden on every call, even when value is true, so only the
        /// second root can become visible.
        /// </summary>
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(oldVersionUiRoot, false);
            SetGameObjectActive(viverseUiRoot, value);
        }

        /// <summary>
        /// Old-version labels are assigned directly and upper-cased. The second root's labels go
        /// through the null-checked SetText and keep the localized casing.
        /// </summary>
        public void ChangeLanguage()
        {
            selectModeText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Title").ToUpper();
            vrModeText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Btn_VrMode").ToUpper();
            nonVRModeText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Btn_ViewerMode").ToUpper();

            SetText(viverseSelectModeText, LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Title"));
            SetText(viverseVRModeText, LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Btn_VrMode"));
            SetText(viverseNonVRModeText, LanguageManager.Instance.GetTextValue("STRING_Viewer_ModeSelection_Btn_ViewerMode"));
            SetText(viverseConfirmButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Btn_Confirm"));
        }

        /// <summary>
        /// SetIsOnWithoutNotify clears both toggles without raising their onValueChanged events, so
        /// listeners don't see the reset as a user choice.
        /// </summary>
        public void ResetViverseToogleValue()
        {
            if (viverseVRModeToggle != null)
            {
                viverseVRModeToggle.SetIsOnWithoutNotify(false);
            }

            if (viverseNonVRModeToggle != null)
            {
                viverseNonVRModeToggle.SetIsOnWithoutNotify(false);
            }
        }

        /// <summary>
        /// A missing toggle reads as off, so with neither toggle assigned both checks return false.
        /// </summary>
        public bool IsViewerModeToggleOn()
        {
            if (viverseNonVRModeToggle == null)
            {
                return false;
            }
            return viverseNonVRModeToggle.isOn;
        }

        public bool IsVrModeToggleOn()
        {
            if (viverseVRModeToggle == null)
            {
                return false;
            }

            return viverseVRModeToggle.isOn;
        }

        /// <summary>
        /// Assigns on every call without comparing to the current state; a null button is ignored.
        /// </summary>
        public void SetConfirmButtonInteractable(bool value)
        {
            if (viverseConfirmButton != null)
            {
                viverseConfirmButton.interactable = value;
            }
        }

        /// <summary>
        /// Avoids a redundant SetActive when the object already matches the requested state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
