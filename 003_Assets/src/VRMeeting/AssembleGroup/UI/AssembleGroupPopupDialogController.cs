/*
 * Simple confirm dialog. Initialize stores the confirm callback and hides the dialog, and Open
 * shows it. Confirm runs the stored callback and then hides the dialog, while cancel only hides
 * it.
 */
using System;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupPopupDialogController : MonoBehaviour
    {
        [SerializeField] private AssembleGroupPopupDialogView view;

        private Action onConfirmAction;

        public virtual void OnConfirmBtnClick()
        {
            // The callback runs before Close, so the dialog is still active while it executes; the
            // null-conditional lets confirm work even if Initialize was never called.
            onConfirmAction?.Invoke();
            Close();
        }

        public virtual void OnCancelBtnClick()
        {
            Close();
        }

        public void Open()
        {
            view.SetDialogActive(true);
        }

        private void Close()
        {
            view.SetDialogActive(false);
        }

        public void Initialize(Action onConfirm)
        {
            onConfirmAction = onConfirm;
            view.SetDialogActive(false);
        }
    }
}
