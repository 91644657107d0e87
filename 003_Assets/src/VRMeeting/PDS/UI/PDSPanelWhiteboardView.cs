/*
 * Controls the whiteboard panel's delete confirmation dialog: showing or hiding it and filling its
 * content with a localized message that names the board.
 */
using UnityEngine;
using CommonComponent;
using Callback = System.Action<VRMeeting.PDS.UI.Panel.PDSPanelWhiteboardView>;
using CommonComponent.EventBusInternal;
using VRMeeting.Events.PDS.DrawBoard;
using TMPro;
using SmartLocalization;

namespace VRMeeting.PDS.UI { namespace Panel {
	public class PDSPanelWhiteboardView : PDSUiStackObjView {
		#region Member Variables

		[SerializeField] private GameObject deleteDialogRoot = null;
		[SerializeField] private TextMeshProUGUI deleteDialogContentText = null;

		#endregion

		#region Methods

		public void SetDeleteDialogEnable(bool isEnable) {
			// SetActive is called only when the requested state differs from the current one.
			if (deleteDialogRoot.activeSelf != isEnable) {
				deleteDialogRoot.SetActive(isEnable);
			}
		}

		public void UpdateDeleteDialogText(int boardIndex) {
			if (null != deleteDialogContentText) {
				// The index is padded to two digits, so 3 becomes "Whiteboard 03". That name fills
				// the {0} placeholder in the localized content string.
				var boardName = string.Format("Whiteboard {0:00}", boardIndex);
				var text = LanguageManager.Instance.GetTextValue("STRING_DeleteWhiteboard_Content");
				deleteDialogContentText.enabled = false;
				deleteDialogContentText.text = string.Format(text, boardName);
				deleteDialogContentText.enabled = true;
			}
		}

		#endregion
	}
} }
