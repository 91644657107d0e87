using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Confirm dialogs shown on the whiteboard window (clear canvas ...): the dialog object of the given name is shown,
    /// its confirm or cancel button runs the given action and hides it again.
    /// </summary>
    public class PDSContentWindowWhiteboardDialogController : MonoBehaviour
    {
        [SerializeField] private GameObject[] dialogs = new GameObject[0];
        [SerializeField] private GameObject blocker = null;

        private GameObject openedDialog;
        private Action confirmAction;
        private Action cancelAction;

        public bool IsOpened => null != openedDialog;

        public void Open(string inDialogName, Action inConfirmAction, Action inCancelAction)
        {
            // Null slots in the array are skipped. If two dialogs share a name, the first in array
            // order is the one used.
            GameObject dialog = Array.Find(dialogs, it => null != it && it.name == inDialogName);
            if (null == dialog)
            {
                Debug.LogError("[PDSContentWindowWhiteboardDialogController::Open] no dialog named " + inDialogName);
                return;
            }
            // Opening a different dialog hides the current one first. Reopening the same dialog
            // keeps it shown and only replaces both actions.
            if (null != openedDialog && openedDialog != dialog)
            {
                openedDialog.SetActive(false);
            }
            openedDialog = dialog;
            confirmAction = inConfirmAction;
            cancelAction = inCancelAction;
            openedDialog.SetActive(true);
            if (null != blocker)
            {
                blocker.SetActive(true);
            }
        }

        public void OnConfirmBtnClick()
        {
            // The action is copied before Close because Close nulls the fields. It runs after
            // Close, so it may open another dialog without that dialog being closed again.
            Action action = confirmAction;
            Close();
            action?.Invoke();
        }

        public void OnCancelBtnClick()
        {
            // Same order as confirm: copy the action, close, then run it.
            Action action = cancelAction;
            Close();
            action?.Invoke();
        }

        /// <summary>
        /// Safe to call with nothing open. The blocker is hidden and both actions are dropped
        /// either way.
        /// </summary>
        public void Close()
        {
            if (null != openedDialog)
            {
                openedDialog.SetActive(false);
                openedDialog = null;
            }
            if (null != blocker)
            {
                blocker.SetActive(false);
            }
            confirmAction = null;
            cancelAction = null;
        }
    }
}
