/*
 * Collects full user info for the accounts invited to a dynamic session. The session id goes to
 * the validate-user request. The account ids in its validAccounts are then sent in one
 * GetUserInfoByAccountId call, and each returned member is appended to inviteUserList. Every path
 * ends by passing that same list to dataCallback, so the caller always gets a list. The list is
 * empty when the session is null, when either request fails, when no account is valid, or when the
 * response cannot be read.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro
{
    internal class SessionInvitedListHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::SessionInvitedListHelper";

        System.Action<List<VFB.OMC.VfbUserInfo>> dataCallback;
        /// <summary>
        /// There is one list per helper, reused as the result on all paths, and it is filled only
        /// after the second request succeeds.
        /// </summary>
        readonly List<VFB.OMC.VfbUserInfo> inviteUserList = new List<VFB.OMC.VfbUserInfo>();

        public SessionInvitedListHelper(DynamicSession.DynamicSessionData sessionData, System.Action<List<VFB.OMC.VfbUserInfo>> dataCallback)
        {
            //Stop if user didn't have valid session
            if (sessionData == null)
            {
                Debug.Log($"[{TAG}] Skip if dynamic session data is null");
                dataCallback.Invoke(inviteUserList);
                return;
            }

            this.dataCallback = dataCallback;
            RetrieveValidateUserOfDynamicSessionInputModel inputData = new RetrieveValidateUserOfDynamicSessionInputModel();
            inputData.sessionId = sessionData.id;

            VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            helper.RetrieveValidateUserOfDynamicSessionRequest(inputData, RetrieveValidateUserOfDynamicSessionRequestComplete, RetrieveValidateUserOfDynamicSessionRequestFailed);
        }

        void RetrieveValidateUserOfDynamicSessionRequestComplete(string inStr)
        {
            Debug.Log($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] {inStr}");
            // The try covers both the parsing and the loop. Malformed JSON or a null validAccounts
            // therefore ends in the catch below, which still reports the empty list.
            try
            {
                var cloudSavedInviteList = JsonUtility.FromJson<RetrieveValidateUserOfDynamicSessionResponseModel>(inStr);
                List<string> accountIdList = new List<string>();
                foreach (var item in cloudSavedInviteList.validAccounts)
                {
                    accountIdList.Add(item.accountId);
                }

                // For example, validAccounts with two entries gives two ids and a single request
                // for both. An empty array skips the request and returns the empty list.
                if (accountIdList.Count > 0)
                {
                    CommonComponent.ManagerComponent<VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accountIdList.ToArray(), OnGetUserInfoComplete, OnGetUserInfoFailed, false);
                }
                else
                {
                    Debug.Log($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] No valid account found.");
                    dataCallback.Invoke(inviteUserList);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] e : {e.Message}");
                dataCallback.Invoke(inviteUserList);
            }
        }

        void RetrieveValidateUserOfDynamicSessionRequestFailed(string inErr)
        {
            Debug.LogError($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestFailed] inErr : {inErr}");
            dataCallback.Invoke(inviteUserList);
        }

        private void OnGetUserInfoComplete(VFB.OMC.VfbUserInfos vfbUserInfos)
        {
            Debug.Log($"[{TAG}::OnGetUserInfoComplete]");

            // A null response still reaches the callback, with the list empty at this point.
            if (vfbUserInfos != null)
            {
                foreach (VFB.OMC.VfbUserInfo memberInfo in vfbUserInfos.members)
                {
                    // The name is passed through GetHideString before logging rather than logged
                    // in full.
                    Debug.Log($"[{TAG}::OnGetUserInfoComplete] Add invited user: {SyncStringUtils.GetHideString(memberInfo.name, 3)}");
                    inviteUserList.Add(memberInfo);
                }
            }

            dataCallback.Invoke(inviteUserList);
        }

        void OnGetUserInfoFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetUserInfoFailed] {errorRes.Msg}");
            dataCallback.Invoke(inviteUserList);
        }
    }
}
