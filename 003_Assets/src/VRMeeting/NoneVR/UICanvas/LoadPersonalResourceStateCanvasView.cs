using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the personal resource loading step. It shows the business legal agreement and the
    /// app usage tracking consent.
    /// </summary>
    public class LoadPersonalResourceStateCanvasView : MenuView
    {
        // Business legal agreement.
        [SerializeField] private GameObject altatroBusinessLegalUiRoot = null;
        [SerializeField] private Toggle altatroBusinessReadedToggle = null;
        [SerializeField] private Button altatroBusinessAgreeButton = null;

        // App usage tracking consent.
        [SerializeField] private GameObject appUsageUiRoot = null;
        [SerializeField] private Toggle appUsageTrackingTurnOnToggle = null;

        [SerializeField] private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        /// <summary>
        /// Paired by index with labelTexts, and the shorter array sets the count. With 5 texts and
        /// 3 keys, only the first 3 texts are updated.
        /// </summary>
        [SerializeField] private string[] labelTextKeys = new string[0];

        public void OnLanguageChange()
        {
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                // Null texts and empty keys are skipped, so those labels keep their current text.
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }

        public void SetAltatroBusinessLegalUiRootVisible(bool value)
        {
            SetGameObjectActive(altatroBusinessLegalUiRoot, value);
        }

        public void SetAltatroBusinessReadedToggleVisible(bool value)
        {
            if (altatroBusinessReadedToggle != null)
            {
                SetGameObjectActive(altatroBusinessReadedToggle.gameObject, value);
            }
        }

        /// <summary>
        /// Sets the toggle without firing onValueChanged, so restoring a stored state does not run
        /// the toggle's handlers.
        /// </summary>
        public void SetAltatroBusinessReadedToggleValueWithoutNotify(bool value)
        {
            if (altatroBusinessReadedToggle != null)
            {
                altatroBusinessReadedToggle.SetIsOnWithoutNotify(value);
            }
        }

        public void SetAltatroBusinessAgreeButtonInteractable(bool value)
        {
            if (altatroBusinessAgreeButton != null)
            {
                altatroBusinessAgreeButton.interactable = value;
            }
        }

        /// <summary>
        /// Returns false when no button is assigned.
        /// </summary>
        public bool IsAltatroBusinessAgreeButtonInteractable()
        {
            return altatroBusinessAgreeButton != null && altatroBusinessAgreeButton.interactable;
        }

        public void SetAppUsageUiRootVisible(bool value)
        {
            SetGameObjectActive(appUsageUiRoot, value);
        }

        public void SetAppUsageTrackingTurnOnToggleValueWithoutNotify(bool value)
        {
            if (appUsageTrackingTurnOnToggle != null)
            {
                appUsageTrackingTurnOnToggle.SetIsOnWithoutNotify(value);
            }
        }

        /// <summary>
        /// An unassigned toggle reads as off.
        /// </summary>
        public bool GetAppUsageTrackingToggleValue()
        {
            return appUsageTrackingTurnOnToggle != null && appUsageTrackingTurnOnToggle.isOn;
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // SetActive is called only when the state actually changes.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
