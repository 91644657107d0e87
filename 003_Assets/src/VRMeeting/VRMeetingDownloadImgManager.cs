using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Data;
using FileOpUiEvents = VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting
{
    /// <summary>
    /// Downloads the images shown by the file displayers and picture menus, from a blob url or from the web server.
    /// </summary>
    public class VRMeetingDownloadImgManager : ManagerComponent<VRMeetingDownloadImgManager>
    {
        private VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();

        /// <summary>
        /// An empty or null url calls inErrorCb if one is given and returns null, so callers must
        /// allow a null Coroutine. Timeout defaults to 60 here and to 20 for token downloads.
        /// </summary>
        public Coroutine DownloadImgFromUrl(string inUrl, FileOpUiEvents.DownloadFileBtnClickEvent inLandingData,
            CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb = null,
            int inTimeout = 60, bool saveToFile = false, Action<float> inProgressCb = null, string inPath = "")
        {
            if (string.IsNullOrEmpty(inUrl))
            {
                Debug.LogError("[VRMeetingDownloadImgManager][DownloadImgFromUrl] url is empty");
                if (null != inErrorCb)
                {
                    inErrorCb("url is empty");
                }
                return null;
            }

            // Only the length is logged, not the url.
            Debug.Log("[VRMeetingDownloadImgManager][DownloadImgFromUrl] url length : " + inUrl.Length);
            return webServiceHelper.DownloadFromUrl(inUrl, inLandingData, inCb, inDownloadCb, inErrorCb, inTimeout, saveToFile, inProgressCb, inPath);
        }

        public Coroutine DownloadFileWithTokenRequestEx(FileAndTokenData inData, FileOpUiEvents.DownloadFileBtnClickEvent inLandingData,
            CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDownloadCb, CallbackDefs.StringDelegate inErrorCb,
            int inTimeout = 20, bool saveToFile = false, Action<float> inProgressCb = null)
        {
            // A null inData is still forwarded; only the log line handles it.
            Debug.Log("[VRMeetingDownloadImgManager][DownloadFileWithTokenRequestEx] file : " + (null != inData ? inData.filepath : ""));
            return webServiceHelper.DownloadFileWithTokenRequestEx(inData, inLandingData, inCb, inDownloadCb, inErrorCb, inTimeout, saveToFile, inProgressCb);
        }

        public void CancelDownload(Coroutine inCoroutine)
        {
            // A null coroutine, such as the one returned for an empty url, is ignored.
            if (null != inCoroutine)
            {
                webServiceHelper.CancelDownloadImmediately(inCoroutine);
            }
        }
    }
}
