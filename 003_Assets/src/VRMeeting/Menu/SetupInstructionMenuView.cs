/*
 * Drives a three-step setup panel that shows one step object at a time. In step 2 it runs a
 * cloud-access check display made of a status line, a loading circle and two buttons.
 * ChangeLanguage fills the visible labels and caches the five status strings that the check
 * methods display later. The status strings stay null until ChangeLanguage runs, so it should run
 * before SetChecking or any result setter. While a check runs, a coroutine swaps the checking
 * message for an almost-there message after three seconds unless a result arrives first.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;
using System.Collections;

namespace VRMeeting.Menu
{
    public class SetupInstructionMenuView : MenuView
    {
        [SerializeField]
        private GameObject step1Object;

        [SerializeField]
        private GameObject step2Object;

        [SerializeField]
        private GameObject step3Object;

        [SerializeField]
        private GameObject loadingCircle;

        [SerializeField]
        private GameObject checkAgainButton;

        [SerializeField]
        private GameObject notRightNowButton;

        [SerializeField]
        private TextMeshPro step1TitleText;

        [SerializeField]
        private TextMeshPro step1SubTitleText;

        [SerializeField]
        private TextMeshPro step1LinkText;

        [SerializeField]
        private TextMeshPro step1CreateText;

        [SerializeField]
        private TextMeshPro step1CheckButtonText;

        [SerializeField]
        private TextMeshPro step2TitleText;

        [SerializeField]
        private TextMeshPro step2StatusText;

        [SerializeField]
        private TextMeshPro step2LinkText;

        [SerializeField]
        private TextMeshPro step2Item1Text;

        [SerializeField]
        private TextMeshPro step2Item2Text;

        [SerializeField]
        private TextMeshPro step2Item3Text;

        [SerializeField]
        private TextMeshPro step2SkipButtonText;

        [SerializeField]
        private TextMeshPro step2CheckAgainButtonText;

        [SerializeField]
        private TextMeshPro step2InfoText;

        [SerializeField]
        private TextMeshPro step3TitleText;

        [SerializeField]
        private TextMeshPro step3SubTitleText;

        [SerializeField]
        private TextMeshPro step3LinkText;

        /// <summary>
        /// These are cached localized status strings, written only by ChangeLanguage and read by
        /// the check and result methods.
        /// </summary>
        private string step2AccessCloudAlmostThere;
        private string step2AccessCloudChecking;
        private string step2AccessCloudFalse;
        private string step2AccessCloudNetworkError;
        private string step2AccessCloudTrue;

        /// <summary>
        /// Holds the pending timer coroutine so that a new check or a result can stop it. It is
        /// null when no timer is pending.
        /// </summary>
        IEnumerator setCheckingMessageCoroutine = null;

        #region
        /// <summary>
        /// Each of the three step setters activates exactly one step object and deactivates the
        /// other two.
        /// </summary>
        public void SetToStep1View()
        {
            step1Object.SetActive(true);
            step2Object.SetActive(false);
            step3Object.SetActive(false);
        }

        public void SetToStep2View()
        {
            step1Object.SetActive(false);
            step2Object.SetActive(true);
            step3Object.SetActive(false);
        }

        public void SetToStep3View()
        {
            step1Object.SetActive(false);
            step2Object.SetActive(false);
            step3Object.SetActive(true);
        }

        /// <summary>
        /// The null check lets the status label be left unassigned. Unity's overloaded null
        /// comparison also treats a destroyed component as null.
        /// </summary>
        public void SetStatusMessage(string message)
        {
            if (step2StatusText != null)
            {
                step2StatusText.text = message;
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens
        /// this delay.
        /// </summary>
        IEnumerator SetCheckingMessage()
        {
            // 3 seconds.
            yield return new WaitForSeconds(3);

            SetStatusMessage(step2AccessCloudAlmostThere);
        }

        /// <summary>
        /// Stopping the timer keeps a late almost-there message from overwriting a result message
        /// that was set just after.
        /// </summary>
        void StopCheckingMedssageCoroutine()
        {
            if (setCheckingMessageCoroutine != null)
            {
                StopCoroutine(setCheckingMessageCoroutine);
                setCheckingMessageCoroutine = null;
            }
        }

        /// <summary>
        /// The old timer is always stopped first, so calling SetChecking(true) twice restarts the
        /// three-second countdown instead of running two timers. True shows the checking message
        /// and loading circle and hides both buttons. False hides the circle and shows both
        /// buttons, leaving the status text as it was.
        /// </summary>
        public void SetChecking(bool checking)
        {
            StopCheckingMedssageCoroutine();

            if (checking == true)
            {
                SetStatusMessage(step2AccessCloudChecking);
                setCheckingMessageCoroutine = SetCheckingMessage();
                StartCoroutine(setCheckingMessageCoroutine);
                loadingCircle.SetActive(true);

                checkAgainButton.SetActive(false);
                notRightNowButton.SetActive(false);
            }
            else
            {
                loadingCircle.SetActive(false);

                checkAgainButton.SetActive(true);
                notRightNowButton.SetActive(true);
            }
        }

        /// <summary>
        /// The order matters. SetChecking(false) cancels the timer but re-shows both buttons, so
        /// the buttons must be hidden again afterwards. Swapping these steps would leave both
        /// buttons visible after a success.
        /// </summary>
        public void SetAccessedCloudTrueStatus()
        {
            SetChecking(false);
            SetStatusMessage(step2AccessCloudTrue);

            checkAgainButton.SetActive(false);
            notRightNowButton.SetActive(false);
        }

        /// <summary>
        /// Unlike the success case, the buttons stay visible here so the user can check again or
        /// skip.
        /// </summary>
        public void SetAccessedCloudFalseStatus()
        {
            SetChecking(false);
            SetStatusMessage(step2AccessCloudFalse);
        }

        public void SetAccessedCloudNetworkErrorStatus()
        {
            SetChecking(false);
            SetStatusMessage(step2AccessCloudNetworkError);
        }

        /// <summary>
        /// A status message already on screen is not re-translated. Only the next status call picks
        /// up the newly cached string.
        /// </summary>
        public void ChangeLanguage()
        {
            step1TitleText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step1Title");
            step1SubTitleText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step1SubTitle");
            step1LinkText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step1Link");
            step1CreateText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step1Create");
            step1CheckButtonText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step1Check");

            step2TitleText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Title");
            step2LinkText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Link");
            step2Item1Text.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Item1");
            step2Item2Text.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Item2");
            step2Item3Text.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Item3");
            step2SkipButtonText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Skip");
            step2CheckAgainButtonText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2CheckAgain");
            step2InfoText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2Info");

            step2AccessCloudAlmostThere = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2AccessCloudAlmostThere");
            step2AccessCloudChecking = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2AccessCloudChecking");
            step2AccessCloudFalse = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2AccessCloudFalse");
            step2AccessCloudNetworkError = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2AccessCloudNetworkError");
            step2AccessCloudTrue = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step2AccessCloudTrue");

            step3TitleText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step3Title");
            step3SubTitleText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step3SubTitle");
            step3LinkText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_SetupInstructionMenu_Step3Link");
        }
        #endregion
    }
}
