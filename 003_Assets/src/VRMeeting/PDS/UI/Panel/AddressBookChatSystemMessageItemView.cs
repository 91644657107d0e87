/*
 * Passive Unity view for a system-message row: it holds the serialized text labels, the row rect
 * and the action button, and the controller pushes ready-made strings into them.
 */
using UnityEngine;
using TMPro;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel {
	public class AddressBookChatSystemMessageItemView : MonoBehaviour
	{
		[SerializeField]
		private RectTransform itemRect;
		
		[SerializeField]
		private TextMeshProUGUI messageText;
		[SerializeField]
		private TextMeshProUGUI messageTimeText;
		
		[SerializeField]
		private GameObject actionButtonObject;
		
		public void ChangeLanguage()
		{
		}
		
		
		public RectTransform GetItemRect()
		{
			return itemRect;
		}
		
		public void SetMessage(string message)
		{
			SetText(messageText, message);
		}
		
		public void SetMessageTime(string time)
		{
			SetText(messageTimeText, time);
		}
		
		public void SetActionButtonVisible(bool value)
		{
			// Calls SetActive only when the state actually changes, and does nothing when no
			// button is assigned.
			if (null != actionButtonObject && actionButtonObject.activeSelf != value)
				actionButtonObject.SetActive(value);
		}
		
		private void SetText(TextMeshProUGUI theText, string value)
		{
			// Text labels left unassigned are skipped silently.
			if (null != theText)
			{
				theText.SetText(value);
			}
		}
	}
}
