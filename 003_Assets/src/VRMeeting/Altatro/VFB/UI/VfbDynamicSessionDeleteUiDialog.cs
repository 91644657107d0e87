/*
 * The confirmation dialog for deleting a dynamic session. After SetSessionId and SetUserEmails,
 * the delete button sends a removal request. On success it emails the given addresses using the
 * "remove" template, unregisters the signed-in account from the session's validation, hides the
 * create-session UI and raises a calendar delete event. On failure it only hides the
 * create-session UI. A flag blocks both cancel and repeated deletes while the removal request is
 * in flight.
 */
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;
using NodaTime;

using CommonComponent;

using VRMeeting.Events;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDynamicSessionDeleteUiDialog : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until SetSessionId is called, and is sent as it is.
        /// </summary>
        private long targetSessionId = -1;

        /// <summary>
        /// True from a delete click until the removal request reports back. While true, both
        /// buttons return early.
        /// </summary>
        private bool isDeleting = false;

        /// <summary>
        /// Recipients of the removal email. SendEmailWhenRemove treats null as an empty list.
        /// </summary>
        private string[] emails;

        public void SetSessionId(long inSessionId)
        {
            targetSessionId = inSessionId;
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][SetSessionId] targetSessionId : " + targetSessionId.ToString());
        }

        public void SetUserEmails(string[] inEmails)
        {
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][SetUserEmails]");
            emails = inEmails;
        }

        public void OnCancelBtnClick()
        {
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnCancelBtnClick]");
            if (true == isDeleting)
            {
                Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnCancelBtnClick] isDeleting : " + isDeleting.ToString());
                return;
            }

            gameObject.SetActive(false);
        }

        public void OnDeleteBtnClick()
        {
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick]");
            if (true == isDeleting)
            {
                Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] isDeleting : " + isDeleting.ToString());
                return;
            }

            // The flag is set before the request goes out, so repeated clicks during the request
            // return early.
            isDeleting = true;

            //Request Json string to Remove
            VRMeeting.Data.RemoveDynamicSessionInputModel tempRemoveDynamicSessionData = new VRMeeting.Data.RemoveDynamicSessionInputModel();
            tempRemoveDynamicSessionData.id = targetSessionId;

            Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] Try to delete session : " + targetSessionId.ToString());

            //Call web API: RemoveDynamicSessionRequest
            VrMeetingWebServiceHelperForVfbDynamicSession tempVrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
            // The success callback chains the email, the unregister request and the UI events. The
            // failure callback skips the calendar event.
            tempVrMeetingWebServiceHelperForVfbDynamicSession.RemoveDynamicSessionRequest(tempRemoveDynamicSessionData, (string inStr) =>
            {
                Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] RemoveDynamicSessionRequest Complete");

                //send email to Vfb dynamic session joined users
                SendEmailWhenRemove();

                //InformUserIsRemoved
                VRMeeting.Data.UnRegisterUserValidationToDynamicSessionInputModel tempUnRegisterUserValidationToDynamicSessionInputModel = new VRMeeting.Data.UnRegisterUserValidationToDynamicSessionInputModel();
                // Only the signed-in account is unregistered, and with needInformCs set to false.
                List<string> tempAccountIds = new List<string>();
                tempAccountIds.Add(CommonComponent.SocialManager.instance.GetLoggedAccountId());
                tempUnRegisterUserValidationToDynamicSessionInputModel.accountIds = tempAccountIds.ToArray();
                tempUnRegisterUserValidationToDynamicSessionInputModel.sessionId = targetSessionId;
                tempUnRegisterUserValidationToDynamicSessionInputModel.needInformCs = false;
                VrMeetingWebServiceHelperForVfbDynamicSession tempWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
                // This request is not awaited. The flag reset and the events below run right after
                // it is sent, before it replies.
                tempWebServiceHelperForVfbDynamicSession.UnRegisterUserValidationOfDynamicSessionRequest(tempUnRegisterUserValidationToDynamicSessionInputModel, (string inResponse) =>
                    {
                        Debug.Log("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] UnRegisterUserValidation complete");
                    }, (string inErr) =>
                    {
                        Debug.LogError("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] UnRegisterUserValidation failed: " + inErr);
                    });

                isDeleting = false;

                // Only the success path raises the calendar delete event.
                EventBus.TriggerEvent(new VfbHideCreateSessionUiEvent());
                EventBus.TriggerEvent(new VRMeeting.Altatro.Calendar.DeleteVFBDynamicSessionEvent());
            }, (string inErr) =>
            {
                Debug.LogError("[VfbDynamicSessionDeleteUiDialog][OnDeleteBtnClick] RemoveDynamicSessionRequest Failed, inErr : " + inErr);
                // Clearing the flag on failure lets the user press delete again.
                isDeleting = false;
                EventBus.TriggerEvent(new VfbHideCreateSessionUiEvent());
            });
        }

        private void SendEmailWhenRemove()
        {
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][SendEmailWhenRemove][Enter]");
            if (null == emails)
            {
                // A null list becomes an empty array, so SendEmailTemplate always receives an
                // array.
                emails = new string[0];
            }

            if (null != emails)
            {
                Debug.Log("[VfbDynamicSessionDeleteUiDialog][SendEmailWhenRemove] num of emails : " + emails.Length.ToString());
            }

            // The system default zone from the tz database. Its id string and the loaded language
            // code are passed along with the "remove" template.
            DateTimeZone tempTimeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SendEmailTemplate(targetSessionId.ToString(), emails, "remove", VRMeetingDataManager.instance.UsersData.Me.Profile.Id, new VfbOmcCompletedCallback<string>((string inSendMailStr) =>
            {
                Debug.Log("[VfbDynamicSessionDeleteUiDialog][SendEmailWhenRemove] Send mail complete");
            }), new VfbOmcFailedCallback((ErrorResponse inSendMailErr) =>
            {
                Debug.LogError("[VfbDynamicSessionDeleteUiDialog][SendEmailWhenRemove] Send mail failed : " + inSendMailErr.Msg);
            }), tempTimeZone.ToString(), SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            Debug.Log("[VfbDynamicSessionDeleteUiDialog][SendEmailWhenRemove][Leave]");
        }
    }
}
