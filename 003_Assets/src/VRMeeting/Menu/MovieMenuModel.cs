/*
 * Asks the server to open a movie file from the current file room, either as an RTSP stream or as
 * HLS, and keeps the file name, folder and latest HLS details for later reads. The Show methods
 * record caller state and then call the matching Open method. That method builds a
 * FileNameTokenUid request from the session token and the local user's profile id and hands it to
 * VrMeetingWebServiceHelper. The caller's callback is passed on for the success path. Failures are
 * logged and announced through EventBus as a FileRequestErrorEvent.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Data;
using VRMeeting.Enums;
using VRMeeting.Events.UI;
using CommonComponent;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Movie menu model
    /// </summary>
    public class MovieMenuModel
    {
        private string filename;
        private string underFolder;
        private string currentRtspUrl = "";
        /// <summary>
        /// Snapshot of the most recent HLS request. ShowMovieHls replaces it with a new object each
        /// time rather than updating the old one in place.
        /// </summary>
        private MovieHlsData currentMovieHlsData;
        /// <summary>
        /// Caller-supplied flag stored by ShowMovieHls; this class only keeps it and exposes it
        /// through PauseForMonitor.
        /// </summary>
        private bool pauseForMonitor;
        /// <summary>
        /// File name
        /// </summary>
        public string Filename { get { return filename; } set { filename = value; } }
        /// <summary>
        /// Folder which file is under(cloud)
        /// </summary>
        public string UnderFolder { get { return underFolder; } set { underFolder = value; } }

        /// <summary>
        /// Rtsp/Hls Url
        /// </summary>
        public string CurrentRtspUrl { get { return currentRtspUrl; } set { currentRtspUrl = value; } }
        public MovieHlsData CurrentMovieHlsData { get { return currentMovieHlsData; } set { currentMovieHlsData = value; } }
        public bool PauseForMonitor { get { return pauseForMonitor; } set { pauseForMonitor = value; } }

        public void ShowMovieRtsp(string inFilename, string inUnderFolder, string inUrl, CallbackDefs.StringDelegate completeCb)
        {
            //rtsp 傳入的url 可用空字串
            filename = inFilename;
            OpenMovieFileRtsp(inFilename, inUnderFolder, completeCb);
        }

        public void ShowMovieHls(string inFilename, string inUnderFolder, string inUrl, bool inPauseForMonitor, CallbackDefs.StringDelegate completeCb)
        {
            // Unity's Debug.Assert only logs, and only in builds with assertions enabled, so an
            // empty URL does not stop the request below.
            Debug.Assert(inUrl != "");
            filename = inFilename;
            currentMovieHlsData = new MovieHlsData();
            currentMovieHlsData.filename = inFilename;
            currentMovieHlsData.underFolder = inUnderFolder;
            currentMovieHlsData.hlsUrl = inUrl;
            // Both URL fields of the snapshot receive the same input value.
            currentMovieHlsData.mediaServiceURL = inUrl;
            pauseForMonitor = inPauseForMonitor;
            OpenMovieFileHls(inFilename, inUnderFolder, completeCb);
        }

        public void OpenMovieFileRtsp(string inFilename, string inUnderFolder, CallbackDefs.StringDelegate completeCb)
        {
            filename = inFilename;
            underFolder = inUnderFolder;

            //request movie url
            FileNameTokenUid uploadData = new FileNameTokenUid();
            uploadData.filepath = filename;
            uploadData.underFolder = inUnderFolder;
            // CurrentFileRoomData is read without a null check, so a file room must already be set
            // before this is called.
            uploadData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                uploadData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                // With no local user the request still goes out, using the literal id "1" after
                // logging an error.
                uploadData.Uid = "1";
            }
            uploadData.PageIndex = 1;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            // completeCb is forwarded unchanged for the success path, while errors are routed to
            // this class's own handler.
            helper.OpenMovieFileRequest(uploadData, completeCb, OnOpenMovieRtspError);
        }

        private void OnOpenMovieRtspError(string str)
        {
            Debug.LogError("OnOpenMovieRtspError: " + str);
            // Listeners of FileRequestErrorEvent get no details; the error text only reaches the
            // log.
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

        public void OpenMovieFileHls(string inFilename, string inUnderFolder, CallbackDefs.StringDelegate completeCb)
        {
            Debug.Log("[MovieMenuModel::OpenMovieFileHls]");

            filename = inFilename;
            underFolder = inUnderFolder;

            FileNameTokenUid uploadData = new FileNameTokenUid();
            uploadData.filepath = filename;
            uploadData.underFolder = inUnderFolder;
            uploadData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                uploadData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                uploadData.Uid = "1";
            }
            uploadData.PageIndex = 1;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            // Same request shape as the RTSP path; only the helper method and the error handler
            // differ.
            helper.OpenHlsMovieFileRequest(uploadData, completeCb, OnOpenMovieHlsError);
        }

        private void OnOpenMovieHlsError(string inStr)
        {
            Debug.LogError("[MovieMenuModel::OnOpenMovieHlsError: " + inStr);
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

    }
}
