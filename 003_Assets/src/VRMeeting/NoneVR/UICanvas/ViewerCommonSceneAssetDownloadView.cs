using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.NewLobby;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode scene download panel: the progress (in percent) as a bar and a text.
    /// </summary>
    public class ViewerCommonSceneAssetDownloadView : MenuView
    {
        [SerializeField]
        private SmartLocalizationTextHelper.SmartLocalizationData[] localizedTexts = new SmartLocalizationTextHelper.SmartLocalizationData[0];

        [SerializeField]
        private Slider progressSlider = null;

        [SerializeField]
        private Image progressFillImage = null;

        [SerializeField]
        private TextMeshProUGUI progressText = null;

        public void ChangeLanguage()
        {
            if (LanguageManager.Instance == null || localizedTexts == null)
            {
                return;
            }
            foreach (var data in localizedTexts)
            {
                if (data != null && data.textMesh != null && !string.IsNullOrEmpty(data.key))
                {
                    data.textMesh.text = LanguageManager.Instance.GetTextValue(data.key);
                }
            }
        }

        /// <summary> Shows the download progress, value in percent (0 - 100). </summary>
        public void SetProgressValue(int value)
        {
            // Out-of-range values are clamped: 130 shows as 100% and -5 as 0%.
            int percent = Mathf.Clamp(value, 0, 100);
            if (progressSlider != null)
            {
                // The bar takes a 0 to 1 fraction, so 45 becomes 0.45. That matches the slider
                // only when its range is 0 to 1.
                progressSlider.value = percent / 100f;
            }
            if (progressFillImage != null)
            {
                progressFillImage.fillAmount = percent / 100f;
            }
            if (progressText != null)
            {
                // The text shows the clamped whole percent, e.g. "45%".
                progressText.text = percent + "%";
            }
        }
    }
}
