using System;
using CallbackDefs;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.WebRequest
{
    // Asks the backend for the HLS data of a movie in the user's personal storage.
    public class WebRequestPersonalVideoHelper
    {
        /// <summary>
        /// Only one pending request per instance. A second call before the first answers replaces
        /// these callbacks, and both answers go to the newer ones.
        /// </summary>
        private Action<MovieHlsData> onComplete = null;
        private StringDelegate onError = null;

        public void RequestMovieFileHlsData(string inFilename, string inUnderFolder, Action<MovieHlsData> inCb, StringDelegate inErrorCb)
        {
            FileNameTokenUid data = new FileNameTokenUid();
            data.filepath = inFilename;
            data.underFolder = inUnderFolder;
            // Needs SessionData.CurrentFileRoomData to be set; a null there throws before any
            // request is sent.
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (null != VRMeetingDataManager.instance.UsersData.Me)
            {
                data.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[WebRequestPersonalVideoHelper][RequestMovieFileHlsData] Unable to get user ID");
                data.Uid = "1";
            }
            data.PageIndex = 1;

            onComplete = inCb;
            onError = inErrorCb;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            helper.OpenHlsMovieFileRequest(data, OnRequestComplete, OnRequestError);
        }

        private void OnRequestComplete(string inStr)
        {
            // A null parse result goes to the error callback with the raw answer appended.
            MovieHlsData hlsData = JsonUtility.FromJson<MovieHlsData>(inStr);
            if (null == hlsData)
            {
                OnRequestError("Unable to parse movie hls data : " + inStr);
                return;
            }

            if (null != onComplete)
            {
                onComplete.Invoke(hlsData);
            }
        }

        private void OnRequestError(string inStr)
        {
            if (null != onError)
            {
                onError.Invoke(inStr);
            }
        }
    }
}
