/*
 * Listens on the event bus for screen captures, speech-to-text notes and whiteboard snapshots, and
 * uploads each one as a file to the user's own folder in the current file room, using that room's
 * token. Captures and whiteboard PNGs are encrypted with the room key and IV before upload. Each
 * capture also gets a thumbnail with a 128-pixel long side, which is sent only after the full
 * image succeeds. Image and whiteboard filenames carry a running index, found by listing existing
 * files and taking the highest number, while speech text gets a timestamped name. Upload progress
 * goes out as start, complete and error events. A capture flagged to show its content window
 * triggers a second file-list fetch, so the new file can be opened at the pose stored for it.
 */
using UnityEngine;
using System;
using System.Globalization;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.ContentWindow;
using System.Collections.Generic;
using Newtonsoft.Json;
using VRMeeting.Data;
using VRMeeting.Security;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Note;

namespace VRMeeting.Note
{
    public class NoteUploadHelper : MonoBehaviour
    {
        /// <summary>
        /// Highest index among existing "image-N-..." PNGs. It stays 0 until the Awake listing
        /// returns, and each capture pre-increments it to claim its own number.
        /// </summary>
        private int maxImageFileIndex = 0;  // Find the max filename index of all, image-xxx.png
        /// <summary>
        /// Index for the next whiteboard snapshot, recomputed from a fresh file listing on every
        /// save rather than incremented locally.
        /// </summary>
        private int maxWhiteboardFileIndex = 0;  // Max whiteboard snapshot filename index
        /// <summary>
        /// Appended after "png" in the thumbnail extension, so a name such as
        /// "Image-5-1080p.png_tmbnl" doesn't end in ".png" and is skipped by the index scan.
        /// </summary>
        private const string thumbnailPostFix = "_tmbnl";

        /// <summary>
        /// Seeds the image index from the server file list. The request is asynchronous, so a
        /// capture saved before the reply arrives still counts up from 0.
        /// </summary>
        private void Awake()
        {
            // Init maxImageFileIndex
            GetFileListWebRequest(
                inData =>
                {
                    maxImageFileIndex = GetLatestImageFilenameIndex(inData.files, "image-");
                    Debug.Log("[NoteUploadHelper:Awake] Get file list success. Max image file index is: " + maxImageFileIndex);
                }, 
                OnGetFileListRequestError
            );
        }

        /// <summary>
        /// These subscriptions are paired with the removals in OnDisable, so a disabled component
        /// receives no save events.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<ScreenCaptureNoteSaveEvent>(OnScreenCaptureNoteSave);
            CommonComponent.EventBus.StartListeningEvent<SpeechToTextNoteSaveEvent>(OnSpeechToTextNoteSave);
            CommonComponent.EventBus.StartListeningEvent<WhiteboardSnapshotSaveEvent>(OnWhiteboardSnapshotSave);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<ScreenCaptureNoteSaveEvent>(OnScreenCaptureNoteSave);
            CommonComponent.EventBus.StopListeningEvent<SpeechToTextNoteSaveEvent>(OnSpeechToTextNoteSave);
            CommonComponent.EventBus.StopListeningEvent<WhiteboardSnapshotSaveEvent>(OnWhiteboardSnapshotSave);
        }

        /// <summary>
        /// Text is sent as UTF-8 bytes under a timestamped name. An empty string yields zero bytes,
        /// which Upload logs and drops.
        /// </summary>
        private void OnSpeechToTextNoteSave(SpeechToTextNoteSaveEvent speechToTextNoteShareEvent)
        {
            if (speechToTextNoteShareEvent != null)
            {
                Debug.Log("[NoteUploadHelper][OnSpeechToTextNoteSave] Contents : " + speechToTextNoteShareEvent.text);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(speechToTextNoteShareEvent.text);
                Upload(bytes, "speechtext", "Speechtext", "txt");
            }
        }

