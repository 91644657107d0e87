/*
 * Controls the custom-avatar screens shown while waiting for login. These are a looks-avatar
 * prompt, an app promotion panel with store buttons, an avatar highlight with a loading icon, a
 * loading panel with a progress slider, and a panel for when no custom avatar exists.
 * OnLanguageChange writes localized text into their labels. The other public methods toggle the
 * store buttons, drive the slider, and show or report the loading icon. Unassigned fields are
 * skipped throughout.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class WaitLoginStateCanvasCustomAvatarView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI lookAvatarTitleText;
        [SerializeField] private TextMeshProUGUI lookAvatarContinueButtonText;
        [SerializeField] private TextMeshProUGUI promotePanelTitleText;
        [SerializeField] private TextMeshProUGUI promotePanelContentText;
        [SerializeField] private TextMeshProUGUI promoteDoneButtonText;
        [SerializeField] private TextMeshProUGUI promoteMaybeLaterButtonText;
        /// <summary>
        /// Store buttons for the promote panel, toggled by platform in SetPromoteButtonVisible.
        /// </summary>
        [SerializeField] private GameObject promoteGooglePlayButton;
        [SerializeField] private GameObject promoteAppleStoreButton;
        [SerializeField] private GameObject promoteAndroidApkButton;
        [SerializeField] private TextMeshProUGUI avatarHighlightTitleText;
        [SerializeField] private TextMeshProUGUI avatarHighlightContinueButtonText;
        [SerializeField] private TextMeshProUGUI avatarHighlightRefreshButtonText;
        [SerializeField] private GameObject avatarHighlightLoadingObject;
        [SerializeField] private TextMeshProUGUI avatarLoadingTitleText;
        [SerializeField] private TextMeshProUGUI avatarLoadingContentText;
        /// <summary>
        /// Progress bar of the avatar loading panel, set by SetLoadingSliderValue.
        /// </summary>
        [SerializeField] private Slider avatarLoadingSlider;
        [SerializeField] private TextMeshProUGUI messagePanelTitleText;
        [SerializeField] private TextMeshProUGUI messagePanelContentText;
        [SerializeField] private TextMeshProUGUI messagePanelCreateOneButtonText;
        [SerializeField] private TextMeshProUGUI messagePanelSelectPresetButtonText;


        private void Awake()
        {
        }

        /// <summary>
        /// Each label gets the text for its key, except the avatar highlight title, which is
        /// cleared rather than looked up.
        /// </summary>
        public void OnLanguageChange()
        {
            UpdateTextByLocalization(lookAvatarTitleText, "STRING_Viewer_CustomAvatar_LooksAvatar_Title");
            UpdateTextByLocalization(lookAvatarContinueButtonText, "STRING_Viewer_CustomAvatar_LooksAvatar_ContinueButton");
            UpdateTextByLocalization(promotePanelTitleText, "STRING_Viewer_CustomAvatar_Promote_Title");
            UpdateTextByLocalization(promotePanelContentText, "STRING_Viewer_CustomAvatar_Promote_Content");
            UpdateTextByLocalization(promoteDoneButtonText, "STRING_Viewer_CustomAvatar_Promote_DoneButton");
            UpdateTextByLocalization(promoteMaybeLaterButtonText, "STRING_Viewer_CustomAvatar_Promote_MaybeLaterButton");
            SetText(avatarHighlightTitleText, "");
            UpdateTextByLocalization(avatarHighlightContinueButtonText, "STRING_Viewer_CustomAvatar_Highlight_ContinueButton");
            UpdateTextByLocalization(avatarHighlightRefreshButtonText, "STRING_Viewer_CustomAvatar_Highlight_RefreshButton");
            UpdateTextByLocalization(avatarLoadingTitleText, "STRING_Viewer_CustomAvatar_Loading_Title");
            UpdateTextByLocalization(avatarLoadingContentText, "STRING_Viewer_CustomAvatar_Loading_Content");
            UpdateTextByLocalization(messagePanelTitleText, "STRING_Viewer_CustomAvatar_NoCustomAvatar_Title");
            UpdateTextByLocalization(messagePanelContentText, "STRING_Viewer_CustomAvatar_NoCustomAvatar_Content");
            UpdateTextByLocalization(messagePanelCreateOneButtonText, "STRING_Viewer_CustomAvatar_NoCustomAvatar_CreateOneButton");
            UpdateTextByLocalization(messagePanelSelectPresetButtonText, "STRING_Viewer_CustomAvatar_NoCustomAvatar_SelectPresetButton");
        }

        /// <summary>
        /// True shows the Google Play and APK buttons and hides the Apple store one; false shows
        /// only the Apple store button.
        /// </summary>
        public void SetPromoteButtonVisible(bool isAndroid)
        {
            SetGameObjectActive(promoteGooglePlayButton, isAndroid);
            SetGameObjectActive(promoteAppleStoreButton, !isAndroid);
            SetGameObjectActive(promoteAndroidApkButton, isAndroid);
        }

        /// <summary>
        /// The value is passed straight to the slider, which clamps it to its own minimum and
        /// maximum.
        /// </summary>
        public void SetLoadingSliderValue(float value)
        {
            if (avatarLoadingSlider != null)
            {
                avatarLoadingSlider.value = value;
            }
        }

        /// <summary>
        /// Only calls SetActive when the icon's state differs; null is ignored.
        /// </summary>
        public void SetAvatarHighlightLoadingVisible(bool value)
        {
            if (avatarHighlightLoadingObject != null && avatarHighlightLoadingObject.activeSelf != value)
            {
                avatarHighlightLoadingObject.SetActive(value);
            }
        }

        /// <summary>
        /// Reports false when the icon is unassigned, so callers can poll it without a null check.
        /// </summary>
        public bool IsAvatarHighlightLoadingIconVisible()
        {
            if (avatarHighlightLoadingObject == null)
            {
                return false;
            }
            return avatarHighlightLoadingObject.activeSelf;
        }

        /// <summary>
        /// Leaves the label's current text untouched when LanguageManager.Instance or the label is
        /// null, so a language change that arrives before the manager exists has no effect.
        /// </summary>
        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey)
        {
            if (LanguageManager.Instance == null || textPro == null)
            {
                return;
            }
            // The interpolated string equals the key itself.
            SetText(textPro, LanguageManager.Instance.GetTextValue($"{localizationKey}"));
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        /// <summary>
        /// Calls SetActive only when the state changes; null objects are skipped.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }
    }
}
