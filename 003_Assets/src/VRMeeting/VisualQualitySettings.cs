/*
 * Lets the user pick Low, Mid or High visual quality, mapped to Unity QualitySettings levels 10,
 * 11 and 12. The pending choice lives in visualQuality and takes effect only when applied. The
 * in-world Apply button asks for confirmation through a confirm menu created on first use, then
 * sets the level and stops the application. The 2D login settings screen uses event bus events
 * instead: one sets the pending value, one applies it with no confirmation and no stop, and one
 * asks for the current level and gets a response event back.
 */
namespace VRMeeting
{
    using CommonComponent;
    using SmartLocalization;
    using TMPro;
    using UnityEngine;
    using VRMeeting.Menu;

    public class VisualQualitySettings : MonoBehaviour
    {
        private VisualQuality visualQuality;

        [SerializeField]
        private TMP_Text tmp_text;
        [SerializeField]
        private Transform confirmOrCancelMessageMenuRoot;
        [SerializeField]
        private GameObject waitForRequestObj;

        private CommonConfirmMessageMenuController confirmOrCancelMessageMenuController;

        /// <summary>
        /// Steps the pending value down and wraps, so Low goes to High; nothing is applied until
        /// confirmation.
        /// </summary>
        public void OnLeftButtonPress()
        {
            this.visualQuality -= 1;

            if (this.visualQuality < VisualQuality.Low)
            {
                this.visualQuality = VisualQuality.High;
            }

            this.SetVisualQualityText();
        }

        /// <summary>
        /// Steps the pending value up and wraps, so High goes to Low.
        /// </summary>
        public void OnRightButtonPress()
        {
            this.visualQuality += 1;

            if (this.visualQuality > VisualQuality.High)
            {
                this.visualQuality = VisualQuality.Low;
            }

            this.SetVisualQualityText();
        }

        /// <summary>
        /// The overlay goes up first and stays until confirm or cancel hides it. The menu is
        /// created once and reused, and its callbacks and message are set again each time.
        /// </summary>
        public void OnApplyButtonClicked()
        {
            waitForRequestObj.SetActive(true);

            if (this.confirmOrCancelMessageMenuController == null)
            {
                var confirmOrCancelMessageMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab, this.confirmOrCancelMessageMenuRoot);
                this.confirmOrCancelMessageMenuController = confirmOrCancelMessageMenu.GetComponent<CommonConfirmMessageMenuController>();
            }

            if (this.confirmOrCancelMessageMenuController != null)
            {
                this.confirmOrCancelMessageMenuController.SetConfirmedCallback(this.OnConfirmMenuConfirmed);
                this.confirmOrCancelMessageMenuController.SetCanceledCallback(this.OnConfirmMenuCancel);
                this.confirmOrCancelMessageMenuController.SetMessage("STRING_Setting_ConfirmMsg_VisualQuality");
                this.confirmOrCancelMessageMenuController.Open();
            }
        }

        /// <summary>
        /// Applies only if the pending value differs from the level in use; there is no
        /// confirmation and the application keeps running.
        /// </summary>
        private void UI2DOnApplyBtnClicked(Events.UI.LoginSettingApplyQualityBtnClickEvent nowEvent)
        {
            if (this.visualQuality != this.GetCurrentVisualQuality())
            {
                this.SetCurrentVisualQuality();
            }
        }

        public void OnConfirmMenuConfirmed()
        {
            this.confirmOrCancelMessageMenuController.Close();

            // If the user confirms without changing anything, the application is not stopped and
            // only the overlay is hidden.
            if (this.visualQuality != this.GetCurrentVisualQuality())
            {
                this.ApplyAndQuitCoroutine();
            }
            else
            {
                waitForRequestObj.SetActive(false);
            }
        }

        public void OnConfirmMenuCancel()
        {
            waitForRequestObj.SetActive(false);

            this.confirmOrCancelMessageMenuController.Close();
        }