        /// <summary>
        /// This is async void, so the encryptions are awaited without blocking, and other save
        /// events can run between the awaits and move maxImageFileIndex.
        /// </summary>
        private async void OnScreenCaptureNoteSave(ScreenCaptureNoteSaveEvent captureNoteShareEvent)
        {
            Debug.Log("[NoteUploadHelper::OnScreenCaptureNoteSave] maxImageFileIndex: " + (maxImageFileIndex + 1));
            // Reserves this capture's index before any await. With the field at 4, this capture
            // takes 5 and its file becomes "Image-5-{height}p.png".
            var tempImageIndex = ++maxImageFileIndex;

            // Prepare the thumbnail before encryption to reduce the memory footprint
            var tempResizedImgData = ResizeToThumbnail(captureNoteShareEvent.pngData);

            // Prepare for uploading thumbnail later if the screen caputre upload completes
            var tempEncData = await SecurityUtils.EncryptBinaryAsync(captureNoteShareEvent.pngData,
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key,
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
            // Both payloads use the same room key and IV. The encrypted thumbnail is held by the
            // closure below and sent only from the completion callback.
            var tempEncResizedImgData = await SecurityUtils.EncryptBinaryAsync(tempResizedImgData,
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key,
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
            // The PNG height becomes the "{height}p" part of both the image and thumbnail names;
            // for example, 1080 gives "-1080p".
            var verticalResolution = captureNoteShareEvent.pngHeight;
            // GetUploadImageName reads the shared field. It is set to this capture's reserved
            // index only for the synchronous naming inside UploadImage, then restored to whatever
            // value it held after the awaits.
            var tempLatestIndex = maxImageFileIndex;
            maxImageFileIndex = tempImageIndex;
            UploadImage(tempEncData, 
                    "screenshot", 
                    "Image", 
                    verticalResolution, 
                    "png", 
                    captureNoteShareEvent.showContentWindow, 
                    captureNoteShareEvent.imageNotePosition, 
                    captureNoteShareEvent.imageNoteRotation,
                    () =>
                    {
                        Debug.Log("[NoteUploadHelper::OnScreenCaptureNoteSave] Screen capture uploaded, try to upload thumbnail");
                        // Same swap as above, so the thumbnail reuses this capture's index rather
                        // than the field's current value and both files share one number. The
                        // field is put back right after.
                        var tempCbLatestIndex = maxImageFileIndex;
                        maxImageFileIndex = tempImageIndex;
                        UploadThumbnailImage(tempEncResizedImgData, verticalResolution);
                        maxImageFileIndex = tempCbLatestIndex;
                    });
            maxImageFileIndex = tempLatestIndex;

            // Both sizes are of the encrypted payloads, not the raw PNGs.
            Debug.Log("[NoteUploadHelper::OnScreenCaptureNoteSave] Original screen capture size : " + tempEncData.Length + ", thumbnail size : " + tempEncResizedImgData.Length);
        }

        /// <summary>
        /// Sends the encrypted thumbnail to the same "screenshot" folder as the full image. The
        /// outcome is only logged; no upload start, complete or error event is raised.
        /// </summary>
        private void UploadThumbnailImage(byte[] inData, int inVertRes)
        {
            Debug.Log("[NoteUploadHelper::UploadThumbnailImage][Enter]");

            var uploadDataInfo = new RawDataAndTokenData();
            // The extension "png_tmbnl" gives names like "Image-5-1080p.png_tmbnl", built from
            // maxImageFileIndex as set by the caller.
            uploadDataInfo.filename = GetUploadImageName("Image", "png" + thumbnailPostFix, inVertRes);
            uploadDataInfo.folder = "screenshot";
            uploadDataInfo.underFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            uploadDataInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadDataInfo.data = inData;

            var uploadThumbnailFileServiceHelper = new VrMeetingWebServiceHelper();
            uploadThumbnailFileServiceHelper.UploadRawDataWithTokenRequest(
                                                uploadDataInfo,
                                                inStr =>
                                                {
                                                    Debug.Log("[NoteUploadHelper::UploadThumbnailImage] Upload thumbnail complete");
                                                }, 
                                                inErr =>
                                                {
                                                    Debug.Log("[NoteUploadHelper::UploadThumbnailImage] Upload thumbnail failed, err : " + inErr);
                                                }
            );

            Debug.Log("[NoteUploadHelper::UploadThumbnailImage][Leave]");
        }

        /// <summary>
        /// Shared path for plain-file uploads. Null or empty data is rejected before
        /// UploadStartEvent, so a skipped upload produces no start, complete or error event.
        /// </summary>
        private void Upload(byte[] uploadData, string folderName, string type, string extension)
        {
            if (uploadData == null)
            {
                Debug.LogError("Upload data is null, skip uploading");
                return;
            }
            if (uploadData.Length == 0)
            {
                Debug.LogError("Upload data <= 0, skip uploading");
                return;
            }
            Debug.Log("[NoteUploadHelper::Upload] Try to upload byte size : " + uploadData.Length);

            CommonComponent.EventBus.TriggerEvent(new UploadStartEvent(null));

            // The user's id names the private folder placed under the upload folder.
            var folderNameUnderRoom = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            Debug.Log("[NoteUploadHelper::Upload] Get private folder name : " + folderNameUnderRoom);

            var uploadDataInfo = new RawDataAndTokenData();
            // This is a timestamp name rather than an index, so these files never affect the image
            // index scan.
            uploadDataInfo.filename = GetUploadName(type, extension);
            uploadDataInfo.folder = folderName;
            uploadDataInfo.underFolder = folderNameUnderRoom;
            uploadDataInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadDataInfo.data = uploadData;

            var uploadFileServiceHelper = new VrMeetingWebServiceHelper();
            uploadFileServiceHelper.UploadRawDataWithTokenRequest(uploadDataInfo, OnUploadDataComplete, OnUploadDataError);
        }

        /// <summary>
        /// Error handler for Upload. It closes the earlier UploadStartEvent with a matching error
        /// event.
        /// </summary>
        void OnUploadDataError(string p_str)
        {
            Debug.LogErrorFormat("[NoteUploadHelper::OnUploadDataError] upload fail : {0}", p_str);
            CommonComponent.EventBus.TriggerEvent(new UploadErrorEvent(null));
        }

        /// <summary>
        /// Completion handler for Upload. It closes the earlier UploadStartEvent with a matching
        /// complete event.
        /// </summary>
        void OnUploadDataComplete(string p_str)
        {
            Debug.Log("[NoteUploadHelper::OnUploadDataComplete] upload complete");
            CommonComponent.EventBus.TriggerEvent(new UploadCompleteEvent(null));
        }

        
        // Upload

        private void UploadImage(byte[] uploadData, string folderName, string type, int verticalResolution, string extension, bool showContentWindow, Vector3 imagePosition, Quaternion imageRotation, CallbackDefs.VoidDelegate inCb = null)
        {
            // Null or empty data returns before the callback is stored or any event is raised.
            if (uploadData == null)
            {
                Debug.LogError("[NoteUploadHelper::UploadImage] Upload data is null, skip uploading");
                return;
            }
            if (uploadData.Length == 0)
            {
                Debug.LogError("[NoteUploadHelper::UploadImage] Upload data <= 0, skip uploading");
                return;
            }

            // The callback sits in a single field and is run at most once by a completion handler,
            // then cleared. The error handler doesn't run it.
            uploadImageCb = inCb;

            Debug.Log("[NoteUploadHelper::UploadImage] Try to upload byte size : " + uploadData.Length);

            CommonComponent.EventBus.TriggerEvent(new UploadStartEvent(null));

            var folderNameUnderRoom = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            Debug.Log("[NoteUploadHelper::UploadImage] Get private folder name : " + folderNameUnderRoom);

            var uploadDataInfo = new RawDataAndTokenData();
            // The name is built from maxImageFileIndex as it stands now, which is why
            // OnScreenCaptureNoteSave sets the field just before calling.
            uploadDataInfo.filename = GetUploadImageName(type, extension, verticalResolution);
            Debug.Log("[NoteUploadHelper::UploadImage] uploadDataInfo.filename : " + uploadDataInfo.filename);
            uploadDataInfo.folder = folderName;
            uploadDataInfo.underFolder = folderNameUnderRoom;
            uploadDataInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadDataInfo.data = uploadData;

            // The filename is announced before the request is sent, so listeners learn it even if
            // the upload later fails.
            CommonComponent.EventBus.TriggerEvent(new ScreenCaptureFilenameCreatedEvent(uploadDataInfo.filename));

            var uploadFileServiceHelper = new VrMeetingWebServiceHelper();
            if (showContentWindow)
            {
                // The pose is stored under the filename so the completion path can place the
                // content window. Dictionary.Add throws if an entry with the same filename is
                // still pending.
                currentUploadImagePosition.Add(uploadDataInfo.filename, imagePosition);
                currentUploadImageRotation.Add(uploadDataInfo.filename, imageRotation);
                uploadFileServiceHelper.UploadRawDataWithTokenRequest(uploadDataInfo, OnUploadImageDataCompleteShowContentWindow, OnUploadImageDataError);
            }
            else
            {
                uploadFileServiceHelper.UploadRawDataWithTokenRequest(uploadDataInfo, OnUploadImageDataComplete, OnUploadImageDataError);
            }
        }

        /// <summary>
        /// Shape of the JSON reply from the upload request. Only data, the stored file's name, is
        /// read.
        /// </summary>
        [System.Serializable]
        struct UploadImageDataCompleteCallbackData
        {
            public string version;
            public string data;
            public string error;
        }

        /// <summary>
        /// Pushes the returned name, then fetches the file list. OnGetFileListRequestComplete pops
        /// that name to find the pose saved in UploadImage, so the returned name must equal the
        /// filename used as the key.
        /// </summary>
        void OnUploadImageDataCompleteShowContentWindow(string message)
        {
            Debug.Log("[NoteUploadHelper::OnUploadImageDataCompleteShowContentWindow] Upload image complete: " + message);

            // Get the file list to show content window
            var resultData = JsonConvert.DeserializeObject<UploadImageDataCompleteCallbackData>(message);
            Debug.Log("[NoteUploadHelper::OnUploadImageDataCompleteShowContentWindow] Image name: " + resultData.data);
            uploadedImageFileNames.Push(resultData.data);

            CommonComponent.EventBus.TriggerEvent(new UploadCompleteEvent(null));
            CommonComponent.EventBus.TriggerEvent(new ScreenCaptureUploadCallbackEvent());

            GetFileListToOpenPicContentWindow();

            if (uploadImageCb != null)
            {
                Debug.Log("[NoteUploadHelper::OnUploadImageDataCompleteShowContentWindow] Execute callback");
                uploadImageCb();
                uploadImageCb = null;
            }
        }

        /// <summary>
        /// Raises the same events and runs the same callback as the content-window path, without
        /// the list fetch.
        /// </summary>
        void OnUploadImageDataComplete(string message)
        {
            Debug.Log("[NoteUploadHelper::OnUploadImageDataComplete] upload image complete: " + message);

            CommonComponent.EventBus.TriggerEvent(new UploadCompleteEvent(null));
            CommonComponent.EventBus.TriggerEvent(new ScreenCaptureUploadCallbackEvent());

            if (uploadImageCb != null)
            {
                Debug.Log("[NoteUploadHelper::OnUploadImageDataComplete] Execute callback");
                uploadImageCb();
                uploadImageCb = null;

            }
        }

        /// <summary>
        /// ScreenCaptureUploadCallbackEvent is raised here too, so its listeners hear about every
        /// finished capture upload, whether it succeeded or failed.
        /// </summary>
        void OnUploadImageDataError(string p_str)
        {
            Debug.LogErrorFormat("[NoteUploadHelper::OnUploadImageDataError] upload fail : {0}", p_str);
            CommonComponent.EventBus.TriggerEvent(new UploadErrorEvent(null));
            CommonComponent.EventBus.TriggerEvent(new ScreenCaptureUploadCallbackEvent());
        }

        private string GetUploadName(string type, string extension)
        {
            // Uses UTC time on a 12-hour clock with an AM/PM marker. The en-US culture keeps the
            // marker and digits independent of the device locale.
            string timeSpanStr = DateTime.UtcNow.ToString("dd_MM_yyyy_hh_mm_ss_tt", new CultureInfo("en-US"));
            // For example, type "Speechtext" with extension "txt" gives
            // "Sync_Speechtext_<timestamp>.txt".
            return $"Sync_{type}_{timeSpanStr}.{extension}";
        }

        private string GetUploadImageName(string type, string extension, int verticalResolution)
        {
            // For example, index 5 and height 1080 give "Image-5-1080p.png".
            return $"{type}-{maxImageFileIndex}-{verticalResolution}p.{extension}";
        }

        private string GetUploadWhiteboardName(string type, string extension, int verticalResolution)
        {
            // The caller passes the snapshot's own file name as type, so each whiteboard name
            // counts separately, e.g. "{fileName}-4-720p.png".
            return $"{type}-{maxWhiteboardFileIndex}-{verticalResolution}p.{extension}";
        }

        /// <summary>
        /// Requests the listing with an empty filepath and the user's id. Results and errors go to
        /// the callbacks the caller supplies.
        /// </summary>
        private void GetFileListWebRequest(VrMeetingWebServiceHelper.GetFileListRequestCb inCb, CallbackDefs.StringDelegate inErr)
        {
            Debug.Log("[NoteUploadHelper::GetFileListWebRequest][Enter]");

            var tempGetFileListInData = new FileAndTokenData();
            tempGetFileListInData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempGetFileListInData.filepath = "";
            tempGetFileListInData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            var tempWebServiceHelper = new VrMeetingWebServiceHelper();
            tempWebServiceHelper.GetFileListRequest(tempGetFileListInData, inCb, inErr);

            Debug.Log("[NoteUploadHelper::GetFileListWebRequest][Leave]");
        }

        /// <summary>
        /// Same request as GetFileListWebRequest, but wired to the content-window handlers.
        /// </summary>
        void GetFileListToOpenPicContentWindow()
        {
            Debug.Log("[NoteUploadHelper::GetFileListToOpenPicContentWindow]");

            var tempGetFileListInData = new FileAndTokenData();
            tempGetFileListInData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempGetFileListInData.filepath = "";
            tempGetFileListInData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            var tempWebServiceHelper = new VrMeetingWebServiceHelper();
            tempWebServiceHelper.GetFileListRequest(tempGetFileListInData, OnGetFileListRequestComplete, OnGetFileListRequestError);
        }

        /// <summary>
        /// The stack is last-in first-out, so each list reply is paired with the most recently
        /// completed content-window upload. Its pose entries are removed once read, and a file
        /// whose name matches opens a picture window on the right hand at that pose.
        /// </summary>
        void OnGetFileListRequestComplete(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            Debug.Log("[NoteUploadHelper::OnGetFileListRequestComplete]");

            var files = inEvent.files;
            Debug.Log("[NoteUploadHelper::OnGetFileListRequestComplete] File number: " + files.Length);

            var findFileName = uploadedImageFileNames.Pop();
            var imagePosition = currentUploadImagePosition[findFileName];
            var imageRotation = currentUploadImageRotation[findFileName];
            currentUploadImagePosition.Remove(findFileName);
            currentUploadImageRotation.Remove(findFileName);

            Debug.Log("[NoteUploadHelper::OnGetFileListRequestComplete] Wanna find the file: " + findFileName);

            for (var i = 0; i < files.Length; i++)
            {
                if (files[i].name == findFileName)
                {
                    Debug.Log("    -----------Found");
                    var picData = new PDSPicDataPackage(files[i], null, false);
                    CommonComponent.EventBus.TriggerEvent(new PDSCreatePicFileWindowEvent(CommonComponent.Hand.RIGHT, picData, imagePosition, imageRotation, true, null));
                }
            }
        }

        void OnGetFileListRequestError(string inErr)
        {
            Debug.LogError("[NoteUploadHelper::OnGetFileListRequestError] inErr : " + inErr);
        }

        /// <summary>
        /// Returns true only when the data manager exists, the local user exists, and that user's
        /// profile name is non-empty.
        /// </summary>
        private bool CheckLocalUserData()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData.Me != null && !string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Name))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #region
        /// <summary>
        /// Lowercases the names and the prefix, keeps names that start with the prefix and end in
        /// ".png", strips the prefix and everything from the next "-", and returns the largest part
        /// that parses as an int. For example, with prefix "image-", "Image-12-1080p.png" becomes
        /// "12-1080p.png", then "12". A null list, no matches or no parsable numbers return 0, and
        /// negative numbers never beat the starting 0.
        /// </summary>
        private int GetLatestImageFilenameIndex(FileOpUiEvents.SingleFileData[] inFiles, string prefixStr)
        {
            // Find the max "*.png" filename number
            if (inFiles == null)
            {
                return 0;
            }

            // Get filename in list
            prefixStr = prefixStr.ToLower();
            var imageFileNameList = new List<string>();
            for (int i = 0; i < inFiles.Length; i++)
            {
                var tempName = inFiles[i].name.ToLower();
                if (tempName.StartsWith(prefixStr) && tempName.EndsWith(".png"))
                {
                    // Replace removes every occurrence of the prefix in the name, not only the
                    // leading one.
                    tempName = tempName.Replace(prefixStr, "");

                    var findStr = "-";
                    var tempIndex = tempName.IndexOf(findStr);
                    if (tempIndex != -1)
                    {
                        tempName = tempName.Substring(0, tempIndex);
                    }

                    // Covers names with no "-" after the prefix; for example, "image-7.png" yields
                    // "7".
                    tempName = tempName.Replace(".png", "");

                    Debug.Log("[NoteUploadHelper::GetLatestImageFilenameIndex] add file name : " + tempName);
                    imageFileNameList.Add(tempName);
                }
            }
            if (imageFileNameList.Count <= 0)
            {
                return 0;
            }

            // Find the max number
            var tempMaxNum = 0;

            for (int i = 0; i < imageFileNameList.Count; i++)
            {
                var tempInt = 0;
                if (int.TryParse(imageFileNameList[i], out tempInt))
                {
                    if (tempInt > tempMaxNum)
                    {
                        tempMaxNum = tempInt;
                    }
                }
            }

            Debug.Log("[NoteUploadHelper::GetLatestImageFilenameIndex] tempMaxNum : " + tempMaxNum);
            return tempMaxNum;
        }

