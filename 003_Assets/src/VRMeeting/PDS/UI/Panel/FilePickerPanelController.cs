using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CommonComponent;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Picker of the files of my cloud storage for the address book chat: asks the user consent for uploading first,
    /// lists the files the file list api sends, hands the selected files back, and downloads a selected image.
    /// </summary>
    public class FilePickerPanelController : MonoBehaviour
    {
        [SerializeField]
        private GameObject filePickerRoot;
        [SerializeField]
        private GameObject userConsentRoot;

        private Action<List<FileOpUiEvents.SingleFileData>> onMyCloudFileSelectResult;
        private Action onUserConsentClosed;
        private readonly List<FileOpUiEvents.SingleFileData> files = new List<FileOpUiEvents.SingleFileData>();
        /// <summary>
        /// Prevents subscribing twice to the file list event, and unsubscribing when there is no
        /// subscription.
        /// </summary>
        private bool isListening;

        /// <summary>
        /// Listening stops whenever the panel is disabled, including by CloseFilePicker.
        /// OpenFilePicker subscribes again.
        /// </summary>
        private void OnDisable()
        {
            StopListening();
        }

        public void SetOnMyCloudFileSelectResult(Action<List<FileOpUiEvents.SingleFileData>> callback)
        {
            onMyCloudFileSelectResult = callback;
        }

        public void OpenFilePicker()
        {
            Debug.Log("[FilePickerPanelController][OpenFilePicker]");
            // Only one of the consent and the picker is shown at a time.
            AddressBookCommonUtils.SetGameObjectActive(userConsentRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(filePickerRoot, true);
            if (!isListening)
            {
                EventBus.StartListeningEvent<FileOpUiEvents.ShowFileListEvent>(OnShowFileList);
                isListening = true;
            }
        }

        public void CloseFilePicker()
        {
            Debug.Log("[FilePickerPanelController][CloseFilePicker]");
            StopListening();
            AddressBookCommonUtils.SetGameObjectActive(userConsentRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(filePickerRoot, false);
            gameObject.SetActive(false);
        }

        public void ShowUserConsent(Action onClosed)
        {
            Debug.Log("[FilePickerPanelController][ShowUserConsent]");
            // Replaces any earlier callback. It runs only on agree.
            onUserConsentClosed = onClosed;
            AddressBookCommonUtils.SetGameObjectActive(filePickerRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(userConsentRoot, true);
        }

        // The user agreed to upload: the caller stores the setting and opens the picker.
        public void OnUserConsentAgreePress()
        {
            AddressBookCommonUtils.SetGameObjectActive(userConsentRoot, false);
            // Cleared before the call, so a callback that shows the consent again keeps its new
            // callback.
            Action callback = onUserConsentClosed;
            onUserConsentClosed = null;
            callback?.Invoke();
        }

        public void OnUserConsentCancelPress()
        {
            // Cancel drops the callback without calling it and closes the whole panel.
            onUserConsentClosed = null;
            CloseFilePicker();
        }

        /// <summary>
        /// The index points into the last file list received. The list stays empty until a
        /// ShowFileListEvent arrives while listening.
        /// </summary>
        public void OnFileSelected(int index)
        {
            if (index < 0 || index >= files.Count)
            {
                Debug.LogError("[FilePickerPanelController][OnFileSelected] Invalid index " + index);
                return;
            }
            // Always exactly one file.
            List<FileOpUiEvents.SingleFileData> selectedFiles = new List<FileOpUiEvents.SingleFileData> { files[index] };
            Action<List<FileOpUiEvents.SingleFileData>> callback = onMyCloudFileSelectResult;
            // The panel is closed before the callback runs. The callback stays set for the next
            // opening.
            CloseFilePicker();
            callback?.Invoke(selectedFiles);
        }

        // Downloads the image of the file; on success gives its bytes and the local path where they are kept.
        public void ImageDownloadHelper(FileOpUiEvents.SingleFileData selectedFile, Action<FileOpUiEvents.SingleFileData, byte[], string> onSucceed, Action<string> onFailed)
        {
            // The CDN url comes first, then the blob url. When neither exists, onFailed is called
            // at once, before any coroutine starts.
            string imageUrl = string.Empty;
            if (selectedFile != null && selectedFile.blobData != null)
            {
                if (!string.IsNullOrEmpty(selectedFile.blobData.cdnServiceURL))
                {
                    Debug.Log("[FilePickerPanelController][ImageDownloadHelper] CDN URL existed, use it");
                    imageUrl = selectedFile.blobData.cdnServiceURL;
                }
                else
                {
                    imageUrl = selectedFile.blobData.GetBlobUrl(string.Empty);
                }
            }

            if (string.IsNullOrEmpty(imageUrl))
            {
                onFailed?.Invoke("No url of the selected file");
                return;
            }
            // The coroutine runs on this component. If its object is deactivated, for example by
            // CloseFilePicker, the coroutine stops and neither callback fires.
            StartCoroutine(DoImageDownload(selectedFile, imageUrl, onSucceed, onFailed));
        }

        private IEnumerator DoImageDownload(FileOpUiEvents.SingleFileData selectedFile, string imageUrl, Action<FileOpUiEvents.SingleFileData, byte[], string> onSucceed, Action<string> onFailed)
        {
            // The request is disposed when the block ends, on every path.
            using (UnityWebRequest request = UnityWebRequest.Get(imageUrl))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[FilePickerPanelController][ImageDownloadHelper] Download failed: " + request.error);
                    onFailed?.Invoke(request.error);
                    yield break;
                }

                byte[] data = request.downloadHandler.data;
                // Kept in the temporary cache under the file name only. Path.GetFileName drops
                // folder parts, so "a/b.png" is saved as "b.png". A later file with the same name
                // overwrites it, and a file without a name is saved as "image".
                string path = Path.Combine(Application.temporaryCachePath, Path.GetFileName(string.IsNullOrEmpty(selectedFile.name) ? "image" : selectedFile.name));
                try
                {
                    File.WriteAllBytes(path, data);
                }
                catch (Exception e)
                {
                    Debug.LogError("[FilePickerPanelController][ImageDownloadHelper] Save failed: " + e.Message);
                    onFailed?.Invoke(e.Message);
                    yield break;
                }
                onSucceed?.Invoke(selectedFile, data, path);
            }
        }

        private void OnShowFileList(FileOpUiEvents.ShowFileListEvent theEvent)
        {
            // Each event replaces the whole list. A null event or a null file list leaves it
            // empty.
            files.Clear();
            if (theEvent != null && theEvent.files != null)
            {
                files.AddRange(theEvent.files);
            }
            Debug.Log("[FilePickerPanelController][OnShowFileList] File count: " + files.Count);
        }

        private void StopListening()
        {
            if (isListening)
            {
                EventBus.StopListeningEvent<FileOpUiEvents.ShowFileListEvent>(OnShowFileList);
                isListening = false;
            }
        }
    }
}
