using SmartLocalization;
using TMPro;
using UnityEngine;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Confirm message menu that also shows the result of the facial tracking check (eye and lip tracking).
    /// </summary>
    public class SRanipalConfirmMessageMenuController : CommonConfirmMessageMenuController
    {
        [SerializeField] private TextMeshProUGUI eyeLabelText = null;
        [SerializeField] private TextMeshProUGUI lipLabelText = null;
        [SerializeField] private TextMeshProUGUI eyeResultText = null;
        [SerializeField] private TextMeshProUGUI lipResultText = null;

        /// <summary>
        /// A null label field is skipped, so prefabs may leave any of the four texts unassigned.
        /// </summary>
        public void SetEyeLabelText(string localizationKey)
        {
            if (eyeLabelText != null)
            {
                eyeLabelText.text = LanguageManager.Instance.GetTextValue(localizationKey);
            }
        }

        public void SetLipLabelText(string localizationKey)
        {
            if (lipLabelText != null)
            {
                lipLabelText.text = LanguageManager.Instance.GetTextValue(localizationKey);
            }
        }

        /// <summary>
        /// Shows each tracking's current status with the given keys: working, failed (error) or not detected (not supported).
        /// </summary>
        public void SetTrackingResultText(string workingKey, string failedKey, string notDetectedKey)
        {
            if (eyeResultText != null)
            {
                eyeResultText.text = LanguageManager.Instance.GetTextValue(
                    GetResultKey(SRanipal_Eye_Framework.Status == SRanipal_Eye_Framework.FrameworkStatus.WORKING,
                                 SRanipal_Eye_Framework.Status == SRanipal_Eye_Framework.FrameworkStatus.NOT_SUPPORT,
                                 workingKey, failedKey, notDetectedKey));
            }

            if (lipResultText != null)
            {
                lipResultText.text = LanguageManager.Instance.GetTextValue(
                    GetResultKey(SRanipal_Lip_Framework.Status == SRanipal_Lip_Framework.FrameworkStatus.WORKING,
                                 SRanipal_Lip_Framework.Status == SRanipal_Lip_Framework.FrameworkStatus.NOT_SUPPORT,
                                 workingKey, failedKey, notDetectedKey));
            }
        }

        /// <summary>
        /// WORKING takes priority. Otherwise NOT_SUPPORT maps to notDetectedKey, and every other
        /// status maps to failedKey; for example, a framework that stopped after an error shows
        /// failedKey.
        /// </summary>
        private static string GetResultKey(bool isWorking, bool isNotSupported, string workingKey, string failedKey, string notDetectedKey)
        {
            if (isWorking)
            {
                return workingKey;
            }
            return isNotSupported ? notDetectedKey : failedKey;
        }
    }
}