        #region Whiteboard
        #region Save Whiteboard Snapshot
        /// <summary>
        /// Each snapshot triggers a fresh listing, and the next index is one above the highest
        /// existing "{fileName}-N" PNG. For example, an existing "Board-3-720p.png" gives 4, so the
        /// upload is named "Board-4-720p.png".
        /// </summary>
        private void OnWhiteboardSnapshotSave(WhiteboardSnapshotSaveEvent inEvent)
        {
            GetFileListWebRequest(
                inData =>
                {
                    Debug.Log("[NoteSharingHelper:OnWhiteboardCaptureSave] uid:" + inEvent.uid);
                    var whiteboardSnapshotPrefixStr = inEvent.fileName + "-";
                    maxWhiteboardFileIndex = GetLatestImageFilenameIndex(inData.files, whiteboardSnapshotPrefixStr) + 1;
                    Debug.Log("[NoteSharingHelper:OnWhiteboardCaptureSave] maxWhiteboardFileIndex : " + maxWhiteboardFileIndex);
                    UploadWhiteboardSnapshot(inEvent.uid, inEvent.texture2D, inEvent.fileName);
                },
                inErr =>
                {
                    // A listing failure reports a failed result for this uid without raising any
                    // upload event.
                    OnWhiteboardCaptureSaveFailed(inEvent.uid, "[NoteUploadHelper::OnGetFileListRequestError] inErr : " + inErr);
                }
            );
        }