        /// <summary>
        /// Runs in one go with no yield: the level is set and the application is stopped at once.
        /// </summary>
        private void ApplyAndQuitCoroutine()
        {
            this.SetCurrentVisualQuality();
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<Events.UI.LoginSettingApplyQualityBtnClickEvent>(this.UI2DOnApplyBtnClicked);
            EventBus.StartListeningEvent<Events.UI.LoginSettingSetQualityEvent>(this.OnUI2DOnSetQuality);
            EventBus.StartListeningEvent<Events.UI.LoginSettingGetQualityEvent>(this.OnUI2DOnGetQuality);

            // Discards any choice that was not applied before the component was disabled.
            this.visualQuality = this.GetCurrentVisualQuality();
            this.SetVisualQualityText();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<Events.UI.LoginSettingApplyQualityBtnClickEvent>(this.UI2DOnApplyBtnClicked);
            EventBus.StopListeningEvent<Events.UI.LoginSettingSetQualityEvent>(this.OnUI2DOnSetQuality);
            EventBus.StopListeningEvent<Events.UI.LoginSettingGetQualityEvent>(this.OnUI2DOnGetQuality);
        }

        private void SetCurrentVisualQuality()
        {
            switch (this.visualQuality)
            {
                case VisualQuality.Low:
                    // The second argument also applies changes Unity counts as expensive, such as
                    // anti-aliasing.
                    QualitySettings.SetQualityLevel(10, true);
                    break;
                case VisualQuality.Mid:
                    QualitySettings.SetQualityLevel(11, true);
                    break;
                case VisualQuality.High:
                    QualitySettings.SetQualityLevel(12, true);
                    break;
                default:
                    Debug.LogError(string.Format("VisualQuality {0}is unexpected", this.visualQuality.ToString()));
                    break;
            }

            // Sent even from the default branch, so listeners receive the pending value whether or
            // not a level was set.
            EventBus.TriggerEvent(new Events.UI.LoginSettingGetQualityResponseEvent(this.visualQuality));
        }

        private void OnUI2DOnSetQuality(Events.UI.LoginSettingSetQualityEvent nowEvent)
        {
            this.visualQuality = nowEvent.quality;
        }

        /// <summary>
        /// Any other level, for example 0, logs an error and reads as Mid. With such a level
        /// active, the UI shows Mid, and applying with Mid pending counts as no change.
        /// </summary>
        private VisualQuality GetCurrentVisualQuality()
        {
            int QualityLevel = QualitySettings.GetQualityLevel();
            if(QualityLevel == 10)
            {
                return VisualQuality.Low;
            }
            else if (QualityLevel == 11)
            {
                return VisualQuality.Mid;
            }
            else if (QualityLevel == 12)
            {
                return VisualQuality.High;
            }

            Debug.LogError(string.Format("VisualQuality {0}is unexpected", QualityLevel.ToString()));
            return VisualQuality.Mid;
        }

        private void OnUI2DOnGetQuality(Events.UI.LoginSettingGetQualityEvent nowEvent)
        {
            EventBus.TriggerEvent(new Events.UI.LoginSettingGetQualityResponseEvent(this.GetCurrentVisualQuality()));
        }

        /// <summary>
        /// The text comes from the currently loaded language and is set only when the pending value
        /// changes or on enable.
        /// </summary>
        public void SetVisualQualityText()
        {
            switch (this.visualQuality)
            {
                case VisualQuality.Low:
                    this.tmp_text.text = LanguageManager.Instance.GetTextValue("STRING_Setting_VisualQuality_Low");
                    break;
                case VisualQuality.Mid:
                    this.tmp_text.text = LanguageManager.Instance.GetTextValue("STRING_Setting_VisualQuality_Mid");
                    break;
                case VisualQuality.High:
                    this.tmp_text.text = LanguageManager.Instance.GetTextValue("STRING_Setting_VisualQuality_High");
                    break;
                default:
                    Debug.LogError(string.Format("VisualQuality {0}is unexpected", this.visualQuality.ToString()));
                    break;
            }
        }
    }
}
