using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Controller of the confirm/cancel dialog that overlays a window (its texts are set on PDSDialogOverlayView):
    /// the confirm and cancel buttons call the callbacks given by the opener and close the dialog.
    /// </summary>
    public class PSDDailogOverlayController : MonoBehaviour
    {
        private Action confirmCallback = null;
        private Action cancelCallback = null;

        public void SetCallback(Action inConfirmCallback, Action inCancelCallback)
        {
            confirmCallback = inConfirmCallback;
            cancelCallback = inCancelCallback;
        }

        /// <summary>
        /// Hand-input overloads ignore hand and info and do the same as the parameterless handlers.
        /// </summary>
        public void OnConfirmBtnClick(Hand hand, InputInfo info)
        {
            OnConfirmBtnClick();
        }

        public void OnCancelBtnClick(Hand hand, InputInfo info)
        {
            OnCancelBtnClick();
        }

        public void OnConfirmBtnClick()
        {
            // The callback is read before Close clears both fields, so it still runs. It runs
            // after Close, so it may reopen the dialog and set new callbacks without them being
            // wiped.
            Action callback = confirmCallback;
            Close();
            callback?.Invoke();
        }

        public void OnCancelBtnClick()
        {
            Action callback = cancelCallback;
            Close();
            callback?.Invoke();
        }

        private void Close()
        {
            confirmCallback = null;
            cancelCallback = null;
            gameObject.SetActive(false);
        }
    }
}
