/*
 * Drives one user chat bubble in the address-book chat list, forwarding text, time and sender to
 * AddressBookChatUserMessageItemView while keeping the base class state in step. Image messages
 * take a separate path. SetImageFiles records the time, files and dialog manager and lays out
 * empty image slots, and ShowImageFiles later loads or clears the picture, handling only a
 * one-file message. Loading reads the shared download manager's cache first and downloads on a
 * miss, then hands the texture to the view. Copying to the cloud takes the texture back from the
 * view, PNG-encodes and encrypts it with the current file-room key and IV, then uploads it under a
 * wait dialog, raising upload events on the EventBus.
 */
using System;
using System.IO;
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using static FriendGraph.Model.Note;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Infrastructure.CommunicationPlatform.Messenger;
using VRMeeting.Security;
using VRMeeting.Altatro.BusinessCommunity;
using Button = UnityEngine.UI.Button;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookChatUserMessageItemController : AddressBookChatMessageItemController
    {
        [SerializeField]
        private AddressBookChatUserMessageItemView chatMessageItemView;

        /// <summary>
        /// Set by SetImageFiles; while it is null, the copy flow runs without a wait dialog.
        /// </summary>
        private AddressBookDialogManager addressBookDialogManager;

        public override void SetMessage(string message)
        {
            base.SetMessage(message);
            chatMessageItemView.SetMessage(message);
        }

        /// <summary>
        /// Call this before ShowImageFiles. It calls the base time setter directly, so the
        /// text-message time label that the overriding SetMessageTime writes is left untouched. A
        /// null array leaves the image layout unchanged.
        /// </summary>
        public void SetImageFiles(long messageTime, FriendGraph.Model.Note.File[] imageFiles, AddressBookDialogManager addressBookDialogManager)
        {
            base.SetMessageTime(messageTime);
            SetImageFiles(imageFiles);
            this.addressBookDialogManager = addressBookDialogManager; 
            if (imageFiles != null)
            {
                chatMessageItemView.ShowEmptyImages(imageFiles.Length);
            }
        }

        /// <summary>
        /// Acts only when the inherited imageFiles holds exactly one file; null or any other count
        /// does nothing. Hiding removes the download button and destroys the displayed texture.
        /// </summary>
        public void ShowImageFiles(bool show)
        {
            if (imageFiles != null)
            {
                if (1 == imageFiles.Length)
                {
                    if (show)
                    {
                        ShowOneImageMessage(imageFiles[0].Url);
                    }
                    else
                    {
                        chatMessageItemView.ShowOneImageDownloadButton(false);
                        chatMessageItemView.ClearImages();
                    }
                }
            }
        }

        #region one image

        private void ShowOneImageMessage(string imgUrl)
        {
            // The download button stays hidden until a texture has been placed, and
            // OnDownloadImageCompleted shows it again.
            chatMessageItemView.ShowOneImageDownloadButton(false);
            Texture2D texture2D = VRMeetingImageDownloadManager.instance.GetTexture(imgUrl);
            if (null == texture2D)
            {
                // Requests a full-size download; the result arrives later in one of the two
                // callbacks below.
                VRMeetingImageDownloadManager.instance.DownloadImage(imgUrl, VRMeetingImageDownloadManager.ResizeLevel.DoNotResize, OnDownloadImageCompleted, OnDownloadImageFailed);
            }
            else
            {
                // On a cache hit this reuses the completion path directly; that path does not read
                // the first argument, so an empty string is passed.
                OnDownloadImageCompleted("", texture2D);
            }
        }

        private void OnDownloadImageCompleted(string arg1, Texture2D texture2D)
        {
            // messageTime is Unix milliseconds, converted to local time and shown on a 12-hour
            // clock, e.g. 14:05 local time becomes 02:05 PM under an English culture.
            DateTime time = DateTimeOffset.FromUnixTimeMilliseconds(messageTime).UtcDateTime.ToLocalTime();
            chatMessageItemView.SetOneImageMessage(time.ToString("hh:mm tt"), texture2D);
            chatMessageItemView.ShowOneImageDownloadButton(true);
        }

        /// <summary>
        /// Failures are only logged, and the download button stays hidden.
        /// </summary>
        private void OnDownloadImageFailed(string strErr)
        {
            Debug.LogError("[AddressBookChatUserMessageItemController][SetOneImageMessage][OnDownloadImageFailed] " + strErr);
        }


        /// <summary>
        /// Opens the wait dialog first; every exit below, whether an early return or one of the
        /// upload callbacks, closes it again.
        /// </summary>
        public void OnCopyOneFileToCloudPressed()
        {
            ShowOneImageWaitingDialog(true);

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();


            // Uploads the texture the view is currently showing, so ShowImageFiles(true) must have
            // finished loading first.
            Texture2D texture2D = chatMessageItemView.GetOneImageTexture();
            if (null == texture2D)
            {
                Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2D is null");
                ShowOneImageWaitingDialog(false);
                return;
            }

            byte[] texture2DBytes = texture2D.EncodeToPNG();
            if (null == texture2DBytes || texture2DBytes.Length == 0)
            {
                Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2DBytes is invalid");
                ShowOneImageWaitingDialog(false);
                return;
            }

            // Encrypts with the key and IV of the current file room; the same session data
            // supplies the upload token further down.
            byte[] encryptData = SecurityUtils.EncryptBinary(texture2DBytes, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
            if (null == texture2DBytes || texture2DBytes.Length == 0)
            {
                Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] texture2DBytes is invalid");
                ShowOneImageWaitingDialog(false);
                return;
            }

            // UploadStartEvent is raised only after the input checks pass, and is followed by
            // either UploadCompleteEvent or UploadErrorEvent from the callbacks.
            EventBus.TriggerEvent(new UploadStartEvent());

            RawDataAndTokenData rawDataAndTokenData = new RawDataAndTokenData();
            
            
            // The file name is the current Unix time in milliseconds plus ".png". It is stored in
            // the "screenshot" folder under the local user's TellemexId.
            rawDataAndTokenData.filename = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString() + ".png";
            rawDataAndTokenData.folder = "screenshot";
            rawDataAndTokenData.underFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            rawDataAndTokenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            rawDataAndTokenData.data = encryptData;

            vrMeetingWebServiceHelper.UploadRawDataWithTokenRequest(rawDataAndTokenData,
                (message) =>
                {
                    Debug.Log("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] upload complete: " + message);
                    EventBus.TriggerEvent(new UploadCompleteEvent());
                    ShowOneImageWaitingDialog(false);
                },
                (strErr) =>
                {
                    Debug.LogError("[AddressBookChatUserMessageItemController][OnCopyOneFileToCloudPressed] upload failed: " + strErr);
                    EventBus.TriggerEvent(new UploadErrorEvent());
                    ShowOneImageWaitingDialog(false);
                });
        }


        /// <summary>
        /// Does nothing when SetImageFiles has not supplied a dialog manager.
        /// </summary>
        private void ShowOneImageWaitingDialog(bool show)
        {
            if (null != addressBookDialogManager)
            {
                if (show)
                {
                    addressBookDialogManager.OpenWaitDialogNoButton("", "Copying...", "", "Copying file. Please wait.", null, 0);
                }
                else
                {
                    addressBookDialogManager.CloseWaitDialogNoButton();
                }
            }
        }
        #endregion

        /// <summary>
        /// Used for text messages: it also writes the time to the text-message label, in the same
        /// "hh:mm tt" form as the image timestamp.
        /// </summary>
        public override void SetMessageTime(long time)
        {
            base.SetMessageTime(time);

            DateTime d = DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToLocalTime();

            chatMessageItemView.SetMessageTime(d.ToString("hh:mm tt"));
        }

        public override void SetUser(IBusinessUser user)
        {
            base.SetUser(user);
            chatMessageItemView.SetUser(user);
        }

        /// <summary>
        /// Returns null when the view reference is not assigned in the inspector.
        /// </summary>
        public override RectTransform GetItemRect()
        {
            if(null != chatMessageItemView)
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
