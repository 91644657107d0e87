/*
 * Unity view for a user chat bubble with two alternative layouts. One is a text root with message
 * and time labels; the other is a one-image root with an image, its own time label and a download
 * button. The controller switches layouts with ShowEmptyImages, fills the image with
 * SetOneImageMessage and reads it back with GetOneImageTexture. The sender's avatar and name go
 * through the embedded contact item and the name label, and each setter skips any field left
 * unassigned in the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using FriendGraph;
using CommonComponent;
using VRMeeting;
using VRMeeting.AddressBook;

namespace VRMeeting.PDS.UI.Panel {
	public class AddressBookChatUserMessageItemView : MonoBehaviour
	{
		[SerializeField]
		private RectTransform itemRect;
		
		[SerializeField]
		private AddressBookContactItemController contactItem;
		
		[SerializeField]
		private TextMeshProUGUI messageText;
		[SerializeField]
		private TextMeshProUGUI messageTimeText;
		
		[SerializeField]
		private TextMeshProUGUI userDisplayNameText;

		[SerializeField]
		private GameObject textMessageRoot;

		[SerializeField]
		private GameObject oneImageMessageRoot;
		[SerializeField]
		private Image oneImageContent;
		[SerializeField]
		private TextMeshProUGUI oneImageMessageTimeText;
		[SerializeField]
		private GameObject oneImageDownloadButton;

		public void ChangeLanguage()
		{
		}
		
		public RectTransform GetItemRect()
		{
			return itemRect;
		}
		
		public void SetMessage(string message)
		{
			if (null != messageText)
			{
				messageText.text = message;
			}
		}
		
		public void SetMessageTime(string time)
		{
			if (null != messageTimeText)
			{
				messageTimeText.text = time;
			}
		}
		
		public void ShowEmptyImages(int count)
		{
			// The image root is activated only for exactly one image, but the text root is hidden
			// for any count, so other counts leave the image root as it was and the text hidden.
			if (null != oneImageMessageRoot && 1 == count)
			{
				oneImageMessageRoot.SetActive(true);
			}
			if (null != textMessageRoot)
			{
				textMessageRoot.SetActive(false);
			}
		}
		
		public void ClearImages()
		{
			if (null != oneImageContent && null != oneImageContent.sprite)
			{
				// Destroys the texture behind the current sprite to free its memory; the sprite
				// itself stays assigned to the image.
				UnityEngine.GameObject.Destroy(oneImageContent.sprite.texture);
			}
		}
		
		public void SetOneImageMessage(string time, Texture2D texture2D)
		{
			if (null != oneImageContent)
			{
				// The sprite covers the whole texture, with its pivot at the bottom-left corner.
				oneImageContent.sprite = Sprite.Create (texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
			}
			if (null != oneImageMessageTimeText)
			{
				oneImageMessageTimeText.text = time;
			}
		}
		
		public void ShowOneImageDownloadButton(bool show)
		{
			if (null != oneImageDownloadButton)
			{
				oneImageDownloadButton.SetActive(show);
			}
		}
		
		public Texture2D GetOneImageTexture()
		{
			Texture2D texture2D = null;
			if (null != oneImageContent)
			{
				texture2D = oneImageContent.sprite.texture;
			}
			return texture2D;
		}
		
		
		public void SetUser(IUserRelationship user)
		{
			if (null != contactItem)
			{
				contactItem.SetUser(user, false, true);
			}
			
			if (null != userDisplayNameText)
			{
				userDisplayNameText.text = user.Name;
			}
		}
		
		public void EnableUserHeadIcon(bool enable)
		{
			if (null != contactItem)
			{
				contactItem.gameObject.SetActive(enable);
			}
		}
		
		public void EnableUserDisplayName(bool enable)
		{
			if (null != userDisplayNameText && null != userDisplayNameText.gameObject)
			{
				userDisplayNameText.gameObject.SetActive(enable);
			}
		}
	}
}
