using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Confirm dialog with a "don't show again" check box: once checked and confirmed, opening the same
    /// dialog confirms at once without showing it.
    /// </summary>
    public class DontShowAgainDialogCtrl : CommonDialogCtrl
    {
        /// <summary>
        /// One key per dialog name. For example, "HostStartPrivateTalkDialog" is stored as
        /// "DontShowAgainDialog_HostStartPrivateTalkDialog" with value 1.
        /// </summary>
        private const string PrefsKeyPrefix = "DontShowAgainDialog_";

        [SerializeField] private Toggle dontShowAgainToggle = null;

        public override void Open(string dialogName = "")
        {
            // An empty name is never skipped here and never saved below.
            if (!string.IsNullOrEmpty(dialogName) && PlayerPrefs.GetInt(PrefsKeyPrefix + dialogName, 0) == 1)
            {
                // Opens first so CurrentDialogName is set. It then confirms through the base, so
                // nothing is saved again and the dialog closes at once.
                base.Open(dialogName);
                base.OnConfirmBtnClick();
                return;
            }

            if (dontShowAgainToggle != null)
            {
                // Cleared on each showing, so the box starts unchecked even after an earlier
                // cancel.
                dontShowAgainToggle.isOn = false;
            }
            base.Open(dialogName);
        }

        public override void OnConfirmBtnClick()
        {
            // Saved only on confirm. Cancelling with the box checked keeps the dialog showing next
            // time.
            if (dontShowAgainToggle != null && dontShowAgainToggle.isOn && !string.IsNullOrEmpty(CurrentDialogName))
            {
                PlayerPrefs.SetInt(PrefsKeyPrefix + CurrentDialogName, 1);
                // Written to disk at once, so the choice does not wait for the prefs to be saved
                // at quit.
                PlayerPrefs.Save();
            }
            base.OnConfirmBtnClick();
        }
    }
}
