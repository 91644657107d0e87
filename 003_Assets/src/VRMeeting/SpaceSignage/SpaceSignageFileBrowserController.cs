using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting.SpaceSignage
{
    // The file panel of a space signage: lists the user's images and videos and puts the chosen one on the signage.
    public class SpaceSignageFileBrowserController : MonoBehaviour
    {
        /// <summary>
        /// File types are decided by file name suffix only. The file contents are never checked.
        /// </summary>
        private static readonly string[] imageExtensions = new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff" };
        private static readonly string[] videoExtensions = new string[] { ".avi", ".mp4", ".mpg", ".mov", ".wmv", ".m3u8", ".ts", ".264" };

        [SerializeField]
        private Transform fileObjRoot = null;

        [SerializeField]
        private Button fileObjPrefab = null;

        private SpaceSignageController signageController = null;
        private List<GameObject> fileObjs = new List<GameObject>();

        /// <summary>
        /// Shows the panel again because OnClickFile hides it. Then it asks for the file list of
        /// the current room and user.
        /// </summary>
        public void InitBrowserControllerAndCreateFileObjs(SpaceSignageController inController)
        {
            Debug.Log("[SpaceSignageFileBrowserController][InitBrowserControllerAndCreateFileObjs]");
            signageController = inController;
            gameObject.SetActive(true);

            FileAndTokenData data = new FileAndTokenData();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.filepath = "";
            data.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            webHelper.GetFileListRequest(data, OnGetFileListComplete, OnGetFileListError);
        }

        private void OnGetFileListComplete(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            // Old buttons are removed before the checks below. A failed or empty response leaves
            // the panel empty.
            for (int i = 0; i < fileObjs.Count; i++)
            {
                Destroy(fileObjs[i]);
            }
            fileObjs.Clear();

            if (null == inEvent || null == inEvent.files || null == fileObjPrefab || null == signageController)
            {
                return;
            }

            List<FileCategory> categories = signageController.GetCategoryList();
            foreach (FileOpUiEvents.SingleFileData file in inEvent.files)
            {
                FileCategory category = GetFileCategory(file.name);
                // Only the categories the signage lists in its inspector are shown.
                if (category == FileCategory.None || !categories.Contains(category))
                {
                    continue;
                }

                Button fileObj = Instantiate(fileObjPrefab, fileObjRoot);
                Text label = fileObj.GetComponentInChildren<Text>();
                if (null != label)
                {
                    label.text = file.name;
                }
                // The foreach variable is new on each pass, so every button keeps its own file and
                // category.
                fileObj.onClick.AddListener(() => OnClickFile(file, category));
                fileObjs.Add(fileObj.gameObject);
            }
        }

        private void OnGetFileListError(string inErr)
        {
            Debug.LogError("[SpaceSignageFileBrowserController][OnGetFileListError] " + inErr);
        }

        private void OnClickFile(FileOpUiEvents.SingleFileData inFile, FileCategory inCategory)
        {
            if (inCategory == FileCategory.Video)
            {
                signageController.SetVideoAndSaveToServer(inFile);
            }
            else
            {
                // An empty URL is passed on when the file has no blob data. No texture is given,
                // so the controller downloads from the URL.
                signageController.SetImageAndSaveToServer(GetImageUrl(inFile.blobData), null);
            }
            gameObject.SetActive(false);
        }

        private string GetImageUrl(FileOpUiEvents.FileBlobInfoData inBlobData)
        {
            if (null == inBlobData)
            {
                return string.Empty;
            }

            // A CDN URL is used first. Otherwise the blob URL is built with the fast area key, or
            // with an empty key when the manager is not a VRMeetingWebRequestManager.
            if (!string.IsNullOrEmpty(inBlobData.cdnServiceURL))
            {
                return inBlobData.cdnServiceURL;
            }

            VRMeetingWebRequestManager webRequestMgr = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
            return inBlobData.GetBlobUrl(null != webRequestMgr ? webRequestMgr.GetFastAreaKey() : string.Empty);
        }

        private static FileCategory GetFileCategory(string inFilename)
        {
            // The match ignores case. "Clip.MP4" gives Video, "photo.JPG" gives Image, and
            // "notes.txt" or a null name gives None.
            string name = string.IsNullOrEmpty(inFilename) ? string.Empty : inFilename.ToLower();
            foreach (string ext in imageExtensions)
            {
                if (name.EndsWith(ext))
                {
                    return FileCategory.Image;
                }
            }
            foreach (string ext in videoExtensions)
            {
                if (name.EndsWith(ext))
                {
                    return FileCategory.Video;
                }
            }
            return FileCategory.None;
        }
    }
}
