/*
 * Opens a picture from the shared file room by downloading it into a local temp folder. ShowPic
 * stores the file name, folder and blob info for later reads, then RequestOpenPicFile picks a
 * source. It uses the blob service URL for the fastest area when one can be built, and otherwise a
 * token-based download from the web server. Both paths hand the same landing-path event and
 * completion callback to VRMeetingDownloadImgManager, and failures go through
 * OnDownloadPictureError.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    public class PicMenuModel
    {
        private string filename;
        private string underFolder;
        private FileBlobInfoData blobInfoData;

        public string Filename
        {
            get { return filename; }
        }

        public string UnderFolder
        {
            get { return underFolder; }
        }

        public FileBlobInfoData BlobInfoData
        {
            get { return blobInfoData; }
        }

        #region Request

        /// <summary>
        /// The fields are set before the request, so the getters report the requested picture even
        /// while the download is still running.
        /// </summary>
        public void ShowPic(string filename, string underFolder, FileBlobInfoData inBlobInfoData, WebRequestDownloadComplete completeCb)
        {
            this.filename = filename;
            this.underFolder = underFolder;
            this.blobInfoData = inBlobInfoData;
            RequestOpenPicFile(filename, underFolder, inBlobInfoData, completeCb);
        }

        private void RequestOpenPicFile(string inFilename, string inUnderFolder, FileBlobInfoData inBlobInfoData, WebRequestDownloadComplete inCb)
        {
            VRMeetingWebRequestManager webRequestManger = CommonComponent.ManagerComponent<WebRequestManager>.Instance 
                as VRMeetingWebRequestManager;

            string area = string.Empty;
            string blobKey = string.Empty;
            // If the manager is not a VRMeetingWebRequestManager, the as-cast gives null and area
            // stays empty, which forces the web-server path below.
            if (null != webRequestManger)
            {
                area = webRequestManger.GetFastAreaKey();
            }

            // The blob URL is built only when blob info exists, its service URL is non-empty and
            // an area key was found; any missing piece leaves blobKey empty.
            if ((null != inBlobInfoData) && (null != inBlobInfoData.blobServiceURL) && (0 < inBlobInfoData.blobServiceURL.Length)
                && (false == string.IsNullOrEmpty(area)))
            {
                blobKey = inBlobInfoData.GetBlobUrl(area);
            }

            Debug.Log("[PicMenuModel][RequestOpenPicFile] Fast url : " + blobKey);

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            VRMeeting.Events.UI.FileOpUiEvents.DownloadFileBtnClickEvent downloadFileBtnClickEvent = new VRMeeting.Events.UI.FileOpUiEvents.DownloadFileBtnClickEvent();

            string fileName = inFilename;

            string folder = Path.Combine(Application.persistentDataPath, "temp");
            string fileLandingPath = Path.Combine(folder, fileName);

            // Backslashes become forward slashes before the directory is created, so temp\a\b.png
            // becomes temp/a/b.png.
            string rePath = PathProcess(fileLandingPath);
            Directory.CreateDirectory(Path.GetDirectoryName(rePath));

            downloadFileBtnClickEvent.landingPath = rePath;
            downloadFileBtnClickEvent.filename = fileName;
            downloadFileBtnClickEvent.underFolder = inUnderFolder;

            if (true == string.IsNullOrEmpty(blobKey))
            {
                Debug.Log("[PicMenuModel][RequestOpenPicFile] Blob URL is empty, download from web server");

                FileAndTokenData fileAndTokenData = new FileAndTokenData();
                fileAndTokenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // This reads the filename field, which ShowPic set to the same value as inFilename
                // just before calling here.
                fileAndTokenData.filepath = filename;
                fileAndTokenData.underFolder = inUnderFolder;
                CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance.DownloadFileWithTokenRequestEx(
                    fileAndTokenData, downloadFileBtnClickEvent, null, inCb, OnDownloadPictureError, 20);
            }
            else
            {
                Debug.Log("[PicMenuModel][RequestOpenPicFile] Download from blob URL");

                {
                    CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance.DownloadImgFromUrl(
                        blobKey, downloadFileBtnClickEvent, null, inCb, OnDownloadPictureError, 60);
                }
            }
        }

        private string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }

        #endregion

        #region private functions

        private void OnDownloadPictureError(string inError)
        {
            Debug.LogError("[PicMenuModel][OnDownloadPictureError] Error : " + inError);
            // Listeners get a FileRequestErrorEvent with an empty message; the error text only
            // goes to the log.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.FileRequestErrorEvent(""));
        }

        #endregion
    }
}
