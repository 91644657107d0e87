/*
 * Drives a wait dialog whose view shows a title, a message, confirm and cancel buttons and an
 * optional countdown. Setters pass text straight to AddressBookWaitDialogView. Callbacks are
 * stored and handed to Close when a button is clicked or the countdown reaches zero. Only one
 * countdown coroutine runs at a time, and it is stopped whenever the object is disabled.
 */
using UnityEngine;
using VRMeeting.Menu;
using System.Collections;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookWaitDialogController : MenuController
    {
        private AddressBookWaitDialogView addressBookWaitDialogView;
        private System.Action confirmButtonClickCallback;
        private System.Action cancelButtonClickCallback;
        private System.Action timeOutCallback;
        private int currentCountDownTime = 0;
        /// <summary>
        /// Handle of the running countdown, kept so StartCountdown and StopCountdown can stop it;
        /// null when none is running.
        /// </summary>
        private Coroutine countdownCoroutine;

        protected override void SetMenuView(MenuView view)
        {
            addressBookWaitDialogView = view as AddressBookWaitDialogView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            addressBookWaitDialogView.ChangeLanguage();
        }

        private void OnDisable()
        {
            StopCountdown();
        }

        public void SetTitle(string title)
        {
            addressBookWaitDialogView.SetTitle(title);
        }

        public void SetMessage(string message)
        {
            addressBookWaitDialogView.SetMessage(message);
        }

        public void SetConfirmButtonText(string buttonText)
        {
            addressBookWaitDialogView.SetConfirmButtonText(buttonText);
        }

        public void SetCancelButtonText(string buttonText)
        {
            addressBookWaitDialogView.SetCancelButtonText(buttonText);
        }

        public void EnableCancelButton(bool enable)
        {
            addressBookWaitDialogView.EnableCancelButton(enable);
        }

        public void SetConfirmButtonClickedCallback(System.Action callback)
        {
            confirmButtonClickCallback = callback;
        }

        public void SetCancelButtonClickedCallback(System.Action callback)
        {
            cancelButtonClickCallback = callback;
        }

        public void SetTimeOutCallback(System.Action callback)
        {
            timeOutCallback = callback;
        }

        public void EnableCountdown(bool enable)
        {
            addressBookWaitDialogView.EnableCountdown(enable);
        }

        /// <summary>
        /// Restarting replaces any running countdown rather than running two at once.
        /// </summary>
        public void StartCountdown(int seconds)
        {
            StopCountdown();
            currentCountDownTime = seconds;
            countdownCoroutine = StartCoroutine(Countdown());

        }
    
        public void StopCountdown()
        {
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }
        }

        /// <summary>
        /// Shows the remaining seconds, waits one second and decrements until it reaches zero. It
        /// then closes the dialog and hands timeOutCallback to Close. StartCountdown(3) shows 3, 2,
        /// 1, 0 over about three seconds. A negative start fails the loop test at once, so nothing
        /// is shown and no timeout fires.
        /// </summary>
        private IEnumerator Countdown()
        {
            while (currentCountDownTime >= 0)
            {
                addressBookWaitDialogView.SetCountdownTime(currentCountDownTime);

                // Zero is displayed before closing, so the label reads 00:00 at timeout.
                if (currentCountDownTime <= 0)
                {
                    Debug.Log("[AddressBookWaitDialogController][SetCurrentCountdownTime] Time's up.");
                    Close(() =>
                    {
                        timeOutCallback?.Invoke();
                    });
                    yield break;
                }

                yield return new WaitForSeconds(1f);
                currentCountDownTime--;
            }
        }

        /// <summary>
        /// Both button handlers route their callback through Close rather than invoking it
        /// directly.
        /// </summary>
        public void OnConfirmClick()
        {
            Close(() =>
            {
                confirmButtonClickCallback?.Invoke();
            });
        }

        public void OnCancelClick()
        {
            Close(() =>
            {
                cancelButtonClickCallback?.Invoke();
            });
        }
    }
}