        /// <summary>
        /// Encodes the texture to PNG and encrypts it synchronously. Null or empty output reports
        /// failure before UploadStartEvent is raised.
        /// </summary>
        private void UploadWhiteboardSnapshot(long uid, Texture2D texture2D, string fileName)
        {
            byte[] encryptedData = SecurityUtils.EncryptBinary(texture2D.EncodeToPNG(),
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key,
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
            if (encryptedData == null)
            {
                OnWhiteboardCaptureSaveFailed(uid, "[NoteUploadHelper::UploadWhiteboardSnapshot] Upload data is null, skip uploading");
                return;
            }
            if (encryptedData.Length == 0)
            {
                OnWhiteboardCaptureSaveFailed(uid, "[NoteUploadHelper::UploadWhiteboardSnapshot] Upload data <= 0, skip uploading");
                return;
            }

            Debug.Log("[NoteUploadHelper][UploadWhiteboardSnapshot] Try to upload byte size : " + encryptedData.Length);
            CommonComponent.EventBus.TriggerEvent(new UploadStartEvent(null));

            var folderNameUnderRoom = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            Debug.Log("[NoteUploadHelper::UploadWhiteboardSnapshot] Get private folder name : " + folderNameUnderRoom);

            var uploadDataInfo = new RawDataAndTokenData();

            // The texture height supplies the "{height}p" part, and the index comes from the
            // listing just fetched.
            uploadDataInfo.filename = GetUploadWhiteboardName(fileName, "png", texture2D.height);
            Debug.Log("[NoteUploadHelper::UploadWhiteboardSnapshot] uploadDataInfo.filename : " + uploadDataInfo.filename);
            uploadDataInfo.folder = "screenshot";
            uploadDataInfo.underFolder = folderNameUnderRoom;
            uploadDataInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadDataInfo.data = encryptedData;

            var uploadFileServiceHelper = new VrMeetingWebServiceHelper();
            uploadFileServiceHelper.UploadRawDataWithTokenRequest(uploadDataInfo,
                message =>
                {
                    Debug.Log("[NoteUploadHelper:OnUploadSnapshotDataComplete] upload image complete: " + message);
                    CommonComponent.EventBus.TriggerEvent(new UploadCompleteEvent(null));
                    // On success, the result event carries the server reply for this uid.
                    CommonComponent.EventBus.TriggerEvent(new WhiteboardSnapshotSaveResultEvent(uid, true, message));
                },
                p_str =>
                {
                    // This UploadErrorEvent pairs with the earlier start event, and the failed
                    // result goes out through the common failure path.
                    CommonComponent.EventBus.TriggerEvent(new UploadErrorEvent(null));
                    OnWhiteboardCaptureSaveFailed(uid, "[NoteUploadHelper:OnUploadSnapshotDataError] upload fail :" + p_str);
                }
            );
        }

        /// <summary>
        /// All whiteboard failure paths end here, logging the message and raising a false result
        /// for the uid.
        /// </summary>
        void OnWhiteboardCaptureSaveFailed(long uid, string inErr)
        {
            Debug.LogError(inErr);
            CommonComponent.EventBus.TriggerEvent(new WhiteboardSnapshotSaveResultEvent(uid, false, inErr));
        }
        #endregion
        #endregion

        /// <summary>
        /// Blits the source into a temporary render texture and makes it active, because ReadPixels
        /// copies from the active render texture. Returns a new texture of the requested size,
        /// which ResizeToThumbnail then destroys after encoding.
        /// </summary>
        Texture2D ResizeTexture(Texture2D inTex2D, int inNewWidth, int inNewHeight)
        {
            // The third argument is the depth buffer bit count.
            var tempRt = new RenderTexture(inNewWidth, inNewHeight, 32);
            RenderTexture.active = tempRt;
            Graphics.Blit(inTex2D, tempRt);

            var tempResultTex2D = new Texture2D(inNewWidth, inNewHeight);
            tempResultTex2D.ReadPixels(new Rect(0, 0, inNewWidth, inNewHeight), 0, 0);
            tempResultTex2D.Apply();

            Destroy(tempRt);            
            return tempResultTex2D;
        }

        private byte[] ResizeToThumbnail(byte[] inOrgImgData)
        {
            Debug.Log("[NoteUploadHelper::ResizeToThumbnail][Enter]");

            // Target size of the longer side. For example, 1920x1080 becomes 128x72, and 1080x1920
            // becomes 72x128.
            var tempThumbnailAssumedSize = 128f;
            // A 2x2 placeholder; LoadImage replaces its size with that of the decoded image.
            var tempOrgTex2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            if (tempOrgTex2D.LoadImage(inOrgImgData))
            {
                tempOrgTex2D.Apply();

                Debug.Log("[NoteUploadHelper::ResizeToThumbnail] Input image width : " + tempOrgTex2D.width + ", height : " + tempOrgTex2D.height);
                var tempNewWidth = tempOrgTex2D.width;
                var tempNewHeight = tempOrgTex2D.height;
                // A square image falls to the else branch and becomes 128x128.
                if (tempOrgTex2D.width > tempOrgTex2D.height)
                {
                    tempNewWidth = (int)tempThumbnailAssumedSize;
                    // Float division keeps the aspect ratio before truncation: 128 / 1920 * 1080 =
                    // 72.
                    tempNewHeight = (int)(tempThumbnailAssumedSize / tempOrgTex2D.width * tempOrgTex2D.height);
                }
                else
                {
                    tempNewHeight = (int)tempThumbnailAssumedSize;
                    tempNewWidth = (int)(tempThumbnailAssumedSize / tempOrgTex2D.height * tempOrgTex2D.width);
                }

                Debug.Log("[NoteUploadHelper::ResizeToThumbnail] Resized image width : " + tempNewWidth + ", height : " + tempNewHeight);
                var tempResizedTex2D = ResizeTexture(tempOrgTex2D, tempNewWidth, tempNewHeight);
                // Unity textures hold native memory until destroyed, so the decoded source is
                // freed as soon as the resize is done.
                Destroy(tempOrgTex2D);

                Debug.Log("[NoteUploadHelper::ResizeToThumbnail][Leave]");
                var tempResizedData = tempResizedTex2D.EncodeToPNG();
                // The PNG bytes are already copied out, so the resized texture can be freed before
                // returning.
                Destroy(tempResizedTex2D);
                return tempResizedData;
            }
            else
            {
                // When decoding fails, the placeholder is freed and null is returned.
                Destroy(tempOrgTex2D);
                Debug.LogError("[NoteUploadHelper::ResizeToThumbnail][Leave] Return null");
                return null;
            }
        }

        #region Caches for Screen Capture
        /// <summary>
        /// Names returned by content-window uploads, each waiting for its file-list reply.
        /// </summary>
        private Stack<string> uploadedImageFileNames = new Stack<string>();
        /// <summary>
        /// Pose per pending filename, added in UploadImage and removed when the list reply is
        /// handled.
        /// </summary>
        private Dictionary<string, Vector3> currentUploadImagePosition = new Dictionary<string, Vector3>();
        private Dictionary<string, Quaternion> currentUploadImageRotation = new Dictionary<string, Quaternion>();
        /// <summary>
        /// Single slot for the completion callback of the latest UploadImage call.
        /// </summary>
        private CallbackDefs.VoidDelegate uploadImageCb;
        #endregion
        #endregion
    }
}
