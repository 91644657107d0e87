/*
 * Turns each LogUploadedEvent into an encrypted issue-report file on the web service. The ticket
 * number and room id are joined into text and encrypted with the current file room's key and iv.
 * Upload then names the file, targets an IssueReport folder under the user's private folder, and
 * sends it with the room's token. UploadStartEvent is raised before the request, followed by
 * UploadCompleteEvent or UploadErrorEvent from the callbacks. Without file room data nothing is
 * sent and only a warning is logged.
 */
using System;
using CommonComponent;
using System.Globalization;
using VRMeeting.Events.Log;
using VRMeeting.Events.UI;
using VRMeeting.Data;

namespace VRMeeting.LogUpload
{
    public class VRMeetingLogTicketUploadHelper : UnityEngine.MonoBehaviour
    {
        private void OnEnable()
        {
            EventBus.StartListeningEvent<LogUploadedEvent>(OnLogUploaded);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LogUploadedEvent>(OnLogUploaded);
        }

        private void OnLogUploaded(LogUploadedEvent theEvent)
        {
            // Two lines separated by CRLF, e.g. ticket 42 in room R1 gives "42\r\nR1".
            string data = string.Format("{0}\r\n{1}", theEvent.ticketNumber.ToString(), theEvent.roomId);
            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(data);

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                byte[] encryptByteData = VRMeeting.Security.SecurityUtils.EncryptBinary(byteData,
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key,
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
                Upload(encryptByteData, "IssueReport", "IssueReport", "txt", theEvent.ticketNumber);
            }
            else
            {
                UnityEngine.Debug.LogWarning("[VRMeetingLogTicketUploadHelper][OnLogUploaded] Failed to get room data. You may be in lobby or not sign in.");
            }
        }

        private void Upload(byte[] uploadData, string folderName, string type, string extension, int ticketNumber)
        {
            UnityEngine.Debug.Log("[VRMeetingLogTicketUploadHelper][Upload] Upload ticket: " + ticketNumber.ToString());

            // Null or empty data returns before UploadStartEvent, so listeners see no start,
            // complete or error event for it.
            if (uploadData == null)
            {
                UnityEngine.Debug.LogError("[VRMeetingLogTicketUploadHelper][Upload] Upload data is null, skip uploading");
                return;
            }

            if (uploadData.Length == 0)
            {
                UnityEngine.Debug.LogError("VRMeetingLogTicketUploadHelper][Upload] Upload data <= 0, skip uploading");
                return;
            }
           
            UnityEngine.Debug.Log("[VRMeetingLogTicketUploadHelper][Upload] Try to upload byte size : " + uploadData.Length.ToString());
            EventBus.TriggerEvent(new UploadStartEvent(null));
            
            // The user's TellemexId names the subfolder below folderName that receives the file.
            string privateInFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            UnityEngine.Debug.Log("[VRMeetingLogTicketUploadHelper][Upload] Get private folder name : " + privateInFolder);
            
            RawDataAndTokenData uploadPara = new RawDataAndTokenData();
            uploadPara.filename = GetUploadName(type, extension, ticketNumber);
            uploadPara.folder = folderName;
            uploadPara.underFolder = privateInFolder;
            uploadPara.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadPara.data = uploadData;

            VrMeetingWebServiceHelper vrMeetingWebService = new VrMeetingWebServiceHelper();
            vrMeetingWebService.UploadRawDataWithTokenRequest(uploadPara, OnUploadIssueTicketComplete, OnUploadIssueTicketError);
        }
        
        private string GetUploadName(string type, string extension, int ticketNumber)
        {
            // UTC time on a 12-hour clock with an AM/PM marker. The en-US culture keeps the marker
            // as AM or PM on any device culture; 14:05:09 UTC gives 02_05_09_PM for the time part.
            string timeString = System.DateTime.UtcNow.ToString("dd_MM_yyyy_hh_mm_ss_tt", new CultureInfo("en-US"));
            // Result: Sync_<type>_<ticket>_<time>.<extension>, e.g.
            // Sync_IssueReport_42_..._02_05_09_PM.txt.
            return string.Format("Sync_{0}_{1}_{2}.{3}", type, ticketNumber, timeString, extension);
        }

        private void OnUploadIssueTicketError(string p_str)
        {
            UnityEngine.Debug.LogErrorFormat("[VRMeetingLogTicketUploadHelper][OnUploadIssueTicketError] upload fail : {0}", p_str);
            EventBus.TriggerEvent(new UploadErrorEvent(null));
        }

        private void OnUploadIssueTicketComplete(string p_str)
        {
            UnityEngine.Debug.Log("[VRMeetingLogTicketUploadHelper][VRMeetingLogTicketUploadHelper] upload complete");
            EventBus.TriggerEvent(new UploadCompleteEvent(null));
        }
    }
}
