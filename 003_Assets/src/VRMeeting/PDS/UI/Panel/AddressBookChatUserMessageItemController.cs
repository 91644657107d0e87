/*
 * Drives one user-authored chat bubble that shows either text or a single image, and lets the
 * viewer copy that image to cloud storage. SetImageFiles records the time, the files and the
 * dialog manager and switches the view to its image layout; ShowImageFiles then loads the image
 * from the download manager's cache or from the network, or clears it again. The copy path reads
 * the displayed texture back, encodes it as PNG, encrypts it with the current file room's key and
 * IV and uploads it with that room's token. Along the way it raises upload events on the EventBus
 * and keeps a wait dialog open.
 */
using System;
using UnityEngine;
using TMPro;

using FriendGraph;
using CommonComponent;
using VRMeeting;
using VRMeeting.AddressBook;
using VRMeeting.Events.UI;using VRMeeting.Security;
using VRMeeting.Data;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel {
	public class AddressBookChatUserMessageItemController : AddressBookChatMessageItemController
	{
		[SerializeField]
		private AddressBookChatUserMessageItemView chatMessageItemView;

		/// <summary>
		/// Set by SetImageFiles; while it is null the copy flow runs without a wait dialog.
		/// </summary>
		private AddressBookDialogManager addressBookDialogManager = null;

		public override void SetMessage(string message)
		{
			base.SetMessage(message);
			chatMessageItemView.SetMessage(message);
		}
		
		public void SetImageFiles(long messageTime, FriendGraph.Model.Note.File[] imageFiles, AddressBookDialogManager addressBookDialogManager)
		{
			// The time is stored through the base method directly, so the override that fills the
			// text time label is not triggered.
			base.SetMessageTime(messageTime);
			base.SetImageFiles(imageFiles);
			this.addressBookDialogManager = addressBookDialogManager;
			if (null != imageFiles)
			{
				// Only the count is passed here; the view switches layout now, and the pixels
				// arrive later through ShowImageFiles.
				chatMessageItemView.ShowEmptyImages(imageFiles.Length);
			}
		}
		
		public void ShowImageFiles(bool show)
		{
			if (null != imageFiles)
			{
				// Only single-image messages are handled; any other count does nothing here.
				if (1 == imageFiles.Length)
				{
					if (show)
					{
						ShowOneImageMessage(imageFiles[0].Url);
					}
					else
					{
						// The copy button is hidden before ClearImages destroys the displayed
						// texture, which the copy path would read back.
						chatMessageItemView.ShowOneImageDownloadButton(false);
						chatMessageItemView.ClearImages();
					}
				}
			}
		}
		
		private void ShowOneImageMessage(string imgUrl)
		{
			// The download button stays hidden until a texture is on screen, because the copy
			// reads that texture back.
			chatMessageItemView.ShowOneImageDownloadButton(false);
			Texture2D texture = VRMeetingImageDownloadManager.instance.GetTexture(imgUrl);
			if (null == texture)
			{
				VRMeetingImageDownloadManager.instance.DownloadImage(imgUrl, VRMeetingImageDownloadManager.ResizeLevel.DoNotResize, OnDownloadImageCompleted, OnDownloadImageFailed);
			}
			else
			{
				// A cached texture goes through the same completion path, passing an empty string
				// as the unused first argument.
				OnDownloadImageCompleted("", texture);
			}
			
			void OnDownloadImageCompleted(string arg1, Texture2D texture2D)
			{
				// messageTime is the inherited field stored by SetImageFiles, formatted the same
				// way as the text timestamp.
				DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(messageTime).UtcDateTime.ToLocalTime();
				chatMessageItemView.SetOneImageMessage(dt.ToString("hh:mm tt"), texture2D);
				chatMessageItemView.ShowOneImageDownloadButton(true);
			}
			
			void OnDownloadImageFailed(string strErr)
			{
				Debug.LogError("[AddressBookChatUserMessageItemController][SetOneImageMessage][OnDownloadImageFailed] " + strErr);
			}
		}

		public void OnCopyOneFileToCloudPressed()
		{
			// The dialog opens before any check, so each early return below closes it again.
			ShowOneImageWaitingDialog(true);
			Texture2D texture2D = chatMessageItemView.GetOneImageTexture();
			if (null == texture2D)
			{
				Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2D is null");
				ShowOneImageWaitingDialog(false);
				return;
			}
			
			Byte[] texture2DBytes = texture2D.EncodeToPNG();
			if (null == texture2DBytes || 0 == texture2DBytes.Length)
			{
				Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2DBytes is invalid");
				ShowOneImageWaitingDialog(false);
				return;
			}
			
			// Encrypts the PNG bytes with the key and IV of the current file room from the session
			// data; the same room supplies the upload token further down.
			Byte[] securedTexture2DBytes = SecurityUtils.EncryptBinary(texture2DBytes, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
			if (null == texture2DBytes || 0 == texture2DBytes.Length)
			{
				Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2DBytes is invalid");
				ShowOneImageWaitingDialog(false);
				return;
			}
			EventBus.TriggerEvent<UploadStartEvent>(new UploadStartEvent(null));
			RawDataAndTokenData data = new RawDataAndTokenData ();
			// The file is named after the current Unix time in milliseconds and placed in a
			// "screenshot" folder under the signed-in user's profile id.
			data.filename = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString() + ".png";
			data.folder = "screenshot";
			data.underFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
			data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
			data.data = securedTexture2DBytes;
			VrMeetingWebServiceHelper vrmeetingWebServiceHelper = new VrMeetingWebServiceHelper ();
			// Both callbacks raise the matching EventBus event and close the wait dialog, so the
			// dialog ends on success and on failure alike.
			vrmeetingWebServiceHelper.UploadRawDataWithTokenRequest (data, (string message) => {
				Debug.Log("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] upload complete: " + message);
				EventBus.TriggerEvent<UploadCompleteEvent>(new UploadCompleteEvent (null));
				ShowOneImageWaitingDialog(false);
			},(string strErr) => {
				Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] upload failed: " + strErr);
				EventBus.TriggerEvent<UploadErrorEvent>(new UploadErrorEvent (null));
				ShowOneImageWaitingDialog(false);
			});
		}
		
		private void ShowOneImageWaitingDialog(bool show)
		{
			if (null != addressBookDialogManager)
			{
				if (show)
				{
					addressBookDialogManager.OpenWaitDialogNoButton("", "Copying...", "",
						"Copying file. Please wait.",
						null);
				}
				else
				{
					addressBookDialogManager.CloseWaitDialogNoButton();
				}
			}
		}
		
		public override void SetMessageTime(long time)
		{
			base.SetMessageTime(time);
			// Uses the same UTC-to-local, 12-hour "hh:mm tt" formatting as the image bubble's
			// time.
			DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToLocalTime();
			chatMessageItemView.SetMessageTime(dt.ToString("hh:mm tt"));
		}
		
		public override void SetUser(IUserRelationship user)
		{
			base.SetUser(user);
			chatMessageItemView.SetUser(user)
								;
		}
		
		public override RectTransform GetItemRect()
		{
			if (null != chatMessageItemView)
			{
				return chatMessageItemView.GetItemRect();
			}
			
			return null;
		}
		
		public void EnableUserHeadIcon(bool enable)
		{
			chatMessageItemView.EnableUserHeadIcon(enable);
		}
		
		public void EnableUserDisplayName(bool enable)
		{
			chatMessageItemView.EnableUserDisplayName(enable);
		}
	}
}
